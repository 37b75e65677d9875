/*
 * Watches terminal connectivity and writes an application message only when a terminal's state
 * changes between online and offline. ExecuteTask runs two passes, each with its own context and
 * read-uncommitted transaction: first over tblDEVICE_TSERVER rows, then over tblDEVICE_SELTAVIA
 * rows. A device counts as online when its LastOnlineTimeStamp is no older than
 * MaxInterruptionTimeInSec and it is active. The LastMessageOnlineSend flag on the device row
 * remembers the last announced state, so each transition yields one message. Three time-window
 * checks suppress work around the scheduled backup, a device's daily restart and the
 * ZukoUpdateTime setting.
 */
using Agent;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Data;
using System.Linq;

namespace Brabenia.TimeCard.Agent.TcTask
{
    class CheckTerminalDreiOnlineTask : TcCore.TaskScheduler.TimeCardScheduledTask
    {
        public CheckTerminalDreiOnlineTask()
        {
            this.name = "Onlinestatusprüfung für Terminal 3";
        }

        /// <summary>
        /// Returns true during the five minutes after the start time of the scheduled task named
        /// "Datensicherung erstellen", the same name TcTaskBackupDB gives itself, comparing only
        /// the time of day of its Date. Example: backup at 03:00 and now 03:03 gives 03:03 &gt;
        /// 03:00 and 02:58 &lt; 03:00, so true; at 03:06 the second test fails. Without a matching
        /// task row it returns false.
        /// </summary>
        private static bool CheckIfMessageFallsInServerOfflineTime(CtxTcPublic ctx)
        {
            //get backup time
            var getBackupTime = ctx.tblSCHEDULED_TASK.Where(x => x.Name == "Datensicherung erstellen").FirstOrDefault();

            if (getBackupTime != null)
            {
                // compare datetime against backup time
                if (DateTime.Now.TimeOfDay > getBackupTime.Date.TimeOfDay && DateTime.Now.AddMinutes(-5).TimeOfDay < getBackupTime.Date.TimeOfDay)
                {
                    return true;
                }
                else { return false; }
            }

            return false;
        }

        /// <summary>
        /// Builds a window from one minute before to five minutes after the device's Restart time
        /// of day, both ends exclusive, dropping the seconds of Restart. TimeSpan normalises
        /// overflowing minutes, so a restart at 02:58 gives 02:57 to 03:03.
        /// </summary>
        private static bool CheckifMessageFallsInDailyRestartTime(tblDEVICE_TSERVER device)
        {
            var restartTime = device.Restart;
            TimeSpan timeSpanLow = new TimeSpan(restartTime.Hours, restartTime.Minutes - 1, 00);
            TimeSpan timeSpanHigh = new TimeSpan(restartTime.Hours, restartTime.Minutes + 5, 00);

            TimeSpan timeNow = DateTime.Now.TimeOfDay;

            if (timeNow > timeSpanLow && timeNow < timeSpanHigh)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The key name comes from the first viewSettingsKeyname row and is resolved through
        /// uspGetSettings; the window runs from one minute before to five minutes after the stored
        /// time of day, inclusive. Example: a setting of 22:00 makes 21:59:00 through 22:05:00
        /// return true.
        /// </summary>
        private static bool CheckifMessageFallsInDailyZukoUpdateTime(CtxTcPublic ctx)
        {
            var zukoTimestamp = ctx.uspGetSettings(ctx.viewSettingsKeyname.FirstOrDefault().ZukoUpdateTime).FirstOrDefault().TimestampValue;

            if (zukoTimestamp != null)
            {
                // GetValueOrDefault never falls back here because null was ruled out above.
                var timeSpanLow = zukoTimestamp.GetValueOrDefault(DateTime.Now).TimeOfDay.Add(new TimeSpan(00, -1, 00));
                var timeSpanHigh = zukoTimestamp.GetValueOrDefault(DateTime.Now).TimeOfDay.Add(new TimeSpan(00, +5, 00));

                TimeSpan timeNow = DateTime.Now.TimeOfDay;

                if ((timeNow >= timeSpanLow) && (timeNow <= timeSpanHigh))
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Both passes share one try block, so an exception in the first pass also skips the
        /// second.
        /// </summary>
        public override void ExecuteTask()
        {
            try
            {
                #region Check online status of Terminal 3
                using (CtxTcPublic db = Agent.App.CreatePublicCtx())
                {
                    // This return leaves ExecuteTask entirely, so during the backup window neither
                    // pass runs.
                    if (CheckIfMessageFallsInServerOfflineTime(db)) { return; }

                    // The SaveChanges calls below run inside this transaction, so nothing is
                    // durable until Commit; an exception that leaves the using block disposes the
                    // transaction uncommitted, which discards this pass's changes.
                    using (var dbTransaction = db.Database.BeginTransaction(IsolationLevel.ReadUncommitted))
                    {
                        //Loop for all Device_TServer where Device is Active
                        foreach (var device in db.tblDEVICE_TSERVER.Include("tblDEVICE").ToList())
                        {
                            // A device inside its restart window is skipped for this run only; its
                            // flag is untouched, so a real change is still reported on a later
                            // run.
                            if (CheckifMessageFallsInDailyRestartTime(device)) { continue; }

                            var deviceConf = device.tblDEVICE;

                            // Only devices whose eType is 1 or 8 are evaluated; rows of any other
                            // type keep their flag unchanged.
                            if (deviceConf.eType == 1 || deviceConf.eType == 8)
                            {
                                // A device that has never reported a timestamp gets no message in
                                // either direction.
                                if (deviceConf.LastOnlineTimeStamp != null)
                                {
                                    // Example: last seen 40 seconds ago with
                                    // MaxInterruptionTimeInSec 60 counts as online; 90 seconds ago
                                    // counts as offline. The offline branch also requires Active,
                                    // so an inactive device produces no message at all.
                                    var timespan = DateTime.Now - deviceConf.LastOnlineTimeStamp.Value;
                                    if (timespan.TotalSeconds <=
                                           deviceConf.MaxInterruptionTimeInSec
                                        && deviceConf.Active)
                                    {
                                        // The message is written only when the last announced
                                        // state was not online; setting the flag keeps later runs
                                        // silent until the device goes offline.
                                        if (device.LastMessageOnlineSend == false)
                                        {
                                            // write message for online status
                                            db.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE()
                                            {
                                                Date = deviceConf.LastOnlineTimeStamp == null ? DateTime.Now : deviceConf.LastOnlineTimeStamp.Value,
                                                eType = 1,
                                                Subject = deviceConf.Name + " online",
                                                Text = "Die Verbindung zum Terminal " + deviceConf.Name + " wurde um " +
                                                deviceConf.LastOnlineTimeStamp?.ToString("dd.MM.yyyy HH:mm:ss") +
                                                " wieder aufgebaut. Seriennummer des Terminals: " +
                                                device.SerialNumber,
                                                eState = 1 //new apMessage
                                            });

                                            device.LastMessageOnlineSend = true;
                                            // Saving per device stores the message and the flag
                                            // change together within the open transaction.
                                            db.SaveChanges();
                                        }
                                    }
                                    else if (device.tblDEVICE.Active && device.LastMessageOnlineSend)
                                    {
                                        // write message for offline status

                                        db.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE()
                                        {
                                            Date = deviceConf.LastOnlineTimeStamp.Value,
                                            eType = 1,
                                            eState = 1, //new apMessage
                                            Subject = deviceConf.Name + " offline",
                                            Text = "Die Verbindung zum Terminal " + device.tblDEVICE.Name + " wurde um " +
                                            deviceConf.LastOnlineTimeStamp?.ToString("dd.MM.yyyy HH:mm:ss") +
                                            " unterbrochen.  Seriennummer des Terminals: " +
                                            device.SerialNumber,
                                        });

                                        // Clearing the flag arms the online message for the
                                        // device's next reconnect.
                                        device.LastMessageOnlineSend = false;
                                        db.SaveChanges();
                                    }
                                }
                            }
                        }
                        dbTransaction.Commit();
                    }
                }
                #endregion

                #region Check online status of Terminal 4

                // The second pass uses a fresh context and transaction, so the first pass is
                // already committed when this one starts or is skipped.
                using (CtxTcPublic db = Agent.App.CreatePublicCtx())
                {
                    // In this pass the ZukoUpdateTime window takes the place of the backup and
                    // per-device restart checks.
                    if (CheckifMessageFallsInDailyZukoUpdateTime(db)) { return; }

                    // A second context is opened just to ask whether a calculation is running; if
                    // one is, this pass is skipped for the run and both using blocks dispose their
                    // contexts.
                    using (var ctx = Agent.App.CreateTIMECARDEntitiesPlain())
                    {
                        if (TcCore.Calculations.DataBaseFunctions.IsCalculationRunning(ctx)) { return; }
                    }

                    using (var dbTransaction = db.Database.BeginTransaction(IsolationLevel.ReadUncommitted))
                    {
                        //Loop for all Device_Seltavia where Device is Active
                        foreach (var device in db.tblDEVICE_SELTAVIA.Include("tblDEVICE").ToList())
                        {
                            // Unlike the first pass, no device-type filter or restart window
                            // applies here.
                            var deviceConf = device.tblDEVICE;

                            if (deviceConf.LastOnlineTimeStamp != null)
                            {
                                var timespan = DateTime.Now - deviceConf.LastOnlineTimeStamp.Value;
                                if (timespan.TotalSeconds <= deviceConf.MaxInterruptionTimeInSec
                                    && deviceConf.Active)
                                {
                                    // As above, one message per transition; this message
                                    // identifies the device by its name and row Id instead of a
                                    // serial number.
                                    if (device.LastMessageOnlineSend == false)
                                    {
                                        // write message for online status
                                        db.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE()
                                        {
                                            Date = deviceConf.LastOnlineTimeStamp == null ? DateTime.Now : deviceConf.LastOnlineTimeStamp.Value,
                                            eType = 1,
                                            Subject = deviceConf.Name + " online",
                                            Text = "Die Verbindung zum Terminal " + deviceConf.Name + " wurde um " +
                                            deviceConf.LastOnlineTimeStamp?.ToString("dd.MM.yyyy HH:mm:ss") +
                                            " wieder aufgebaut. Seriennummer des Terminals: " +
                                            deviceConf.Name + "(" + device.Id.ToString() + ")",
                                            eState = 1 //new apMessage
                                        });

                                        device.LastMessageOnlineSend = true;
                                        db.SaveChanges();
                                    }
                                }
                                else if (device.tblDEVICE.Active && device.LastMessageOnlineSend)
                                {
                                    // write message for offline status

                                    db.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE()
                                    {
                                        Date = deviceConf.LastOnlineTimeStamp.Value,
                                        eType = 1,
                                        eState = 1, //new apMessage
                                        Subject = deviceConf.Name + " offline",
                                        Text = "Die Verbindung zum Terminal " + device.tblDEVICE.Name + " wurde um " +
                                        deviceConf.LastOnlineTimeStamp?.ToString("dd.MM.yyyy HH:mm:ss") +
                                        " unterbrochen.  Seriennummer des Terminals: " +
                                        deviceConf.Name + "(" + device.Id.ToString() + ")",
                                    });

                                    device.LastMessageOnlineSend = false;
                                    db.SaveChanges();
                                }
                            }
                        }
                        dbTransaction.Commit();
                    }
                }
                #endregion Check online status of Terminal 4
            }
            catch (Exception ex)
            {
                // Errors from either pass are logged at Debug level and swallowed, so the
                // scheduler sees a normal return.
                Agent.App.log.Debug(ex, "Error checking online state of terminals.");
            }
        }
    }
}

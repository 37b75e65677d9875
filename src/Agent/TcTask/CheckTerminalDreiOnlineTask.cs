/*
 * Turns device online/offline transitions into application messages. For each device the elapsed
 * time since LastOnlineTimeStamp is compared with MaxInterruptionTimeInSec. The
 * LastMessageOnlineSend flag records the last state reported, so each transition produces exactly
 * one message. The first pass covers Terminal 3 and virtual devices, each outside its daily
 * restart window. The second pass covers SELTAVIA devices and is skipped during the update window
 * or while a calculation runs. Both passes are skipped during the backup window. Every transition
 * is saved at once inside a ReadUncommitted transaction that is committed at the end of its pass.
 */
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Brabenia.TimeCard.Agent.TcTask
{
    class CheckTerminalDreiOnlineTask : TcCore.TaskScheduler.TimeCardScheduledTask
    {
        public CheckTerminalDreiOnlineTask() : base()
        {
            this.name = "Onlinestatusprüfung für Terminal 3";
        }

        /// <summary>
        /// Looks up the scheduled task by the same text that TcTaskBackupDB uses as its name. Only
        /// the time of day of its Date counts.
        /// </summary>
        static bool CheckIfMessageFallsInServerOfflineTime(CtxTcPublic ctx)
        {
            var zukoSync = ctx.tblSCHEDULED_TASK.Where(x => x.Name == "Datensicherung erstellen").FirstOrDefault();
            //find if opening time falls within the schedulet downtime of the server, then set to true so no error mail is send
            if (zukoSync != null)
            {
                // The window is the five minutes after the backup start. For a backup at 02:00, a
                // run at 02:03 passes both tests (02:03 > 02:00 and 01:58 < 02:00) and returns
                // true, while 02:06 fails the second test.
                var time = DateTime.Now.TimeOfDay;
                if (time > zukoSync.Date.TimeOfDay)
                {
                    if (DateTime.Now.AddMinutes(-5).TimeOfDay < zukoSync.Date.TimeOfDay)
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        static bool CheckifMessageFallsInDailyRestartTime(tblDEVICE_TSERVER device)
        {
            // The TimeSpan constructor normalizes out-of-range minutes. A restart at 03:00 gives a
            // start of (3, -1) = 02:59, and a restart at 03:58 gives an end of (3, 63) = 04:03.
            // Seconds of Restart are ignored.
            var offTimeStart = new TimeSpan(device.Restart.Hours, device.Restart.Minutes - 1, 0);
            var offTimeEnd = new TimeSpan(device.Restart.Hours, device.Restart.Minutes + 5, 0);
            var test = DateTime.Now.TimeOfDay;

            // Both bounds are exclusive. For a restart at 03:30, runs between 03:29 and 03:35 are
            // suppressed, but a run at exactly 03:29:00 is not.
            if (test > offTimeStart && test < offTimeEnd)
                return true;

            return false;
        }

        static bool CheckifMessageFallsInDailyZukoUpdateTime(CtxTcPublic ctx)
        {
            // The setting is read through the stored procedure, using the update-time key name
            // taken from the key-name view.
            var getSettings = ctx.uspGetSettings(ctx.viewSettingsKeyname.FirstOrDefault().ZukoUpdateTime);
            var res = getSettings.FirstOrDefault().TimestampValue;

            // When no timestamp is stored, the update window never applies and messages are
            // processed normally.
            if (res != null)
            {
                // Unlike the restart window, both bounds here are inclusive: for 05:00 the window
                // is 04:59 to 05:05.
                var offTimeStart = res.GetValueOrDefault(DateTime.Now).TimeOfDay.Add(new TimeSpan(0, -1, 0));
                var offTimeEnd = res.GetValueOrDefault(DateTime.Now).TimeOfDay.Add(new TimeSpan(0, 5, 0));
                var test = DateTime.Now.TimeOfDay;

                if (test >= offTimeStart && test <= offTimeEnd)
                    return true;

                return false;
            }
            return false;
        }


        /// <summary>
        /// Terminal-3 and virtual devices are checked first, then SELTAVIA devices. Returning during
        /// the backup window skips both parts. The update-window and running-calculation checks
        /// skip only the second part.
        /// </summary>
        public override void ExecuteTask()
        {
            try
            {
                // This context covers only the first pass. Returning here skips both passes
                // because the second pass is never reached.
                using (var ctx = Agent.App.CreatePublicCtx())
                {
                    //when server is down for backup, terminal is expected to go offline/online
                    if (CheckIfMessageFallsInServerOfflineTime(ctx))
                    {
                        return;
                    }

                    // ReadUncommitted lets the reads see rows that other sessions have not
                    // committed yet. The SaveChanges calls below become durable only at Commit,
                    // and an exception before Commit rolls them back when the transaction is
                    // disposed.
                    using (var transaction = ctx.Database.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted))
                    {
                        //update terminal online states from terminals
                        foreach (tblDEVICE_TSERVER tserver in ctx.tblDEVICE_TSERVER.Include("tblDEVICE").ToList())
                        {
                            //when terminal restarts, dont send messages about terminal offline/online (could not be more midiated usually)
                            if (!CheckifMessageFallsInDailyRestartTime(tserver))
                            {
                                // tblDEVICE is loaded eagerly by the Include above, so the
                                // navigation is already filled for each server.
                                tblDEVICE device = tserver.tblDEVICE;
                                // Only these two device types are checked here. The SELTAVIA loop
                                // below has no type filter and no restart window.
                                if (device.eType == (int)eDevice.TERMINAL_3 || device.eType == (int)eDevice.TERMINAL_VIRTUAL)
                                {

                                    if (device.LastOnlineTimeStamp.HasValue)
                                    {
                                        // Example: last seen at 10:00:00, now 10:02:30, limit 120
                                        // seconds. The 150 seconds exceed the limit, so the
                                        // offline branch applies if the device is active and the
                                        // flag is true.
                                        var lastOnlineSpan = DateTime.Now - device.LastOnlineTimeStamp.Value;

                                        // Both branches require Active, so an inactive device
                                        // produces no messages and its flag stays unchanged.
                                        if (lastOnlineSpan.TotalSeconds <= device.MaxInterruptionTimeInSec && device.Active)
                                        {
                                            //is not yet online, but should
                                            if (!tserver.LastMessageOnlineSend)
                                            {

                                                // The message date is the device's last online time,
                                                // not the time of this check.
                                                ctx.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE
                                                {
                                                    Date = device.LastOnlineTimeStamp ?? DateTime.Now,
                                                    eType = (int)eApplicationMessageType._error,
                                                    Subject = device.Name + " online",
                                                    eState = (int)eApplicationMessageState.ToRead,
                                                    Text = "Die Verbindung zum Terminal " + device.Name + " wurde um " + device.LastOnlineTimeStamp?.ToString("dd.MM.yyyy HH:mm:ss") + " wieder aufgebaut. Seriennummer des Terminals: " + tserver.SerialNumber
                                                });

                                                // While the flag is true, later runs within the
                                                // limit add nothing, until an offline message resets
                                                // the flag.
                                                tserver.LastMessageOnlineSend = true;

                                                //save directly so changes wont get lost by concurrent access
                                                ctx.SaveChanges();
                                            }
                                        }
                                        else if (tserver.tblDEVICE.Active && tserver.LastMessageOnlineSend)
                                        {
                                            //kontrolliere, das nur diskrete gesendet werden soll
                                            ctx.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE
                                            {
                                                Date = device.LastOnlineTimeStamp.Value,
                                                eType = (int)eApplicationMessageType._error,
                                                eState = (int)eApplicationMessageState.ToRead,
                                                Subject = device.Name + " offline",
                                                Text = "Die Verbindung zum Terminal " + tserver.tblDEVICE.Name + " wurde um " + device.LastOnlineTimeStamp?.ToString("dd.MM.yyyy HH:mm:ss") + " unterbrochen.  Seriennummer des Terminals: " + tserver.SerialNumber
                                            });

                                            // Resetting the flag allows exactly one online message
                                            // once the device reports again within its limit.
                                            tserver.LastMessageOnlineSend = false;

                                            //save directly so changes wont get lost by concurrent access
                                            ctx.SaveChanges();
                                        }
                                    }
                                }
                            }
                        }

                        // The Terminal-3 results are committed here, so the early returns in the
                        // second pass do not undo them.
                        transaction.Commit();
                    }
                }


                // A new context is opened for the second pass, so the online states saved in the
                // first pass come from committed data.
                using (var ctx = Agent.App.CreatePublicCtx())
                {
                    //dont send offline/online message while application is restarting in the morning
                    if (CheckifMessageFallsInDailyZukoUpdateTime(ctx))
                    {
                        return;
                    }

                    //don´t send messages if calculation is running and therefor misdating may occur
                    using (var dbMgr = Agent.App.CreateTIMECARDEntitiesPlain())
                    {
                        // A separate plain entities instance is used only to ask whether a
                        // calculation is running, and it is disposed right after the check.
                        if (TcCore.Calculations.DataBaseFunctions.IsCalculationRunning(dbMgr))
                        {
                            return;
                        }
                    }

                    // Same transaction rules as the first pass: saves inside the loop stay pending
                    // until Commit.
                    using (var transaction = ctx.Database.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted))
                    {
                        foreach (tblDEVICE_SELTAVIA tserver in ctx.tblDEVICE_SELTAVIA.Include("tblDEVICE").ToList())
                        {
                            tblDEVICE device = tserver.tblDEVICE;

                            if (device.LastOnlineTimeStamp.HasValue)
                            {
                                var lastOnlineSpan = DateTime.Now - device.LastOnlineTimeStamp.Value;

                                if (lastOnlineSpan.TotalSeconds <= device.MaxInterruptionTimeInSec && device.Active)
                                {
                                    //is not yet online, but should
                                    if (!tserver.LastMessageOnlineSend)
                                    {
                                        // No serial number is used here; the device is identified
                                        // in the message as Name(Id).
                                        ctx.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE
                                        {
                                            Date = device.LastOnlineTimeStamp ?? DateTime.Now,
                                            eType = (int)eApplicationMessageType._error,
                                            Subject = device.Name + " online",
                                            eState = (int)eApplicationMessageState.ToRead,
                                            Text = "Die Verbindung zum Terminal " + device.Name + " wurde um " + device.LastOnlineTimeStamp?.ToString("dd.MM.yyyy HH:mm:ss") + " wieder aufgebaut. Seriennummer des Terminals: " + device.Name + "(" + tserver.Id + ")"
                                        });

                                        // Same flag handling as the first pass, but stored on the
                                        // SELTAVIA row rather than the Terminal-3 row.
                                        tserver.LastMessageOnlineSend = true;

                                        //save directly so changes wont get lost by concurrent access
                                        ctx.SaveChanges();
                                    }
                                }
                                else if (tserver.tblDEVICE.Active && tserver.LastMessageOnlineSend)
                                {
                                    //kontrolliere, das nur diskrete gesendet werden soll
                                    ctx.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE
                                    {
                                        Date = device.LastOnlineTimeStamp.Value,
                                        eType = (int)eApplicationMessageType._error,
                                        eState = (int)eApplicationMessageState.ToRead,
                                        Subject = device.Name + " offline",
                                        Text = "Die Verbindung zum Terminal " + device.Name + " wurde um " + device.LastOnlineTimeStamp?.ToString("dd.MM.yyyy HH:mm:ss") + " unterbrochen.  Seriennummer des Terminals: " + device.Name + "(" + tserver.Id + ")"
                                    });

                                    // After this reset, the device gets its next online message as
                                    // soon as it comes back within MaxInterruptionTimeInSec.
                                    tserver.LastMessageOnlineSend = false;

                                    //save directly so changes wont get lost by concurrent access
                                    ctx.SaveChanges();
                                }
                            }
                        }

                        transaction.Commit();
                    }
                }

            }
            catch (Exception e)
            {
                // Exceptions from the window helpers, the calculation check or a save all end the
                // run here. Pending saves of an uncommitted pass are rolled back, and the error is
                // logged only at debug level.
                Agent.App.log.Debug(e, "Error checking online state of terminals.");
            }
        }
    }
}

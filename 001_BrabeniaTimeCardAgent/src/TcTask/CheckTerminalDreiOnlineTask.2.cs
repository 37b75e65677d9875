/*
 * Checks the connection state of TSERVER and SELTAVIA terminals and writes an online or offline
 * application message only when that state changes. Each terminal's LastMessageOnlineSend flag
 * remembers the last state reported. A terminal counts as online when its device is active and was
 * last seen within MaxInterruptionTimeInSec seconds. The whole run is skipped shortly after the
 * backup task's scheduled time, a TSERVER terminal is skipped during its own daily restart window,
 * and the SELTAVIA pass is skipped during the update window or while a calculation runs.
 */
using System;
using System.Linq;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using TcCore.Calculations;
using TcCore.TaskScheduler;

namespace Brabenia.TimeCard.Agent.TcTask
{
    internal class CheckTerminalDreiOnlineTask : TimeCardScheduledTask
    {
        public CheckTerminalDreiOnlineTask()
        {
            name = "Onlinestatusprüfung für Terminal 3";
        }

        /// <summary>
        /// True when the current time of day lies strictly within the five minutes after the task
        /// named "Datensicherung erstellen"; only the time part of its Date counts. Example: with
        /// the task at 02:00, 02:03 gives true and 02:06 gives false. If no such task exists, the
        /// result is false.
        /// </summary>
        private static bool CheckIfMessageFallsInServerOfflineTime(CtxTcPublic ctx)
        {
            var task = ctx.tblSCHEDULED_TASK.Where(x => x.Name == "Datensicherung erstellen").FirstOrDefault();
            if (task != null)
            {
                if (DateTime.Now.TimeOfDay > task.Date.TimeOfDay)
                {
                    if (DateTime.Now.AddMinutes(-5).TimeOfDay < task.Date.TimeOfDay)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True from one minute before to five minutes after the terminal's Restart time, with both
        /// ends excluded; seconds in Restart are dropped. Example: Restart 06:00 gives 05:59 to
        /// 06:05. TimeSpan normalises the minute values, so minute 0 minus 1 becomes the previous
        /// hour.
        /// </summary>
        private static bool CheckifMessageFallsInDailyRestartTime(tblDEVICE_TSERVER device)
        {
            TimeSpan restartTime = new TimeSpan(device.Restart.Hours, device.Restart.Minutes - 1, 0);
            TimeSpan restartTimePlus = new TimeSpan(device.Restart.Hours, device.Restart.Minutes + 5, 0);
            TimeSpan ts = DateTime.Now.TimeOfDay;
            if (ts > restartTime && ts < restartTimePlus)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same window as the restart check, but with both ends included, around the time
        /// of day of the setting named by ZukoUpdateTime. A setting without a timestamp gives
        /// false.
        /// </summary>
        private static bool CheckifMessageFallsInDailyZukoUpdateTime(CtxTcPublic ctx)
        {
            DateTime? updateTime = ctx.uspGetSettings(ctx.viewSettingsKeyname.FirstOrDefault().ZukoUpdateTime).FirstOrDefault().TimestampValue;
            if (updateTime.HasValue)
            {
                TimeSpan restartTime = updateTime.GetValueOrDefault(DateTime.Now).TimeOfDay.Add(new TimeSpan(0, -1, 0));
                TimeSpan restartTimePlus = updateTime.GetValueOrDefault(DateTime.Now).TimeOfDay.Add(new TimeSpan(0, 5, 0));
                TimeSpan ts = DateTime.Now.TimeOfDay;
                if (ts >= restartTime && ts <= restartTimePlus)
                {
                    return true;
                }
            }
            return false;
        }

        public override void ExecuteTask()
        {
            try
            {
                using (var ctx = App.CreatePublicCtx())
                {
                    if (CheckIfMessageFallsInServerOfflineTime(ctx))
                    {
                        return;
                    }

                    // TSERVER terminals are checked before the update-time and calculation checks.
                    // Only the SELTAVIA terminals below are held back by those checks.
                    foreach (var termianl in ctx.tblDEVICE_TSERVER.ToList())
                    {
                        if (!CheckifMessageFallsInDailyRestartTime(termianl))
                        {
                            var device = termianl.tblDEVICE;

                            // Only devices with eType 1 or LegacyTerminalMultiApp are checked;
                            // other device types behind a TSERVER entry get no messages.
                            if (device.eType == 1 || device.eType == (int)SeltaVia.Util.DeviceType.LegacyTerminalMultiApp)
                            {
                                // A terminal that has never been seen online has no timestamp and
                                // is left alone.
                                if (device.LastOnlineTimeStamp != null)
                                {
                                    // Example: with MaxInterruptionTimeInSec 300, a last contact
                                    // 200 seconds ago counts as online; a contact 400 seconds ago,
                                    // or an inactive device, does not.
                                    if ((DateTime.Now - device.LastOnlineTimeStamp.Value).TotalSeconds <= device.MaxInterruptionTimeInSec && device.Active)
                                    {
                                        // The flag makes the online message appear once per change
                                        // of state rather than on every run.
                                        if (!termianl.LastMessageOnlineSend)
                                        {
                                            ctx.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE
                                            {
                                                Date = device.LastOnlineTimeStamp ?? DateTime.Now,
                                                eType = (Int16)SeltaVia.Util.ApplicationMessageType.Warning,
                                                Subject = device.Name + " online",
                                                Text = "Die Verbindung zum Terminal " + device.Name + " wurde um " + device.LastOnlineTimeStamp?.ToString("dd.MM.yyyy HH:mm:ss") + " wieder aufgebaut. Seriennummer des Terminals: " + termianl.SerialNumber,
                                                eState = (int)SeltaVia.Util.ApplicationMessageState.Warning
                                            });
                                            termianl.LastMessageOnlineSend = true;
                                            // Saving right after each message puts the flag and
                                            // the message in the same commit, so an exception on a
                                            // later terminal does not lose them.
                                            ctx.SaveChanges();
                                        }
                                    }
                                    else if (termianl.tblDEVICE.Active && termianl.LastMessageOnlineSend)
                                    {
                                        ctx.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE
                                        {
                                            Date = device.LastOnlineTimeStamp.Value,
                                            eType = (Int16)SeltaVia.Util.ApplicationMessageType.Warning,
                                            eState = (int)SeltaVia.Util.ApplicationMessageState.Warning,
                                            Subject = device.Name + " offline",
                                            Text = "Die Verbindung zum Terminal " + termianl.tblDEVICE.Name + " wurde um " + device.LastOnlineTimeStamp?.ToString("dd.MM.yyyy HH:mm:ss") + " unterbrochen.  Seriennummer des Terminals: " + termianl.SerialNumber
                                        });
                                        termianl.LastMessageOnlineSend = false;
                                        ctx.SaveChanges();
                                    }
                                }
                            }
                        }
                    }

                    if (CheckifMessageFallsInDailyZukoUpdateTime(ctx))
                    {
                        return;
                    }

                    // A separate context is opened only for this check and is disposed at once.
                    using (var tcCtx = App.CreateTIMECARDEntitiesPlain())
                    {
                        // While a calculation is running, SELTAVIA terminals are not evaluated.
                        // Their flags keep their state, and a change is reported on a later run.
                        if (DataBaseFunctions.IsCalculationRunning(tcCtx))
                        {
                            return;
                        }
                    }

                    // SELTAVIA terminals are not filtered by device type and have no restart
                    // window; their messages name the device and the terminal Id in place of a
                    // serial number.
                    foreach (var termianl in ctx.tblDEVICE_SELTAVIA.ToList())
                    {
                        var device = termianl.tblDEVICE;
                        if (device.LastOnlineTimeStamp != null)
                        {
                            if ((DateTime.Now - device.LastOnlineTimeStamp.Value).TotalSeconds <= device.MaxInterruptionTimeInSec && device.Active)
                            {
                                if (!termianl.LastMessageOnlineSend)
                                {
                                    ctx.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE
                                    {
                                        Date = device.LastOnlineTimeStamp ?? DateTime.Now,
                                        eType = (Int16)SeltaVia.Util.ApplicationMessageType.Warning,
                                        Subject = device.Name + " online",
                                        Text = "Die Verbindung zum Terminal " + device.Name + " wurde um " + device.LastOnlineTimeStamp?.ToString("dd.MM.yyyy HH:mm:ss") + " wieder aufgebaut. Seriennummer des Terminals: " + device.Name + "(" + termianl.Id + ")",
                                        eState = (int)SeltaVia.Util.ApplicationMessageState.Warning
                                    });
                                    termianl.LastMessageOnlineSend = true;
                                    ctx.SaveChanges();
                                }
                            }
                            else if (termianl.tblDEVICE.Active && termianl.LastMessageOnlineSend)
                            {
                                ctx.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE
                                {
                                    Date = device.LastOnlineTimeStamp.Value,
                                    eType = (Int16)SeltaVia.Util.ApplicationMessageType.Warning,
                                    eState = (int)SeltaVia.Util.ApplicationMessageState.Warning,
                                    Subject = device.Name + " offline",
                                    Text = "Die Verbindung zum Terminal " + device.Name + " wurde um " + device.LastOnlineTimeStamp?.ToString("dd.MM.yyyy HH:mm:ss") + " unterbrochen.  Seriennummer des Terminals: " + device.Name + "(" + termianl.Id + ")"
                                });
                                termianl.LastMessageOnlineSend = false;
                                ctx.SaveChanges();
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Messages already saved remain even when the run fails partway through; the error
                // is logged at Debug level.
                App.log.Debug(ex, "Error checking online state of terminals.");
            }
        }
    }
}

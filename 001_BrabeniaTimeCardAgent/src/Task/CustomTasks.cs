/*
 * Three scheduled agent tasks share the TimeCardScheduledTask base, and each sets its display name
 * in its constructor. OpentimeTask works out today's opening window for each door from its day
 * permissions and rewrites that door's device command in tblDEVICE_COMMAND when it no longer
 * matches. ReminderTask counts back a configured number of weekdays and passes the resulting date
 * to Reminder.Send. RestartSQLServerTask stops two IIS sites, restarts the SQL Server service
 * through RestartService within one shared timeout, and starts the sites again. Each task opens
 * its own context or server manager and logs most failures instead of rethrowing them.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Web.Administration;
using Brabenia.TimeCard.Agent.TcTask;
using Brabenia.TimeCard.Core.Mail;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using TcCore.Calculations;
using TcCore.Mail;
using TcCore.TaskScheduler;

namespace Brabenia.TimeCard.Agent.Task
{
    /// <summary>
    /// Works out today's opening window for each door and stores it as a device command on the host
    /// device of the door's subdevice.
    /// </summary>
    class OpentimeTask : TimeCardScheduledTask
    {
        public OpentimeTask()
        {
            name = "Tägliche Offenzeiten";
        }

        /// <summary>
        /// Only the first subdevice and first access entry of a device are used, and only when the
        /// device version parses to 3 or more; an unparsable version gives 0 and the device is
        /// skipped. The whole loop sits in one try, so an exception stops all remaining devices,
        /// and only the changes already saved remain.
        /// </summary>
        public override void ExecuteTask()
        {
            try
            {
                App.log.Debug("Offenzeiten werden neu berechnet...");
                using (var db = App.CreatePublicCtx())
                {

                    foreach (var device in db.tblDEVICE.ToList())
                    {
                        App.log.Debug("Device " + device.Name);
                        var subDevice = db.tblSUBDEVICE.Where(t => t.refDevice == device.Id).FirstOrDefault();
                        if (subDevice != null)
                        {
                            App.log.Debug("Subdevice " + subDevice.Name);
                            int version;
                            Int32.TryParse(device.Version, out version);
                            if (version >= 3)
                            {
                                App.log.Debug("Assa Abloy Version 3");
                                var access = device.tblAC_ACCESS.FirstOrDefault();
                                if (access != null)
                                {
                                    App.log.Debug("Eingang " + access.Name);
                                    Int32 deviceId;
                                    // The subdevice address is read as hex, so "1A" gives 26, and
                                    // a failed parse leaves 0. This number is matched against
                                    // Param_1 of existing commands and is written as Param_1 of a
                                    // new one.
                                    Int32.TryParse(subDevice.Address, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out deviceId);

                                    // DateTime.MinValue means no window has been found yet. Any
                                    // real window lies at or after DateTime.Today, and the check
                                    // after the loop tests exactly that.
                                    DateTime earliestToday = DateTime.MinValue;
                                    DateTime latestToday = DateTime.MinValue;
                                    // Only day-type permissions whose date range includes today
                                    // are used; a null End means the range has no end.
                                    foreach (var permission in access.tblAC_PERMISSION.Where(t => t.eTimeIntervalType == (int)SeltaVia.Util.PermissionType.Day && t.Begin <= DateTime.Today && (!t.End.HasValue || t.End.Value >= DateTime.Today)).ToList())
                                    {
                                        App.log.Debug("Berechtigung " + permission.From.TotalSeconds.ToString() + " " + permission.To.TotalSeconds.ToString());
                                        if (permission.refHolidayProfile != null)
                                        {
                                            // A permission with a holiday profile is skipped when
                                            // today is one of the listed holiday types in that
                                            // profile; other holiday types do not block it.
                                            if (permission.tblHOLIDAY_PROFILE.tblHOLIDAY.Where(t => t.CalendarDate == DateTime.Today && (t.eType == (int)SeltaVia.Util.HolidayType.Company || t.eType == (int)SeltaVia.Util.HolidayType.Public || t.eType == (int)SeltaVia.Util.HolidayType.Ramadan || t.eType == (int)SeltaVia.Util.HolidayType.ReligiousHoliday || t.eType == (int)SeltaVia.Util.HolidayType.SchoolVacation)).Any())
                                            {
                                                App.log.Debug("Dieser Eingang kann heute nicht geöffnet werden da Feiertag");
                                                continue;
                                            }
                                        }

                                        // With Iteration 2 the permission applies only on days
                                        // whose bit is set in WeekDayMask. Bit 1 is Sunday (the
                                        // default branch), then 2 for Monday up to 64 for
                                        // Saturday. For example, mask 62 (2+4+8+16+32) passes
                                        // Monday to Friday and skips the weekend. Other Iteration
                                        // values apply every day.
                                        if (permission.Iteration == 2)
                                        {
                                            switch (DateTime.Today.DayOfWeek)
                                            {
                                                case DayOfWeek.Monday:
                                                    if ((permission.WeekDayMask & 2) == 0)
                                                        continue;
                                                    break;

                                                case DayOfWeek.Tuesday:
                                                    if ((permission.WeekDayMask & 4) == 0)
                                                        continue;
                                                    break;
                                                case DayOfWeek.Wednesday:
                                                    if ((permission.WeekDayMask & 8) == 0)
                                                        continue;
                                                    break;
                                                case DayOfWeek.Thursday:
                                                    if ((permission.WeekDayMask & 16) == 0)
                                                        continue;
                                                    break;
                                                case DayOfWeek.Friday:
                                                    if ((permission.WeekDayMask & 32) == 0)
                                                        continue;
                                                    break;
                                                case DayOfWeek.Saturday:
                                                    if ((permission.WeekDayMask & 64) == 0)
                                                        continue;
                                                    break;
                                                default:
                                                    if ((permission.WeekDayMask & 1) == 0)
                                                        continue;
                                                    break;

                                            }
                                        }
                                        App.log.Debug("Dieser Eingang kann heute geöffnet werden.");
                                        // Permissions whose end time has already passed today are
                                        // ignored, so a late run only uses slots that are still to
                                        // come. From and To are offsets from midnight.
                                        if ((DateTime.Today + permission.To) >= DateTime.Now)
                                        {
                                            // The first usable permission sets the window
                                            // directly.
                                            if (earliestToday < DateTime.Today)
                                            {
                                                earliestToday = DateTime.Today + permission.From;
                                                latestToday = DateTime.Today + permission.To;
                                            }
                                            else
                                            {
                                                // Later permissions only widen the window. One that
                                                // starts earlier always moves earliestToday back; it
                                                // becomes the end if it ends before the window, and
                                                // extends latestToday if it ends later. One that
                                                // starts inside the window extends it only if it
                                                // ends past latestToday. One starting at or after
                                                // latestToday is not merged.
                                                if ((DateTime.Today + permission.From) < earliestToday)
                                                {
                                                    if ((DateTime.Today + permission.To) < earliestToday)
                                                        latestToday = DateTime.Today + permission.To;
                                                    else
                                                        if ((DateTime.Today + permission.To) > latestToday)
                                                        latestToday = DateTime.Today + permission.To;
                                                    earliestToday = DateTime.Today + permission.From;
                                                }
                                                else
                                                {
                                                    // Example: with a window of 08:00–12:00, a
                                                    // permission of 10:00–14:00 stretches the window to
                                                    // 14:00, while 13:00–15:00 is dropped because it
                                                    // starts after the window ends.
                                                    if (((DateTime.Today + permission.From) < latestToday) && ((DateTime.Today + permission.To) > latestToday)) latestToday = DateTime.Today + permission.To;
                                                }
                                            }
                                        }
                                    }

                                    // This runs only when a window was found; otherwise the door's
                                    // existing commands are left untouched and nothing is saved.
                                    if (earliestToday >= DateTime.Today)
                                    {
                                        App.log.Debug("Öffnungszeiten heute " + earliestToday.ToString() + " bis " + latestToday.ToString());
                                        bool itemInDb = false;
                                        // Finds the commands on the host device for this door;
                                        // only the one with the lowest Id is compared.
                                        var dbItem = db.tblDEVICE_COMMAND.Where(t => t.refDevice == subDevice.refHostDevice.Value && t.Param_1.HasValue && t.Param_1.Value == deviceId).OrderBy(t => t.Id).FirstOrDefault();
                                        if (dbItem != null)
                                        {
                                            App.log.Debug("Es gibt bereits einen Eintrag in der Datenbank. Id = " + dbItem.Id.ToString());
                                            // The oldest command is kept when it carries Param_2
                                            // 4711 or the with-entrance-data command, and when its
                                            // start and end both match today's window. Validation
                                            // holds the end as an offset from midnight.
                                            if (((dbItem.Param_2.HasValue && (dbItem.Param_2.Value == 4711)) || (dbItem.Command == (int)SeltaVia.Util.DeviceCommand.UnoPlWithCardOpenWithEntranceData))
                                                && dbItem.Validation == latestToday - DateTime.Today && dbItem.ExecuteTime == earliestToday)
                                            {
                                                App.log.Debug("Eintrag ist OK, bleibt unverändert bestehen");
                                                itemInDb = true;
                                            }
                                            else
                                            {
                                                App.log.Debug("Alte Einträge in Datenbank löschen");
                                                // Otherwise every command for this door is marked
                                                // for deletion, not only the oldest, so the command
                                                // added below replaces all of them.
                                                foreach (var item in db.tblDEVICE_COMMAND.Where(t => t.refDevice == subDevice.refHostDevice.Value && t.Param_1.HasValue && t.Param_1.Value == deviceId).ToList())
                                                {
                                                    App.log.Debug("Lösche Eintrag " + item.Id.ToString());
                                                    db.Entry(item).State = EntityState.Deleted;
                                                }
                                            }
                                        }

                                        if (!itemInDb)
                                        {
                                            App.log.Debug("Neue Offenzeit wird eingetragen. OfficeMode: " + access.OfficeMode.ToString());
                                            // Example: a window of 07:30–18:00 gives ExecuteTime
                                            // today at 07:30 and Validation 18:00:00. OfficeMode
                                            // chooses between the command with entrance data and
                                            // the one without; Param_2 stays null.
                                            var command = new tblDEVICE_COMMAND
                                            {
                                                refDevice = subDevice.refHostDevice.Value,
                                                ExecuteTime = earliestToday,
                                                Validation = latestToday - DateTime.Today,
                                                Command = access.OfficeMode?(Int16)SeltaVia.Util.DeviceCommand.UnoPlWithCardOpenWithEntranceData:(Int16)SeltaVia.Util.DeviceCommand.UnoPlWithCardOpenWithoutEntranceData,
                                                Param_1 = deviceId,
                                                Param_2 = null,
                                                Arguments = null
                                            };
                                            db.tblDEVICE_COMMAND.Add(command);
                                        }
                                        else
                                        {
                                            App.log.Debug("Offenzeit ist bereits in Datenbank vermerkt.");
                                        }
                                        // Commits this door's deletions and its new command
                                        // together; it also runs when the existing entry was kept.
                                        db.SaveChangesWithoutNotify();
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                App.log.Debug("Offenzeitenermittlung gescheitert..." + ex);
            }
        }
    }

    class ReminderTask : TimeCardScheduledTask
    {

        public ReminderTask()
        {
            name = "Erinnerungen verschicken";
        }

        /// <summary>
        /// Reads the reminder-day count from settings, turns it into a cutoff date counted in
        /// weekdays, and passes that date to Reminder.Send. A missing setting, a null value, or a
        /// count of 0 or less sends nothing.
        /// </summary>
        public override void ExecuteTask()
        {
            using (var db = App.CreatePublicCtx())
            {
                try
                {
                    // The view supplies the key name under which the count is stored; an empty
                    // view throws here and ends in the catch below.
                    string keyReminderDays = db.viewSettingsKeyname.FirstOrDefault().KeyReminderDays;

                    tblSETTINGS setting = db.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keyReminderDays));
                    if (setting == null) return;
                    if (!setting.IntValue.HasValue) return;

                    int reminderDays = setting.IntValue.Value;
                    if (reminderDays > 0)
                    {
                        var compareDate = DateTime.Today;
                        // Steps back one day at a time and counts only Monday to Friday; only
                        // Saturday and Sunday are skipped. Example: on a Monday with 2 days,
                        // Friday counts as 1 and Thursday as 2, which gives Thursday.
                        while (reminderDays > 0)
                        {
                            compareDate = compareDate.AddDays(-1);
                            if (compareDate.DayOfWeek != DayOfWeek.Saturday && compareDate.DayOfWeek != DayOfWeek.Sunday)
                            {
                                reminderDays--;
                            }
                        }

                        App.log.Debug("Versand der Erinnerungen vor " + compareDate.ToString("dd.MM.yyyy HH.mm.ss"));
                        Reminder reminder = new Reminder();
                        // The cutoff is midnight of that day, because counting starts from
                        // DateTime.Today.
                        reminder.Send(db, compareDate);
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged, without the stack trace.
                    App.log.Debug("Fehler beim Versand der Erinnerungen: " + ex.Message);
                }
            }
        }
    }

    /// <summary>
    /// Restarts the Windows service MSSQL$SQLTIMECARD while the IIS sites WebTerminal and
    /// TerminalServer are stopped.
    /// </summary>
    class RestartSQLServerTask : TimeCardScheduledTask
    {
        public RestartSQLServerTask()
        {
            name = "SQL Server Bereinigung";
        }

        public override void ExecuteTask()
        {
            App.log.Fatal("Restart SQL Server");
            try
            {
                using (ServerManager serverManager = new ServerManager())
                {

                    // The sites are stopped first. Any failure while stopping them, or while
                    // opening the IIS configuration, is swallowed so that the service restart
                    // still runs.
                    var sites = serverManager.Sites.Where(s => s.Name == "WebTerminal" || s.Name == "TerminalServer");
                    foreach (var site in sites)
                    {
                        try
                        {
                            site.Stop();
                        }
                        catch
                        {

                        }
                    }


                }
            }
            catch { }
            App.log.Fatal("Kill all Processes connected to database");
            // Stopping and starting the service together get 20 seconds in total; see
            // RestartService.
            RestartService("MSSQL$SQLTIMECARD", 20000);

            // This block is outside any try, so a failure creating the ServerManager ends
            // ExecuteTask with an exception. A site that fails to start is only logged, and the
            // other site is still tried.
            using (ServerManager serverManager = new ServerManager())
            {

                var sites = serverManager.Sites.Where(s => s.Name == "WebTerminal" || s.Name == "TerminalServer");
                foreach (var site in sites)
                {
                    try
                    {
                        site.Start();
                    }
                    catch (Exception ex)
                    {
                        App.log.Error("Start der Site " + site.Name + " fehlgeschlagen: " + ex.ToString());
                    }
                }


            }
            App.log.Fatal("Restarted Processes ");
        }

        /// <summary>
        /// Stops the named service and waits for Stopped, then starts it and waits for Running,
        /// both within one overall time budget. Errors are logged and not rethrown, so the caller
        /// cannot tell whether the restart worked.
        /// </summary>
        public static void RestartService(string serviceName, int timeoutMilliseconds)
        {
            ServiceController service = new ServiceController(serviceName);
            try
            {
                int millisec1 = Environment.TickCount;
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                // A service that is already stopped (after a crash, say) cannot be stopped; it is
                // only started.
                try
                {
                    // Any other stop failure, or this exception while the service is not Stopped,
                    // passes the filter to the outer catch, and the service is then not started.
                    service.Stop();
                }
                catch (InvalidOperationException) when (service.Status == ServiceControllerStatus.Stopped)
                {
                }
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                // count the rest of the timeout
                int millisec2 = Environment.TickCount;
                // Example: a budget of 20000 ms with a stop that took 6000 ms leaves 14000 ms for
                // the start. Environment.TickCount is in milliseconds.
                timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds - (millisec2 - millisec1));

                service.Start();
                // WaitForStatus throws System.ServiceProcess.TimeoutException when the state is
                // not reached in time; that exception lands in the catch below.
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch (Exception ex)
            {
                App.log.Error("Restart SQL Server failed" + ex.ToString());
            }

        }
    }
}

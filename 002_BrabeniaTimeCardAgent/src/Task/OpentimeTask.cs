/*
 * Recomputes today's opening window for each access-controlled entrance and keeps one matching
 * duration command per entrance in the device command table. A device qualifies when it has a
 * subdevice and a numeric version of 3 or more. For such a device the code takes its first access
 * entry and merges that entry's permissions valid today into one begin/end window. It then
 * compares the window with the oldest stored command for the same host device and parsed address.
 * A matching command is kept; otherwise old commands may be deleted and a new one added, and
 * changes are saved per device.
 */
using Brabenia.TimeCard.EntityFramework;
using NLog;
using System;
using System.Linq;
using System.Threading.Tasks;
using TcCore.TaskScheduler;
using Brabenia.TimeCard.DbMgr;

namespace Brabenia.TimeCard.Agent.Task
{
    class OpentimeTask: TimeCardScheduledTask
    {
        public OpentimeTask() : base()
        {
            this.name = "Tägliche Offenzeiten";
        }

        public override void ExecuteTask()
        {
            try
            {
                App.log.Debug("Offenzeiten werden neu berechnet...");

                using (var c = App.CreatePublicCtx())
                {
                    // ToList loads all devices first, so the loop holds no open query while its
                    // body runs further queries on the same context.
                    foreach (var device in c.tblDEVICE.ToList())
                    {
                        App.log.Debug("Device " + device.Name);
                        // Stays 0 unless the subdevice address parses as hex below; this value is
                        // the entrance key written to and matched against Param_1.
                        Int32 deviceId = 0;
                        // Only the first subdevice of a device is used; devices without one are
                        // skipped.
                        var subDevice = c.tblSUBDEVICE.Where(t => t.refDevice == device.Id).FirstOrDefault();
                        if (subDevice != null)
                        {
                            App.log.Debug("Subdevice " + subDevice.Name);
                            Int32 version = 0;
                            // A missing or non-numeric Version leaves version at 0, so such
                            // devices are skipped like versions 1 and 2.
                            Int32.TryParse(device.Version, out version);
                            if (version >= 3)
                            {
                                App.log.Debug("Assa Abloy Version 3");
                                // Only the first access entry of the device is evaluated; other
                                // entries get no command.
                                var acc = device.tblAC_ACCESS.FirstOrDefault();
                                if (acc != null)
                                {
                                    App.log.Debug("Eingang " + acc.Name);
                                    // Address is read as hexadecimal with invariant culture, e.g.
                                    // "1A" gives 26; on failure deviceId stays 0.
                                    Int32.TryParse(subDevice.Address, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out deviceId);
                                    // DateTime.MinValue marks that no permission has been applied
                                    // yet; it is earlier than today, which both the merge below
                                    // and the check after the loop rely on.
                                    DateTime ot_begin = DateTime.MinValue, ot_end = DateTime.MinValue;
                                    // Takes permissions of interval type 1 whose validity range
                                    // covers today; a null End counts as open-ended.
                                    foreach (var per in acc.tblAC_PERMISSION.Where(t => t.eTimeIntervalType == 1 && t.Begin <= DateTime.Today && (t.End == null || t.End.Value >= DateTime.Today)).ToList())
                                    {
                                        App.log.Debug("Berechtigung " + per.From.TotalSeconds + " " + per.To.TotalSeconds);
                                        if (per.refHolidayProfile != null)
                                        {
                                            // A holiday of one of the listed types dated today in
                                            // the permission's holiday profile drops only this
                                            // permission, not the whole entrance.
                                            if (per.tblHOLIDAY_PROFILE.tblHOLIDAY.Where(t => t.CalendarDate == DateTime.Today && (t.eType == 4 || t.eType == 1 || t.eType == 7 || t.eType == 2 || t.eType == 6)).Any())
                                            {
                                                App.log.Debug("Dieser Eingang kann heute nicht geöffnet werden da Feiertag");
                                                continue;
                                            }
                                        }
                                        // For Iteration 2 the permission applies only on weekdays
                                        // set in WeekDayMask, with value 1 for Monday up to 64 for
                                        // Sunday; e.g. mask 31 allows Monday to Friday. A continue
                                        // inside the switch moves on to the next permission.
                                        if (per.Iteration == 2)
                                        {
                                            switch (DateTime.Today.DayOfWeek)
                                            {
                                                case DayOfWeek.Monday:
                                                    if ((per.WeekDayMask & 1) == 0) continue;
                                                    break;
                                                case DayOfWeek.Tuesday:
                                                    if ((per.WeekDayMask & 2) == 0) continue;
                                                    break;
                                                case DayOfWeek.Wednesday:
                                                    if ((per.WeekDayMask & 4) == 0) continue;
                                                    break;
                                                case DayOfWeek.Thursday:
                                                    if ((per.WeekDayMask & 8) == 0) continue;
                                                    break;
                                                case DayOfWeek.Friday:
                                                    if ((per.WeekDayMask & 16) == 0) continue;
                                                    break;
                                                case DayOfWeek.Saturday:
                                                    if ((per.WeekDayMask & 32) == 0) continue;
                                                    break;
                                                case DayOfWeek.Sunday:
                                                    if ((per.WeekDayMask & 64) == 0) continue;
                                                    break;
                                            }
                                        }
                                        App.log.Debug("Dieser Eingang kann heute geöffnet werden.");
                                        // Permissions whose end today has already passed are
                                        // ignored, so a run late in the day only considers windows
                                        // still ahead or in progress.
                                        if (DateTime.Today + per.To >= DateTime.Now)
                                        {
                                            // The first usable permission sets the window
                                            // directly; later ones can only move or widen it.
                                            if (ot_begin < DateTime.Today)
                                            {
                                                ot_begin = DateTime.Today + per.From;
                                                ot_end = DateTime.Today + per.To;
                                            }
                                            else if ((DateTime.Today + per.From) < ot_begin)
                                            {
                                                // A permission starting earlier moves the begin
                                                // forward; its end replaces ot_end when it lies
                                                // before the current begin or beyond the current
                                                // end.
                                                if ((DateTime.Today + per.To) < ot_begin)
                                                {
                                                    ot_end = DateTime.Today + per.To;
                                                }
                                                else if ((DateTime.Today + per.To) > ot_end)
                                                {
                                                    ot_end = DateTime.Today + per.To;
                                                }
                                                ot_begin = DateTime.Today + per.From;
                                            }
                                            else if ((DateTime.Today + per.From < ot_end) && (DateTime.Today + per.To > ot_end))
                                            {
                                                // An overlapping permission that reaches past the
                                                // current end widens the window; e.g. 08:00–12:00
                                                // followed by 11:00–17:00 yields 08:00–17:00. A
                                                // permission starting at or after ot_end leaves the
                                                // window unchanged.
                                                ot_end = DateTime.Today + per.To;
                                            }
                                        }
                                    }
                                    // True only if at least one permission set the window;
                                    // otherwise nothing is written for this entrance and its
                                    // existing commands stay.
                                    if (ot_begin >= DateTime.Today)
                                    {
                                        App.log.Debug("Öffnungszeiten heute " + ot_begin.ToString() + " bis " + ot_end.ToString());
                                        // Here true means the existing command already matches, so
                                        // no new command is added.
                                        bool createnew = false;
                                        // Finds the lowest-Id command addressed to the subdevice's
                                        // host device with Param_1 equal to the parsed address.
                                        var cmd = c.tblDEVICE_COMMAND.Where(t => t.refDevice == subDevice.refHostDevice.Value && t.Param_1.HasValue && t.Param_1 == deviceId).OrderBy(t => t.Id).FirstOrDefault();
                                        if (cmd != null)
                                        {
                                            App.log.Debug("Es gibt bereits einen Eintrag in der Datenbank. Id = " + cmd.Id);
                                            // Only a command with Param_2 4711 or one of the two
                                            // duration commands is compared; any other command is
                                            // neither kept nor deleted, and a new command is added
                                            // beside it.
                                            if ((cmd.Param_2 != null && cmd.Param_2.Value == 4711)||(cmd.Command == (Int32)tblDEVICE_COMMAND.Enum.Command.DURATION_ERMOEGLICHUNG)||(cmd.Command == (Int32)tblDEVICE_COMMAND.Enum.Command.DURATION_SPERRUNG))
                                            {
                                                // A match needs the same end offset from midnight,
                                                // the same begin time, and, when the entrance is not
                                                // in office mode, a command other than
                                                // DURATION_SPERRUNG.
                                                if ((cmd.Validation != null && cmd.Validation.Value == (ot_end - DateTime.Today)) && (cmd.ExecuteTime == ot_begin) && (acc.OfficeMode || cmd.Command != (Int32)tblDEVICE_COMMAND.Enum.Command.DURATION_SPERRUNG))
                                                {
                                                    App.log.Debug("Eintrag ist OK, bleibt unverändert bestehen");
                                                    createnew = true;
                                                }
                                                else
                                                {
                                                    App.log.Debug("Alte Einträge in Datenbank löschen");
                                                    // Deletes every command for this host device and
                                                    // address, not just the one compared, so the single
                                                    // new entry replaces all of them.
                                                    foreach (var cmd_to_delete in c.tblDEVICE_COMMAND.Where(t => t.refDevice == subDevice.refHostDevice.Value && t.Param_1.HasValue && t.Param_1 == deviceId).ToList())
                                                    {
                                                        App.log.Debug("Lösche Eintrag " + cmd_to_delete.Id);
                                                        c.Entry(cmd_to_delete).State = System.Data.Entity.EntityState.Deleted;
                                                    }
                                                }
                                            }
                                        }                                        
                                        if (createnew == false)
                                        {
                                            App.log.Debug("Neue Offenzeit wird eingetragen. OfficeMode: " + acc.OfficeMode);
                                            tblDEVICE_COMMAND new_command = new tblDEVICE_COMMAND();
                                            new_command.refDevice = subDevice.refHostDevice.Value;
                                            new_command.ExecuteTime = ot_begin;
                                            // Validation stores the window end as a time span from
                                            // midnight, e.g. an end of 17:00 today becomes
                                            // 17:00:00, the same form the match check compares
                                            // against.
                                            new_command.Validation = ot_end - DateTime.Today;
                                            // Office mode selects DURATION_SPERRUNG, otherwise
                                            // DURATION_ERMOEGLICHUNG.
                                            new_command.Command = acc.OfficeMode ? (Int32)tblDEVICE_COMMAND.Enum.Command.DURATION_SPERRUNG : (Int32)tblDEVICE_COMMAND.Enum.Command.DURATION_ERMOEGLICHUNG;
                                            new_command.Param_1 = deviceId;
                                            new_command.Param_2 = null;
                                            new_command.Arguments = null;
                                            c.tblDEVICE_COMMAND.Add(new_command);
                                        }
                                        else
                                        {
                                            App.log.Debug("Offenzeit ist bereits in Datenbank vermerkt.");
                                        }
                                        // Deletions and the new command are saved together for
                                        // this entrance before the next device is processed.
                                        c.SaveChangesWithoutNotify();
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Because the try wraps the whole device loop, an exception stops all remaining
                // devices for this run, while devices already saved keep their changes.
                App.log.Debug("Offenzeitenermittlung gescheitert..." + ex);
            }

        }       
    }
}

/*
 * Recomputes today's opening window for the first access point of each version-3 device and keeps
 * a matching timed command in tblDEVICE_COMMAND for the host device. ExecuteTask walks all
 * devices, takes the first subdevice and the first door, and merges the door's daily permissions
 * into one open–close span. Only permissions valid today, not blocked by a holiday and allowed on
 * today's weekday are merged. If the stored command for that host and door already carries the
 * same span, it is left; otherwise all commands for that host and door are deleted and one new
 * command is added. Changes are saved per door.
 */
using Brabenia.TimeCard.Core.Terminal.Terminal3;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Data;
using System.Data.Entity;
using System.Globalization;
using System.Linq;

namespace Brabenia.TimeCard.Agent.Task
{
    internal class OpentimeTask : TcCore.TaskScheduler.TimeCardScheduledTask
    {
        public OpentimeTask()
        {
            name = "Tägliche Offenzeiten";
        }

        public override void ExecuteTask()
        {
            try
            {
                Agent.App.log.Debug("Offenzeiten werden neu berechnet...");

                using (CtxTcPublic Context = Agent.App.CreatePublicCtx())
                {

                    // ToList loads all devices before the loop, so no reader stays open while
                    // subdevices and commands are queried inside it.
                    foreach (tblDEVICE device in Context.tblDEVICE.ToList())
                    {
                        Agent.App.log.Debug("Device " + device.Name);

                        // Only the first subdevice of a device is used; devices without one are
                        // skipped.
                        var subDevice = Context.tblSUBDEVICE.Where(t => t.refDevice == device.Id).FirstOrDefault();
                        if (subDevice != null)
                        {
                            Agent.App.log.Debug("Subdevice " + subDevice.Name);

                            // A Version that isn't a number leaves version at 0, so the device is
                            // skipped.
                            Int32.TryParse(device.Version, out int version);

                            if (version >= 3)
                            {
                                Agent.App.log.Debug("Assa Abloy Version 3");
                                // Only the device's first access entry is handled.
                                var door = device.tblAC_ACCESS.FirstOrDefault();
                                if (door != null)
                                {
                                    Agent.App.log.Debug("Eingang " + door.Name);

                                    int doorid;
                                    // The subdevice address is read as hex: "1A" gives 26. On
                                    // failure doorid stays 0. This id goes into Param_1 and
                                    // identifies the door's commands.
                                    int.TryParse(subDevice.Address, NumberStyles.HexNumber, CultureInfo.InvariantCulture,
                                        out doorid);

                                    // MinValue marks the window as not yet set; any real value is
                                    // at least DateTime.Today.
                                    DateTime open = DateTime.MinValue;
                                    DateTime close = DateTime.MinValue;

                                    // Only permissions of interval type 1 whose validity period
                                    // includes today are merged; End null means open-ended.
                                    foreach (var p in door.tblAC_PERMISSION.Where(t => t.eTimeIntervalType == 1 && t.Begin <= DateTime.Today && (t.End == null || t.End.Value >= DateTime.Today)).ToList())
                                    {
                                        Agent.App.log.Debug("Berechtigung " + p.From.TotalSeconds + " " + p.To.TotalSeconds);

                                        //Feiertage sind nur Sonn- und Feiertage aber Allgemeine Feiertage, die nicht als Sonn und Feiertage angegeben sind
                                        if (p.refHolidayProfile != null)
                                            if (p.tblHOLIDAY_PROFILE.tblHOLIDAY.Where(t => t.CalendarDate == DateTime.Today && (t.eType == 4 || t.eType == 1 || t.eType == 7 || t.eType == 2 || t.eType == 6)).Any())
                                            {
                                                Agent.App.log.Debug("Dieser Eingang kann heute nicht geöffnet werden da Feiertag");
                                                // continue skips only this permission; the door's
                                                // other permissions are still merged.
                                                continue;
                                            }

                                        // For Iteration 2, WeekDayMask bit 0 is Sunday up to bit 6
                                        // Saturday. Inside the switch, break keeps the permission
                                        // and continue skips to the next one. Example: mask 0x3E
                                        // on a Saturday gives 0x3E & 0x40 = 0, so the permission
                                        // is skipped.
                                        if (p.Iteration == 2)
                                        {
                                            switch (DateTime.Today.DayOfWeek)
                                            {
                                                case DayOfWeek.Sunday:
                                                    if ((p.WeekDayMask & 0x01) != 0)
                                                        break;
                                                    continue;
                                                case DayOfWeek.Monday:
                                                    if ((p.WeekDayMask & 0x02) != 0)
                                                        break;
                                                    continue;
                                                case DayOfWeek.Tuesday:
                                                    if ((p.WeekDayMask & 0x04) != 0)
                                                        break;
                                                    continue;
                                                case DayOfWeek.Wednesday:
                                                    if ((p.WeekDayMask & 0x08) != 0)
                                                        break;
                                                    continue;
                                                case DayOfWeek.Thursday:
                                                    if ((p.WeekDayMask & 0x10) != 0)
                                                        break;
                                                    continue;
                                                case DayOfWeek.Friday:
                                                    if ((p.WeekDayMask & 0x20) != 0)
                                                        break;
                                                    continue;
                                                case DayOfWeek.Saturday:
                                                    if ((p.WeekDayMask & 0x40) != 0)
                                                        break;
                                                    continue;
                                            }
                                        }
                                        Agent.App.log.Debug("Dieser Eingang kann heute geöffnet werden.");

                                        //if undefined or "to" is after now
                                        if (DateTime.Today + p.To >= DateTime.Now)
                                        {
                                            // Permissions whose end today has already passed are
                                            // excluded by the check above; the first one left sets
                                            // both bounds.
                                            if (open < DateTime.Today) //undefined
                                            {
                                                open = DateTime.Today + p.From;
                                                close = DateTime.Today + p.To;
                                            }
                                            else
                                            {
                                                //is from in the past?
                                                if (DateTime.Today + p.From < open)
                                                {
                                                    // For a permission starting before the window, open
                                                    // moves to its start, and close takes its end if
                                                    // that end lies before the old open or after the old
                                                    // close. Example: window 10:00–12:00 and permission
                                                    // 08:00–14:00 give 08:00–14:00. A permission
                                                    // starting inside the window and ending after it
                                                    // only extends close: 10:00–12:00 with 11:00–13:00
                                                    // gives 10:00–13:00. One starting at or after close
                                                    // leaves the window unchanged.
                                                    if (DateTime.Today + p.To < open)
                                                        close = DateTime.Today + p.To;
                                                    else if (DateTime.Today + p.To > close)
                                                        close = DateTime.Today + p.To;
                                                    open = DateTime.Today + p.From;
                                                }
                                                else if (DateTime.Today + p.From < close && DateTime.Today + p.To > close) //is it in between
                                                    close = DateTime.Today + p.To;
                                            }
                                        }
                                    }

                                    // If no permission is usable today, open stays at MinValue, so
                                    // nothing is written and existing commands for the door are
                                    // left as they are.
                                    if (open >= DateTime.Today)
                                    {
                                        Agent.App.log.Debug("Öffnungszeiten heute " + open + " bis " + close);

                                        //check if there is an entry in the database for processing this event
                                        var committed = false;
                                        // Among the commands for the host device and this door,
                                        // the one with the lowest Id is compared.
                                        var command = Context.tblDEVICE_COMMAND.Where(t => t.refDevice == subDevice.refHostDevice.Value
                                            && t.Param_1 != null && t.Param_1.Value == doorid).OrderBy(t => t.Id).FirstOrDefault();

                                        if (command != null)
                                        {
                                            Agent.App.log.Debug("Es gibt bereits einen Eintrag in der Datenbank. Id = " + command.Id);

                                            // The entry is kept only if it carries Param_2 4711 or
                                            // is a DURATION_SPERRUNG command, and its ExecuteTime
                                            // equals open and its Validation equals close as time
                                            // since midnight. A DURATION_SPERRUNG entry is kept
                                            // only while the door is in OfficeMode.
                                            if ((command.Param_2 != null && command.Param_2.Value == 4711) || command.Command == (int)DeviceCommandos.DURATION_SPERRUNG) //wenn keine Änderung - lass den eintrag
                                            {
                                                if (command.Validation == (close - DateTime.Today) &&
                                                    command.ExecuteTime == open && (door.OfficeMode || command.Command != (int)DeviceCommandos.DURATION_SPERRUNG))
                                                {
                                                    Agent.App.log.Debug("Eintrag ist OK, bleibt unverändert bestehen");
                                                    committed = true;
                                                }
                                            }

                                            if (!committed)
                                            {
                                                Agent.App.log.Debug("Alte Einträge in Datenbank löschen");

                                                // Every command for this host and door is deleted,
                                                // not just the compared one, so the new entry is the
                                                // only one left.
                                                var cdeletelist = Context.tblDEVICE_COMMAND.Where(t =>
                                                    t.refDevice == subDevice.refHostDevice.Value
                                                    && t.Param_1 != null && t.Param_1.Value == doorid).ToList();
                                                foreach (var cdelete in cdeletelist)
                                                {
                                                    Agent.App.log.Debug("Lösche Eintrag " + cdelete.Id);
                                                    Context.Entry(cdelete).State = EntityState.Deleted;
                                                }
                                            }
                                        }

                                        if (!committed)
                                        {
                                            Agent.App.log.Debug("Neue Offenzeit wird eingetragen. OfficeMode: " + door.OfficeMode);

                                            // Validation holds close as an offset from today's
                                            // midnight: close 18:30 gives 18:30:00. OfficeMode
                                            // selects DURATION_SPERRUNG, otherwise
                                            // DURATION_ERMOEGLICHUNG.
                                            var entry = new tblDEVICE_COMMAND()
                                            {
                                                refDevice = subDevice.refHostDevice.Value,
                                                ExecuteTime = open,
                                                Validation = close - DateTime.Today,
                                                Command = door.OfficeMode ? (int)DeviceCommandos.DURATION_SPERRUNG : (int)DeviceCommandos.DURATION_ERMOEGLICHUNG,
                                                Param_1 = doorid,
                                                Param_2 = null,
                                                Arguments = null
                                            };
                                            Context.tblDEVICE_COMMAND.Add(entry);
                                        }
                                        else
                                        {
                                            Agent.App.log.Debug("Offenzeit ist bereits in Datenbank vermerkt.");
                                        }
                                        // Because each door is saved on its own, devices handled
                                        // before a later exception keep their changes.
                                        Context.SaveChangesWithoutNotify();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the whole run and is logged at Debug level.
                Agent.App.log.Debug("Offenzeitenermittlung gescheitert..." + e?.ToString());
            }
        }
    }
}

/*
 * Decides whether a stored scheduled task is due now from its Interval code, its LastExecution,
 * the time-of-day and date parts of Date, its Startdate and, for one code, a weekday mask. Date
 * comparisons use day-granular helpers that ignore the time of day, and weekday checks use a
 * bit-mask decoder. All checks use local DateTime.Now.
 */
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Brabenia.TimeCard.Agent
{
    public static class TimeCardScheduleHelper
    {
        /// <summary>
        /// True when the weekday of date has its bit set in the mask.
        /// </summary>
        private static bool DateFallsInWeekdayMask(Int32 weekdaym, DateTime date)
        {
            return WeekDayMaskToDayOFWeekArray(weekdaym).Contains(date.DayOfWeek);
        }
        /// <summary>
        /// Decodes the low seven bits of the mask, bit 0 for Sunday through bit 6 for Saturday;
        /// e.g. 62 sets bits 1 to 5 and yields Monday to Friday. Higher bits are ignored.
        /// </summary>
        private static List<DayOfWeek> WeekDayMaskToDayOFWeekArray(Int32 wm)
        {
            List<DayOfWeek> selectedWeekdays = new List<DayOfWeek>();

            BitArray bitArray = new BitArray(new Int32[] { wm });
            var bits = bitArray.Cast<bool>().ToArray();

            if (bits[0])
                selectedWeekdays.Add(DayOfWeek.Sunday);
            if (bits[1])
                selectedWeekdays.Add(DayOfWeek.Monday);
            if (bits[2])
                selectedWeekdays.Add(DayOfWeek.Tuesday);
            if (bits[3])
                selectedWeekdays.Add(DayOfWeek.Wednesday);
            if (bits[4])
                selectedWeekdays.Add(DayOfWeek.Thursday);
            if (bits[5])
                selectedWeekdays.Add(DayOfWeek.Friday);
            if (bits[6])
                selectedWeekdays.Add(DayOfWeek.Saturday);

            return selectedWeekdays;
        }
        /// <summary>
        /// These compare only calendar dates, so two times on the same day count as equal.
        /// </summary>
        public  static bool CompareDateSmaler(DateTime first, DateTime second)
        {
            return (first.Date < second.Date);
        }
        public static bool CompareDate(DateTime first, DateTime second)
        {
            return (first.Date == second.Date);
        }
        public static bool CompareDateLarger(DateTime first, DateTime second)
        {
            return (first.Date > second.Date);
        }
        /// <summary>
        /// Returns true when the task is due; codes not handled below, and due checks that fail,
        /// fall through to false.
        /// </summary>
        public static bool ReadyForNextExecution(tblSCHEDULED_TASK task)
        {
            // Interval 1 runs exactly once: it is due only while no execution has been recorded.
            if (task.Interval == 1)
            {
                return !task.LastExecution.HasValue;
            }
            else if (task.Interval == 4)
            {
                if (!task.LastExecution.HasValue) return true;
                // For interval 4 only the seconds component of Date sets the wait; e.g. a Date
                // with 30 seconds makes the task due 30 seconds after the last run.
                Int64 executiontime = ((DateTime)task.LastExecution).AddSeconds(task.Date.Second).Ticks;
                if (DateTime.Now.Ticks > executiontime) return true;
            }
            else if (task.Interval == 2)
            {
                if (!task.LastExecution.HasValue) return true;
                // Intervals 2 and 3 work the same way, using the minute or the hour component of
                // Date as the wait after the last run.
                if (DateTime.Now > ((DateTime)task.LastExecution).AddMinutes(task.Date.Minute)) return true;
            }
            else if (task.Interval == 3)
            {
                if (!task.LastExecution.HasValue) return true;
                if (DateTime.Now > ((DateTime)task.LastExecution).AddHours(task.Date.Hour)) return true;
            }
            else if (task.Interval == 5) //Täglich
            {
                if (!task.LastExecution.HasValue) return true;
                // Due once per calendar day: a last run on any earlier date makes it due, whatever
                // the current time.
                if (CompareDateSmaler((DateTime)task.LastExecution, DateTime.Now)) return true;
            }
            else if (task.Interval == 6)
            {
                if (!task.LastExecution.HasValue)
                {
                    // Interval 6 also needs the time of day of Date to have been reached; e.g.
                    // with 06:00, a task last run yesterday becomes due at 06:00 today.
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay) return true;
                }
                else
                {
                    if (CompareDateSmaler((DateTime)task.LastExecution, DateTime.Now) && (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay)) return true;
                }
            }
            else if (task.Interval == 10)
            {
                if (!task.LastExecution.HasValue)
                {
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay)
                    {
                        // Interval 10 adds the weekday mask from WEEDAYS to the daily rule of
                        // interval 6.
                        if (DateFallsInWeekdayMask(task.WEEDAYS.Value, DateTime.Now)) return true;
                    }
                }
                else
                {
                    if (CompareDateSmaler((DateTime)task.LastExecution, DateTime.Now) && (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay))
                    {
                        if (DateFallsInWeekdayMask(task.WEEDAYS.Value, DateTime.Now)) return true;
                    }
                }
            }
            else if (task.Interval == 7)
            {
                if (!task.LastExecution.HasValue)
                {
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay)
                    {
                        // Without a recorded run, intervals 7, 8 and 9 wait a week, month or year
                        // past Startdate; after a run, that period is counted from the date of the
                        // last run.
                        if ((task.Startdate.AddDays(7) <= DateTime.Now)) return true;
                    }
                }
                else
                {
                    if (CompareDateSmaler((DateTime)task.LastExecution, DateTime.Now) && (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay))
                    {
                        // E.g. with a 07:00 time, a last run on a Monday makes the task due from
                        // 07:00 on the following Monday.
                        if ((task.LastExecution.Value.Date.AddDays(7) <= DateTime.Now.Date)) return true;
                    }
                }
            }
            else if (task.Interval == 8)
            {
                if (!task.LastExecution.HasValue)
                {
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay)
                    {
                        if ((task.Startdate.AddMonths(1) <= DateTime.Now)) return true;
                    }
                }
                else
                {
                    if (CompareDateSmaler((DateTime)task.LastExecution, DateTime.Now) && (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay))
                    {
                        if ((task.LastExecution.Value.Date.AddMonths(1) <= DateTime.Now.Date)) return true;
                    }
                }
            }
            else if (task.Interval == 9)
            {
                if (!task.LastExecution.HasValue)
                {
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay)
                    {
                        if ((task.Startdate.AddYears(1) <= DateTime.Now)) return true;
                    }
                }
                else
                {
                    if (CompareDateSmaler((DateTime)task.LastExecution, DateTime.Now) && (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay))
                    {
                        if ((task.LastExecution.Value.Date.AddYears(1) <= DateTime.Now.Date)) return true;
                    }
                }
            }
            else if (task.Interval == 11)     // Einmal
            {
                if (!task.LastExecution.HasValue)
                {
                    // Interval 11 without a recorded run is due once the full Date, day and time,
                    // has been reached, including dates already in the past.
                    if ((task.Date.Date < DateTime.Now.Date) ||
                        ((task.Date.Date == DateTime.Now.Date) && (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay)))
                        return true;
                }
                else
                {
                    if (CompareDateSmaler((DateTime)task.LastExecution, DateTime.Now) && (task.Date >= DateTime.Now)) return true;
                }
            }
            return false;
        }
    }
}

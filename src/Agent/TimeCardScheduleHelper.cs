using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.Agent
{
    /// <summary>
    /// Decides from a task's Interval code whether it is due now. The counts for the second, minute
    /// and hour intervals come from the matching component of task.Date, so they are limited to
    /// 0-59 or 0-23.
    /// </summary>
    public static class TimeCardScheduleHelper
    {
        /// <summary>
        /// True when the weekday of the date has its bit set in the mask.
        /// </summary>
        private static bool DateFallsInWeekdayMask(int weekdaym, DateTime date)
        {
            return WeekDayMaskToDayOFWeekArray(weekdaym).Contains(date.DayOfWeek);
        }

        /// <summary>
        /// BitArray reads the int starting at the least significant bit, so bit 0 is Sunday and bit
        /// 6 is Saturday. For example, mask 0x22 (34) gives Monday and Friday. Bits 7 and above are
        /// ignored.
        /// </summary>
        private static List<DayOfWeek> WeekDayMaskToDayOFWeekArray(int wm)
        {
            var l = new List<DayOfWeek>();
            var bits = new BitArray(new[] { wm }).Cast<bool>().ToArray();
            if (bits[0]) l.Add(DayOfWeek.Sunday);
            if (bits[1]) l.Add(DayOfWeek.Monday);
            if (bits[2]) l.Add(DayOfWeek.Tuesday);
            if (bits[3]) l.Add(DayOfWeek.Wednesday);
            if (bits[4]) l.Add(DayOfWeek.Thursday);
            if (bits[5]) l.Add(DayOfWeek.Friday);
            if (bits[6]) l.Add(DayOfWeek.Saturday);
            return l;
        }

        /// <summary>
        ///     Comparison of the date without the time. The less operator doesn't force this. Sometimes its a pitty...
        /// </summary>
        /// <param name="first">The smaller...</param>
        /// <param name="second">..or the greater</param>
        /// <returns>The pure comparison value of the dates.</returns>
        public static bool CompareDateSmaler(DateTime first, DateTime second)
        {
            // Only the date parts are compared. For example, 23:59 on the 1st is smaller than
            // 00:01 on the 2nd.
            return first.Date < second.Date;
        }

        /// <summary>
        ///     Comparison of the date without the time.
        /// </summary>
        /// <param name="first">The first date</param>
        /// <param name="second">The second date</param>
        /// <returns>The pure comparison value of the dates.</returns>
        public static bool CompareDate(DateTime first, DateTime second)
        {
            return first.Date == second.Date;
        }

        /// <summary>
        ///     Comparison of the date without the time. The greater operator doesn't force this. Sometimes its a pitty...
        /// </summary>
        /// <param name="first">The greater...</param>
        /// <param name="second">..or the smaller</param>
        /// <returns>The pure comparison value of the dates.</returns>
        public static bool CompareDateLarger(DateTime first, DateTime second)
        {
            return first.Date > second.Date;
        }

        /// <summary>
        ///     Returns true if the next execution of the task has to be done based on the actual time
        /// </summary>
        /// <param name="task">A scheduled task entry from the scheduler agent.</param>
        /// <returns>true if task has to be executed.</returns>
        public static bool ReadyForNextExecution(tblSCHEDULED_TASK task)
        {
            //at once:
            if (task.Interval == 1)
            {
                // Interval 1 runs exactly once. Any recorded LastExecution blocks it from then on.
                if (task.LastExecution != null)
                    return false;
                else
                    return true;
            }

            //in x seconds
            if (task.Interval == 4)
            {
                if (task.LastExecution == null)
                    return true;

                // For example, Date with seconds 30 and a last run at 10:00:00 means the task is
                // due after 10:00:30. With 0 seconds it is due on any check after the last run.
                long lastExecutionTime = task.LastExecution.Value.AddSeconds(task.Date.Second).Ticks;
                if (DateTime.Now.Ticks > lastExecutionTime)
                    return true;
                else
                    return false;
            }

            //in x minutes
            if (task.Interval == 2)
            {
                if (task.LastExecution == null)
                    return true;

                // The minute component of Date is the gap. For example, minute 15 after a run at
                // 10:00 means the task is due after 10:15.
                if (DateTime.Now > task.LastExecution.Value.AddMinutes(task.Date.Minute))
                    return true;
                else
                    return false;
            }

            //in x hours
            if (task.Interval == 3)
            {
                if (task.LastExecution == null)
                    return true;

                // The hour component of Date is the gap, from 0 to 23.
                if (DateTime.Now > task.LastExecution.Value.AddHours(task.Date.Hour))
                    return true;
                else
                    return false;
            }

            //endless
            if (task.Interval == 5)
            {
                if (task.LastExecution == null)
                    return true;

                // Due at the first check on each new calendar day. There is no time-of-day
                // condition.
                if (CompareDateSmaler(task.LastExecution.Value, DateTime.Now))
                    return true;
                else
                    return false;
            }

            //daily
            if (task.Interval == 6)
            {
                if (task.LastExecution == null)
                {
                    // Before any run, the task is due once the configured time of day has been
                    // reached.
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay) return true;
                    else return false;
                }

                // After a run it waits for a later calendar day, then becomes due once the
                // configured time of day has been reached.
                if (CompareDateSmaler(task.LastExecution.Value, DateTime.Now))
                {
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay) return true;
                    else return false;
                }
                return false;
            }

            //weekly with day(s) of week
            if (task.Interval == 10)
            {
                if (task.LastExecution == null)
                {
                    // WEEDAYS.Value throws when WEEDAYS is null, so weekday tasks require a mask.
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay && DateFallsInWeekdayMask(task.WEEDAYS.Value, DateTime.Now))
                        return true;
                    else return false;
                }

                if (CompareDateSmaler(task.LastExecution.Value, DateTime.Now))
                {
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay && DateFallsInWeekdayMask(task.WEEDAYS.Value, DateTime.Now))
                        return true;
                    else return false;
                }
                return false;
            }

            // weekly
            if (task.Interval == 7)
            {
                if (task.LastExecution == null)
                {
                    // The first run comes 7 days after Startdate; later runs come 7 days after the
                    // last one.
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay && task.Startdate.AddDays(7) <= DateTime.Now)
                        return true;
                    else return false;
                }

                if (CompareDateSmaler(task.LastExecution.Value, DateTime.Now))
                {
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay && task.LastExecution.Value.Date.AddDays(7) <= DateTime.Now.Date)
                        return true;
                    else return false;
                }
                return false;
            }

            //monthly
            if (task.Interval == 8)
            {
                if (task.LastExecution == null)
                {
                    // AddMonths clamps to the end of the month. For example, a Startdate of 31
                    // January compares as 28 or 29 February.
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay && task.Startdate.AddMonths(1) <= DateTime.Now)
                        return true;
                    else return false;
                }

                if (CompareDateSmaler(task.LastExecution.Value, DateTime.Now))
                {
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay && task.LastExecution.Value.Date.AddMonths(1) <= DateTime.Now.Date)
                        return true;
                    else return false;
                }
                return false;
            }

            //anually
            if (task.Interval == 9)
            {
                if (task.LastExecution == null)
                {
                    // AddYears clamps 29 February to 28 February in non-leap years.
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay && task.Startdate.AddYears(1) <= DateTime.Now)
                        return true;
                    else return false;
                }

                if (CompareDateSmaler(task.LastExecution.Value, DateTime.Now))
                {
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay && task.LastExecution.Value.Date.AddYears(1) <= DateTime.Now.Date)
                        return true;
                    else return false;
                }
                return false;
            }

            // once
            if (task.Interval == 11)
            {
                if (task.LastExecution == null)
                {
                    // A one-off task that was never run fires on any later day too, not only on
                    // its own date.
                    if (task.Date.Date < DateTime.Now.Date)
                        return true;
                    else if (task.Date.Date == DateTime.Now.Date && task.Date.TimeOfDay <= DateTime.Now.TimeOfDay)
                        return true;
                    else return false;
                }

                // After a run it is due again only on a later day and only while task.Date still
                // lies ahead of now.
                if (CompareDateSmaler(task.LastExecution.Value, DateTime.Now) && task.Date >= DateTime.Now)
                    return true;

                return false;
            }

            // Unknown Interval codes are never due.
            return false;
        }
    }
}

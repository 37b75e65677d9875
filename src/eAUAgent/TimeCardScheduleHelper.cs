/*
 * Decides whether a scheduled task is due from its Interval code, LastExecution, Startdate, Date
 * and WEEKDAYS mask, measured against DateTime.Now. Interval 1 runs once. Codes 4, 2 and 3 repeat
 * after the seconds, minutes or hours part of Date. Codes 5 and 6 run once per calendar day, 6
 * only after Date's time of day, and 10 adds a weekday mask. Codes 7, 8 and 9 need a week, month
 * or year since the last run, and 11 aims at Date itself. Any other code is never due.
 */
using eAU_Entity.EntityFramework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TcCore;

namespace eAU_Agent
{
    public static class TimeCardScheduleHelper
    {

        /// <summary>
        /// Based on a sum of bitmasks of weekdays
        /// </summary>
        /// <param name="weekdaym"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        private static bool DateFallsInWeekdayMask(int weekdaym, DateTime date)
        {
            // Example: mask 64 has only bit 6 set, which gives Saturday, so only Saturday dates
            // pass. Mask 0 matches no day.
            return WeekDayMaskToDayOFWeekArray(weekdaym).Contains(date.DayOfWeek);
        }

        private static List<DayOfWeek> WeekDayMaskToDayOFWeekArray(int wm)
        {
            List<DayOfWeek> result = new List<DayOfWeek>();

            // A BitArray built from one int yields 32 bools, least significant bit first; bits 7
            // and above are ignored.
            var bitsCollection = new BitArray(new int[] { wm }).Cast<bool>().ToArray();

            if (bitsCollection[0] == true)
                result.Add(DayOfWeek.Sunday);
            if (bitsCollection[1] == true)
                result.Add(DayOfWeek.Monday);
            if (bitsCollection[2] == true)
                result.Add(DayOfWeek.Tuesday);
            if (bitsCollection[3] == true)
                result.Add(DayOfWeek.Wednesday);
            if (bitsCollection[4] == true)
                result.Add(DayOfWeek.Thursday);
            if (bitsCollection[5] == true)
                result.Add(DayOfWeek.Friday);
            if (bitsCollection[6] == true)
                result.Add(DayOfWeek.Saturday);

            return result;
        }

        public static bool CompareDateSmaler(DateTime first, DateTime second)
        {
            // Date strips the time of day, so 23:59 yesterday is earlier than 00:01 today, but
            // 08:00 today is not earlier than 20:00 today.
            return first.Date < second.Date;
        }

        public static bool CompareDate(DateTime first, DateTime second)
        {
            return first.Date == second.Date;
        }

        public static bool CompareDateLarger(DateTime first, DateTime second)
        {
            return first.Date > second.Date;
        }


        public static bool ReadyForNextExecution(tblSCHEDULED_TASK task)
        {
            //execute once
            if (task.Interval == 1L)
            {
                // Any recorded run, however old, stops a once-only task for good.
                if (task.LastExecution!=null) { return false; }else { return true; }
            }
            else if (task.Interval == 4L){
                if (task.LastExecution == null) { return true; }
                // Only Date.Second is used as the gap. With Date at 00:00:30 and a last run at
                // 10:00:00, the task is due after 10:00:30.
                long seconds = task.LastExecution.Value.AddSeconds(task.Date.Second).Ticks;
                if (DateTime.Now.Ticks > seconds) { return true; }
                return false;
            }
            else if (task.Interval == 2L)
            {
                if (task.LastExecution == null) { return true; }
                // The gap is Date.Minute: a minute value of 15 and a last run at 10:00 make the
                // task due after 10:15.
                if (DateTime.Now > task.LastExecution.Value.AddMinutes(task.Date.Minute)) { return true; }
                return  false;
            }
            else if (task.Interval == 3L)
            {
                if (task.LastExecution == null) { return true; }
                // The gap is Date.Hour: hour 4 with a last run at 02:00 makes the task due after
                // 06:00.
                if (DateTime.Now > task.LastExecution.Value.AddHours(task.Date.Hour)) { return true; }
                return false;
            }

            //daily
            else if (task.Interval == 5L)
            {
                // Due at once if it has never run; after that, on the first poll of any later
                // calendar day, whatever the time.
                if (task.LastExecution==null) {return true; }

                //is lastExecution smaller then today?
                if (TimeCardScheduleHelper.CompareDateSmaler(task.LastExecution.Value, DateTime.Now))
                {
                    return true;
                 }
                else
                {
                    return false;
                }
            }
            //daily if time reached
            else if (task.Interval == 6L)
            {
                //true if no execution before and start time reached
                if (task.LastExecution == null)
                {
                    // Only Date's time of day counts here; its calendar date is ignored.
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay)
                        return true;
                    else
                        return false;
                }
                //if last execution day is smaler then toady and the time is larger 
                if (CompareDateSmaler(task.LastExecution.Value, DateTime.Now))
                {
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay)
                        return true;
                    else
                        return false;
                }
                else
                {
                    return false;
                }
            }
            //daily on weekdays if time reached mask must be set before
            else if (task.Interval == 10L)
            {
                //true if no execution before
                if (task.LastExecution == null)
                {
                    return true;
                }
                //if last execution day is smaller then today and the time is larger 
                if (CompareDateSmaler(task.LastExecution.Value, DateTime.Now) && task.Date.TimeOfDay <= DateTime.Now.TimeOfDay)
                {
                    // Example: Date time 06:30, mask 64, last run on a Saturday. At 07:00 the next
                    // Saturday the day is later, the time is reached and Saturday is in the mask,
                    // so the task is due. On Friday at 07:00 the mask check fails.
                    if (DateFallsInWeekdayMask(task.WEEKDAYS.Value, DateTime.Now))
                        return true;
                    else
                        return false;

                }
                else
                {
                    return false;
                }

            }
            //weekly
            else if (task.Interval == 7L)
            {
                // Example: Startdate Monday 09:00 and Date time 08:00. The task becomes due the
                // following Monday at 09:00, because AddDays(7) is compared with the full current
                // time.
                if (task.LastExecution == null)
                {
                    // Before the first run, this check and those for monthly and yearly measure
                    // from Startdate.
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay && task.Startdate.AddDays(7) <= DateTime.Now)
                        return true;
                    else
                        return false;
                }
                //if last execution day is smaler then today and the time is larger 
                if (CompareDateSmaler(task.LastExecution.Value, DateTime.Now))
                {
                    // Calendar dates are compared, so a run on the 1st at 23:00 allows the next
                    // one on the 8th once Date's time of day is reached.
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay && task.LastExecution.Value.Date.AddDays(7) <= DateTime.Now.Date)
                        return true;
                    else
                        return false;
                }
                else
                {
                    return false;
                }

            }
            //monthly
            else if (task.Interval == 8L)
            {
                if (task.LastExecution == null)
                {
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay && task.Startdate.AddMonths(1) <= DateTime.Now)
                        return true;
                    else
                        return false;
                }
                //if last execution day is smaler then today
                if (CompareDateSmaler(task.LastExecution.Value, DateTime.Now))
                {
                    // AddMonths clamps to the end of the month, so a run on 31 January allows the
                    // next one on the last day of February.
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay && task.LastExecution.Value.Date.AddMonths(1) <= DateTime.Now.Date)
                        return true;
                    else
                        return false;
                }
                else
                {
                    return false;
                }
            }
            
            //yearly
            else if (task.Interval == 9L)
            {
                if (task.LastExecution == null)
                {
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay && task.Startdate.AddYears(1) <= DateTime.Now)
                        return true;
                    else
                        return false;
                }
                //if last execution day is smaler then today
                if (CompareDateSmaler(task.LastExecution.Value, DateTime.Now))
                {
                    // AddYears likewise moves 29 February to 28 February in a non-leap year.
                    if (task.Date.TimeOfDay <= DateTime.Now.TimeOfDay && task.LastExecution.Value.Date.AddYears(1) <= DateTime.Now.Date)
                        return true;
                    else
                        return false;
                }
                else
                {
                    return false;
                }
            }
            else if (task.Interval == 11L) {
                //true if no execution before and startime smaller as now
                if (task.LastExecution == null)
                {
                    // Before the first run, Date counts as a full timestamp: the task is due on
                    // any day after it, or on its own day once its time is reached.
                    if (task.Date.Date < DateTime.Now.Date )
                        return true;
                    else if (task.Date.Date == DateTime.Now.Date && task.Date.TimeOfDay <= DateTime.Now.TimeOfDay)
                        return true;
                    else
                        return false;
                }
                //if last execution day is smaler then today
                if (CompareDateSmaler(task.LastExecution.Value, DateTime.Now))
                {
                    if (task.Date >= DateTime.Now)
                        return true;
                    else
                        return false;
                }
                else
                {
                    //if the last execution was today then its not rdy => return false
                    return false;
                }
            }
            //default
            return false;
        }
    }
}

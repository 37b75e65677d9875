/*
 * Holds the same daily balance columns as viewDAILY_BALANCE, except refScheduleCalc and TopRGB,
 * and adds SumAutoBreak and RefAbsence.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewDAILY_BALANCE_WITH_ABS_ZN
        {
            public int Id { get; set; }
            public int refPerson { get; set; }
            public int refWorkingProfile { get; set; }
            public System.DateTime BalanceDate { get; set; }
            public System.DateTime Calculated { get; set; }
            public bool Changed { get; set; }
            public Nullable<System.DateTime> Begin { get; set; }
            public Nullable<System.DateTime> End { get; set; }
            public Nullable<System.DateTime> FirstCO { get; set; }
            public Nullable<System.DateTime> LastGO { get; set; }
            /// <summary>
            /// TargetTimeInSec and the later totals are nullable, so a day can be present with any
            /// of them null.
            /// </summary>
            public Nullable<int> TargetTimeInSec { get; set; }
            public Nullable<int> CoreTimeViolation { get; set; }
            public Nullable<int> Inconsistent { get; set; }
            public Nullable<int> TimeViolation { get; set; }
            public Nullable<int> TimeWithoutPeriodInSec { get; set; }
            /// <summary>
            /// Seconds columns are int and days columns are double; they are stored independently,
            /// so a caller wanting one from the other has to convert, for example 28800 seconds
            /// divided by 86400 gives one third of a day.
            /// </summary>
            public Nullable<int> WorkingTimeInSec { get; set; }
            public Nullable<double> WorkingTimeInDays { get; set; }
            public Nullable<int> PresentTimeInSec { get; set; }
            public Nullable<int> PhTimeInSec { get; set; }
            public Nullable<double> PresentTimeInDays { get; set; }
            public Nullable<int> AbsentTimeInSec { get; set; }
            public Nullable<double> AbsentTimeInDays { get; set; }
            /// <summary>
            /// SumAutoBreak and RefAbsence are nullable, so a row with no value reads as null, not
            /// 0.
            /// </summary>
            public Nullable<int> SumAutoBreak { get; set; }
            public Nullable<int> RgbCount { get; set; }
            public Nullable<int> RefAbsence { get; set; }
        }
    
}

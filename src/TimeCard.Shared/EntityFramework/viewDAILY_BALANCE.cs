/*
 * Holds one person's balance for one date: the working profile and schedule references,
 * calculation time and change flag, the day's boundary times, violation counts, and time totals in
 * seconds and days. The class has no logic, so each total is stored as given and no field is
 * computed from another.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewDAILY_BALANCE
        {
            public int Id { get; set; }
            public int refPerson { get; set; }
            public int refWorkingProfile { get; set; }
            public System.DateTime BalanceDate { get; set; }
            public System.DateTime Calculated { get; set; }
            public bool Changed { get; set; }
            /// <summary>
            /// Begin, End, FirstCO and LastGO are nullable, so a day without these times reads as
            /// null rather than DateTime.MinValue.
            /// </summary>
            public Nullable<System.DateTime> Begin { get; set; }
            public Nullable<System.DateTime> End { get; set; }
            public Nullable<System.DateTime> FirstCO { get; set; }
            public Nullable<System.DateTime> LastGO { get; set; }
            /// <summary>
            /// The ...InSec totals are int seconds (a full day is 86400) and the ...InDays totals
            /// are doubles; nothing keeps a seconds value and its days value consistent.
            /// </summary>
            public Nullable<int> TargetTimeInSec { get; set; }
            public int refScheduleCalc { get; set; }
            public Nullable<int> CoreTimeViolation { get; set; }
            public Nullable<int> Inconsistent { get; set; }
            public Nullable<int> TimeViolation { get; set; }
            public Nullable<int> TimeWithoutPeriodInSec { get; set; }
            public Nullable<int> WorkingTimeInSec { get; set; }
            public Nullable<double> WorkingTimeInDays { get; set; }
            public Nullable<int> PresentTimeInSec { get; set; }
            public Nullable<int> PhTimeInSec { get; set; }
            public Nullable<double> PresentTimeInDays { get; set; }
            public Nullable<int> AbsentTimeInSec { get; set; }
            public Nullable<double> AbsentTimeInDays { get; set; }
            /// <summary>
            /// RgbCount and TopRGB are nullable ints.
            /// </summary>
            public Nullable<int> RgbCount { get; set; }
            public Nullable<int> TopRGB { get; set; }
        }
    
}

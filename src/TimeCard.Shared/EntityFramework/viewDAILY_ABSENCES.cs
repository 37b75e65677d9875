/*
 * Holds one absence entry of a daily balance with its booking time, flags, durations and display
 * values.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewDAILY_ABSENCES
        {
            public int Id { get; set; }
            public int refDailyBalance { get; set; }
            public int refAbsence { get; set; }
            public Nullable<int> Color { get; set; }
            public System.DateTime BookingTime { get; set; }
            public bool IsWorkingTime { get; set; }
            public bool IsPeriod { get; set; }
            /// <summary>
            /// AutoBreakInSec and DurationInSec are whole seconds, for example 27000 for 7.5 hours;
            /// DurationInDays is set separately and is not derived from them here.
            /// </summary>
            public int AutoBreakInSec { get; set; }
            public int DurationInSec { get; set; }
            public float DurationInDays { get; set; }
            public string Token { get; set; }
            public int eType { get; set; }
            /// <summary>
            /// Color is nullable while RGB is not, so RGB reads 0 when unset and Color reads null.
            /// </summary>
            public int RGB { get; set; }
            public string Name { get; set; }
        }
    
}

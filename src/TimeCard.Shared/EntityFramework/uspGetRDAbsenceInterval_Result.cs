/*
 * Holds one absence interval row, with day bounds as DateTime and time-of-day bounds as TimeSpan,
 * all nullable. Readers combining them must handle each missing part on its own.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetRDAbsenceInterval_Result {
        public Nullable<int> personID { get; set; }
        public Nullable<long> personNo { get; set; }
        public string absenceToken { get; set; }
        public Nullable<System.DateTime> firstDayOfAbs { get; set; }
        public Nullable<System.DateTime> lastDayOfAbs { get; set; }
        /// <summary>
        /// beginTime and endTime are separate from firstDayOfAbs and lastDayOfAbs, so nothing here
        /// merges a day with its time.
        /// </summary>
        public Nullable<System.TimeSpan> beginTime { get; set; }
        public Nullable<System.TimeSpan> endTime { get; set; }
        public string freeField { get; set; }
    }
}

/*
 * Holds one absence interval row in which every property is Nullable or a string, so any field may
 * be missing. It matches uspGetRDAbsenceInterval_Result except for the extra deleted flag.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetRDAbsenceDeleted_Result {
        public Nullable<int> personID { get; set; }
        public Nullable<long> personNo { get; set; }
        public string absenceToken { get; set; }
        public Nullable<System.DateTime> firstDayOfAbs { get; set; }
        public Nullable<System.DateTime> lastDayOfAbs { get; set; }
        public Nullable<System.TimeSpan> beginTime { get; set; }
        public Nullable<System.TimeSpan> endTime { get; set; }
        public string freeField { get; set; }
        /// <summary>
        /// deleted is a nullable bool, so a test such as deleted == true treats null the same as
        /// false.
        /// </summary>
        public Nullable<bool> deleted { get; set; }
    }
}

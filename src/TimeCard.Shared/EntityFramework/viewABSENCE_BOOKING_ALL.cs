/*
 * Holds one booking row with the eight booking properties plus refAbsence, IsWorkingTime, Duration
 * and eDurationState, all required. Unlike viewABSENCE_BOOKING_DIRECT, none of the absence fields
 * can be null.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class viewABSENCE_BOOKING_ALL {
        public int Id { get; set; }
        public int eSubSystem { get; set; }
        public int refPerson { get; set; }
        public System.DateTime BookingTime { get; set; }
        public int eType { get; set; }
        public Nullable<System.DateTime> EvaluatedTime { get; set; }
        public Nullable<System.DateTime> RoundedTime { get; set; }
        public string Description { get; set; }
        public int refAbsence { get; set; }
        public bool IsWorkingTime { get; set; }
        /// <summary>
        /// Duration is an int with no unit or range enforced here.
        /// </summary>
        public int Duration { get; set; }
        public int eDurationState { get; set; }
    }
}

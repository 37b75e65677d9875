/*
 * Holds one booking row joined with application data, shaped exactly like
 * viewABSAPP_BOOKING_COMPLETED and viewABSAPP_BOOKING_TEMPORARY. Every absence-related field is
 * required, so a new instance reports zeros and false until set.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class viewABSENCE_BOOKING_APP {
        public int Id { get; set; }
        public int eSubSystem { get; set; }
        public int refPerson { get; set; }
        public System.DateTime BookingTime { get; set; }
        public int eType { get; set; }
        public Nullable<System.DateTime> EvaluatedTime { get; set; }
        public Nullable<System.DateTime> RoundedTime { get; set; }
        public string Description { get; set; }
        public int AbsenceBookingId { get; set; }
        public bool IsWorkingTime { get; set; }
        public int refAbsence { get; set; }
        public int refAbsApp { get; set; }
        /// <summary>
        /// refAbsAppDetail defaults to 0, and nothing here distinguishes that from a real value.
        /// </summary>
        public int refAbsAppDetail { get; set; }
        /// <summary>
        /// Temporary is a plain settable bool.
        /// </summary>
        public bool Temporary { get; set; }
        public string Name { get; set; }
        public int RGB { get; set; }
        public int Duration { get; set; }
        public int eDurationState { get; set; }
        public bool AlsoIllness { get; set; }
    }
}

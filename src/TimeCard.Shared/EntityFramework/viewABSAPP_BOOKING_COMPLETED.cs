/*
 * Holds one booking row joined with absence data. Its nineteen properties match
 * viewABSAPP_BOOKING_TEMPORARY and viewABSENCE_BOOKING_APP, and its first eight match
 * uspGetPersonBooking_Result. Each is a separate class, so values cross between them only by
 * copying.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class viewABSAPP_BOOKING_COMPLETED {
        public int Id { get; set; }
        public int eSubSystem { get; set; }
        public int refPerson { get; set; }
        public System.DateTime BookingTime { get; set; }
        public int eType { get; set; }
        public Nullable<System.DateTime> EvaluatedTime { get; set; }
        public Nullable<System.DateTime> RoundedTime { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// AbsenceBookingId, refAbsence, refAbsApp and refAbsAppDetail are required ints that
        /// default to 0 on a new instance.
        /// </summary>
        public int AbsenceBookingId { get; set; }
        public bool IsWorkingTime { get; set; }
        public int refAbsence { get; set; }
        public int refAbsApp { get; set; }
        public int refAbsAppDetail { get; set; }
        /// <summary>
        /// Temporary is an ordinary settable bool, and nothing in this class fixes its value.
        /// </summary>
        public bool Temporary { get; set; }
        public string Name { get; set; }
        public int RGB { get; set; }
        public int Duration { get; set; }
        public int eDurationState { get; set; }
        public bool AlsoIllness { get; set; }
    }
}

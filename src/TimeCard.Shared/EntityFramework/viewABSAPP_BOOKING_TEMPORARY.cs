/*
 * Holds one booking row joined with absence data, with the same nineteen properties as
 * viewABSAPP_BOOKING_COMPLETED. Only the class type separates the two, so code accepting one will
 * not accept the other.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class viewABSAPP_BOOKING_TEMPORARY {
        public int Id { get; set; }
        public int eSubSystem { get; set; }
        public int refPerson { get; set; }
        public System.DateTime BookingTime { get; set; }
        public int eType { get; set; }
        /// <summary>
        /// EvaluatedTime and RoundedTime are nullable, while BookingTime is required.
        /// </summary>
        public Nullable<System.DateTime> EvaluatedTime { get; set; }
        public Nullable<System.DateTime> RoundedTime { get; set; }
        public string Description { get; set; }
        public int AbsenceBookingId { get; set; }
        public bool IsWorkingTime { get; set; }
        public int refAbsence { get; set; }
        public int refAbsApp { get; set; }
        public int refAbsAppDetail { get; set; }
        /// <summary>
        /// Temporary can hold either value here, since the class sets nothing itself.
        /// </summary>
        public bool Temporary { get; set; }
        public string Name { get; set; }
        public int RGB { get; set; }
        public int Duration { get; set; }
        public int eDurationState { get; set; }
        public bool AlsoIllness { get; set; }
    }
}

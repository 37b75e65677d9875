/*
 * Holds one booking record as plain get/set properties. BookingTime is required, but EvaluatedTime
 * and RoundedTime are nullable, so a record can exist with neither of them set.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetPersonBooking_Result {
        public int Id { get; set; }
        public int eSubSystem { get; set; }
        public int refPerson { get; set; }
        public System.DateTime BookingTime { get; set; }
        public int eType { get; set; }
        public Nullable<System.DateTime> EvaluatedTime { get; set; }
        public Nullable<System.DateTime> RoundedTime { get; set; }
        public string Description { get; set; }
    }
}

/*
 * Holds one booking row with the same eight properties as uspGetPersonBooking_Result. The two are
 * distinct classes, so one cannot be used where the other is expected.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class viewBOOKING_WITH_COMMENT {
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

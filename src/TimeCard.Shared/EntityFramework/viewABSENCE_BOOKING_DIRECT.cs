/*
 * Holds one booking row whose absence fields are nullable, unlike the same-named required fields
 * in viewABSENCE_BOOKING_APP. A row can therefore carry booking data with no absence attached.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class viewABSENCE_BOOKING_DIRECT {
        public int Id { get; set; }
        public int eSubSystem { get; set; }
        public int refPerson { get; set; }
        public System.DateTime BookingTime { get; set; }
        public int eType { get; set; }
        public Nullable<System.DateTime> EvaluatedTime { get; set; }
        public Nullable<System.DateTime> RoundedTime { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// refAbsence through AlsoIllness are Nullable, so copying them into the required fields of
        /// the other booking classes needs explicit unwrapping, for example GetValueOrDefault().
        /// </summary>
        public Nullable<int> refAbsence { get; set; }
        public Nullable<bool> IsWorkingTime { get; set; }
        public Nullable<int> Duration { get; set; }
        public Nullable<int> eDurationState { get; set; }
        public string Name { get; set; }
        public Nullable<int> RGB { get; set; }
        public Nullable<bool> AlsoIllness { get; set; }
    }
}

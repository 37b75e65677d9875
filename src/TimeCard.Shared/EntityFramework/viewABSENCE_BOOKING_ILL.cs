/*
 * Holds one booking row without any Id property, so this class offers no single field for telling
 * rows apart. The absence fields and eAUState are nullable.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class viewABSENCE_BOOKING_ILL {
        public int eSubSystem { get; set; }
        public int refPerson { get; set; }
        public System.DateTime BookingTime { get; set; }
        public string Description { get; set; }
        public Nullable<int> refAbsence { get; set; }
        public Nullable<bool> IsWorkingTime { get; set; }
        public Nullable<int> Duration { get; set; }
        public Nullable<int> eDurationState { get; set; }
        public string Name { get; set; }
        public Nullable<int> RGB { get; set; }
        /// <summary>
        /// eAUState is a nullable int, and nothing here limits its values.
        /// </summary>
        public Nullable<int> eAUState { get; set; }
    }
}

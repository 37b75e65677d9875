/*
 * Holds one person record as plain get/set properties, with the same names and types as the other
 * person result classes. A new instance has Id and refRegion at 0 and Deleted and Hidden false
 * until they are set.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetPersonByName_Result {
        public int Id { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
        public Nullable<long> PersonalNo { get; set; }
        public string Description { get; set; }
        public string Birthname { get; set; }
        public Nullable<System.DateTime> Birthday { get; set; }
        public Nullable<int> Sex { get; set; }
        public string Title { get; set; }
        public string NamePrefix { get; set; }
        public string NameAffix { get; set; }
        /// <summary>
        /// Image holds a reference to the given array, not a copy, and may be null.
        /// </summary>
        public byte[] Image { get; set; }
        public bool Deleted { get; set; }
        /// <summary>
        /// refRegion is a plain int, so no value here can show that it is absent; 0 is the default.
        /// </summary>
        public int refRegion { get; set; }
        public bool Hidden { get; set; }
        public string PersonalNoAlpha { get; set; }
        public string PersonalFile { get; set; }
    }
}

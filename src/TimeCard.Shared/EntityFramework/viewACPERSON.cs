/*
 * Holds one row combining person fields with acID, Level, refPerson and a validity range. pID and
 * refPerson are separate required ints, and nothing here keeps them equal.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class viewACPERSON {
        public int pID { get; set; }
        public Nullable<System.DateTime> Birthday { get; set; }
        public string Birthname { get; set; }
        public string Firstname { get; set; }
        public byte[] Image { get; set; }
        public string NameAffix { get; set; }
        public string NamePrefix { get; set; }
        public Nullable<long> PersonalNo { get; set; }
        public Nullable<int> Sex { get; set; }
        public string Surname { get; set; }
        public string Title { get; set; }
        public int acID { get; set; }
        /// <summary>
        /// Level is an int here but a byte in uspGetLoggedUsersGroup_Result, so moving values that
        /// way needs an explicit cast.
        /// </summary>
        public int Level { get; set; }
        public int refPerson { get; set; }
        public System.DateTime ValidFrom { get; set; }
        /// <summary>
        /// ValidTo may be null, while ValidFrom is required.
        /// </summary>
        public Nullable<System.DateTime> ValidTo { get; set; }
    }
}

/*
 * Holds one person record as plain get/set properties. uspGetPersonByName_Result and
 * uspGetPersonByPersonalNo_Result declare the same property set, but all three are distinct
 * classes and cannot be assigned to one another.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetLoggedUsersPerson_Result {
        public int Id { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
        /// <summary>
        /// PersonalNo is a nullable long and PersonalNoAlpha a string, so a record may carry
        /// either, both or neither.
        /// </summary>
        public Nullable<long> PersonalNo { get; set; }
        public string Description { get; set; }
        public string Birthname { get; set; }
        public Nullable<System.DateTime> Birthday { get; set; }
        public Nullable<int> Sex { get; set; }
        public string Title { get; set; }
        public string NamePrefix { get; set; }
        public string NameAffix { get; set; }
        /// <summary>
        /// The auto-property stores the array reference it is given, so later changes to that array
        /// show through Image.
        /// </summary>
        public byte[] Image { get; set; }
        public bool Deleted { get; set; }
        public int refRegion { get; set; }
        public bool Hidden { get; set; }
        public string PersonalNoAlpha { get; set; }
        public string PersonalFile { get; set; }
    }
}

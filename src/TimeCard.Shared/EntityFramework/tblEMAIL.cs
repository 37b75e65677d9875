/*
 * Holds one named email address owned by a person or a group, and both owner keys are nullable.
 * Default is a plain flag, and nothing in this class keeps it unique.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public partial class tblEMAIL
    {
        public int Id { get; set; }
        public Nullable<int> refPerson { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public bool Default { get; set; }
        public Nullable<int> eMailAddressType { get; set; }
        public Nullable<int> refGroup { get; set; }
    
        public virtual tblGROUP tblGROUP { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
    }
}

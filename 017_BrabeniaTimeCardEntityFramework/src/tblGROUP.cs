/*
 * Holds one group as a plain data object: scalar values for its keys, codes, names, flags and
 * timestamps, plus navigation properties to a device, a user and seven collections of related
 * records. The constructor fills every collection with an empty HashSet, so code can add related
 * items to a new group without first checking for null.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
    public partial class tblGROUP
    {
        /// <summary>
        /// Each collection is created here and nowhere else in this class. Because the setters are
        /// public, a caller can still replace one with null later.
        /// </summary>
        public tblGROUP()
        {
            this.tblPERSON1 = new HashSet<tblPERSON>();
            this.tblCALENDAR_ADDRESS = new HashSet<tblCALENDAR_ADDRESS>();
            this.tblEMAIL_ADDRESS = new HashSet<tblEMAIL_ADDRESS>();
            this.tblGROUP_CONNECTION = new HashSet<tblGROUP_CONNECTION>();
            this.tblGROUP_CONNECTION1 = new HashSet<tblGROUP_CONNECTION>();
            this.tblPERSON = new HashSet<tblPERSON>();
            this.tblFREEFIELD_GROUP = new HashSet<tblFREEFIELD_GROUP>();
        }
    
        public int Id { get; set; }
        public Nullable<int> refGroup { get; set; }
        public int refDevice { get; set; }
        public int eGroupType { get; set; }
        /// <summary>
        /// Code is nullable while Code2 is a string, so a group can have either, both or neither.
        /// Check HasValue before reading Code.Value, which throws when it is empty.
        /// </summary>
        public Nullable<long> Code { get; set; }
        public string Code2 { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Nullable<int> Location { get; set; }
        public bool eInterpret { get; set; }
        public bool eCross { get; set; }
        public bool bTaux { get; set; }
        public bool bBear { get; set; }
        public bool bLine { get; set; }
        public bool bSelectable { get; set; }
        public System.DateTime CreateTime { get; set; }
        public System.DateTime ModifyTime { get; set; }
    
        /// <summary>
        /// tblPERSON1 and tblPERSON share an element type but are two separate sets, as are
        /// tblGROUP_CONNECTION and tblGROUP_CONNECTION1. Adding to one leaves the other unchanged.
        /// </summary>
        public virtual ICollection<tblPERSON> tblPERSON1 { get; set; }
        public virtual ICollection<tblCALENDAR_ADDRESS> tblCALENDAR_ADDRESS { get; set; }
        public virtual ICollection<tblEMAIL_ADDRESS> tblEMAIL_ADDRESS { get; set; }
        public virtual ICollection<tblGROUP_CONNECTION> tblGROUP_CONNECTION { get; set; }
        public virtual ICollection<tblGROUP_CONNECTION> tblGROUP_CONNECTION1 { get; set; }
        public virtual tblDEVICE tblDEVICE { get; set; }
        public virtual ICollection<tblPERSON> tblPERSON { get; set; }
        public virtual tblUSER tblUSER { get; set; }
        public virtual ICollection<tblFREEFIELD_GROUP> tblFREEFIELD_GROUP { get; set; }
    }
}

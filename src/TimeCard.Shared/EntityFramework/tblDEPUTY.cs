/*
 * Links a person to a deputy person for the From–To period, optionally only on absent days. It
 * also keeps a history collection that starts empty.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
    public partial class tblDEPUTY
    {
        public tblDEPUTY()
        {
            this.tblDEPUTY_HISTORY = new HashSet<tblDEPUTY_HISTORY>();
        }
    
        public int Id { get; set; }
        public int refPerson { get; set; }
        /// <summary>
        /// Both keys point at tblPERSON, so the class has two navigation properties of that one
        /// type, tblPERSON and tblPERSON1.
        /// </summary>
        public int refPersonDeputy { get; set; }
        public System.DateTime From { get; set; }
        public System.DateTime To { get; set; }
        public bool OnlyAbsentDays { get; set; }
    
        public virtual tblPERSON tblPERSON { get; set; }
        public virtual tblPERSON tblPERSON1 { get; set; }
        public virtual ICollection<tblDEPUTY_HISTORY> tblDEPUTY_HISTORY { get; set; }
    }
}

/*
 * Holds a named, typed filter with its attributes and its persons. The constructor starts both
 * collections empty so items can be added straight away.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System.Collections.Generic;
    
    public partial class tblFILTER
    {
        public tblFILTER()
        {
            this.tblFILTER_ATTRIBUTE = new HashSet<tblFILTER_ATTRIBUTE>();
            this.tblPERSON = new HashSet<tblPERSON>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public int eType { get; set; }
    
        public virtual ICollection<tblFILTER_ATTRIBUTE> tblFILTER_ATTRIBUTE { get; set; }
        public virtual ICollection<tblPERSON> tblPERSON { get; set; }
    }
}

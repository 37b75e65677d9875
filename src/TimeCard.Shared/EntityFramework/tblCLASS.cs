/*
 * Holds a named class with the set of calculations linked to it. The constructor starts that set
 * empty so items can be added straight away.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System.Collections.Generic;
    
    public partial class tblCLASS
    {
        public tblCLASS()
        {
            this.tblCALCULATION = new HashSet<tblCALCULATION>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<tblCALCULATION> tblCALCULATION { get; set; }
    }
}

/*
 * Entity for a holiday profile that holds holiday dates and is referenced by access permissions
 * and schedules. The constructor starts all three collections empty, and a new profile has Deleted
 * false.
 */
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblHOLIDAY_PROFILE
    {
        public tblHOLIDAY_PROFILE()
        {
            this.tblAC_PERMISSION = new HashSet<tblAC_PERMISSION>();
            this.tblHOLIDAY = new HashSet<tblHOLIDAY>();
            this.tblSCHEDULE = new HashSet<tblSCHEDULE>();
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool Deleted { get; set; }

        public virtual ICollection<tblAC_PERMISSION> tblAC_PERMISSION { get; set; }

        public virtual ICollection<tblHOLIDAY> tblHOLIDAY { get; set; }

        public virtual ICollection<tblSCHEDULE> tblSCHEDULE { get; set; }
    }
}

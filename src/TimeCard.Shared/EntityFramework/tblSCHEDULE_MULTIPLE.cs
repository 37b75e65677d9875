/*
 * Links one schedule, through refSchedule and the tblSCHEDULE navigation, to collections of
 * calculation and hourly-rate link rows.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblSCHEDULE_MULTIPLE
    {
        /// <summary>
        /// Both collections start empty, so related rows can be added to a new instance straight
        /// away.
        /// </summary>
        public tblSCHEDULE_MULTIPLE()
        {
            this.ltblSCHEDULE_CALCULATION = new HashSet<ltblSCHEDULE_CALCULATION>();
            this.ltblSCHEDULE_HOURLYRATE = new HashSet<ltblSCHEDULE_HOURLYRATE>();
        }
    
        public int Id { get; set; }
        public int refSchedule { get; set; }
    
        public virtual ICollection<ltblSCHEDULE_CALCULATION> ltblSCHEDULE_CALCULATION { get; set; }
        public virtual ICollection<ltblSCHEDULE_HOURLYRATE> ltblSCHEDULE_HOURLYRATE { get; set; }
        public virtual tblSCHEDULE tblSCHEDULE { get; set; }
    }
}

/*
 * Entity Framework entity for a work operation: an optionally numbered, named entry with active
 * and deleted flags, linked to subsystems, external project calculations, daily projects,
 * hourly-rate schedules, free fields, project bookings, groups and projects. The constructor sets
 * all eight collections to empty sets, so a new operation can gather related rows before it is
 * saved.
 */
using System;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblWORK_OPERATIONS
    {
        public tblWORK_OPERATIONS()
        {
            this.lltblWORKOPERATION_SUBSYSTEMS = new HashSet<lltblWORKOPERATION_SUBSYSTEMS>();
            this.ltblCALC_EXT_PROJECT = new HashSet<ltblCALC_EXT_PROJECT>();
            this.ltblDAILY_PROJECTS = new HashSet<ltblDAILY_PROJECTS>();
            this.ltblSCHEDULE_HOURLYRATE = new HashSet<ltblSCHEDULE_HOURLYRATE>();
            this.tblFREEFIELD_WORKOPERATION = new HashSet<tblFREEFIELD_WORKOPERATION>();
            this.tblPROJECT_BOOKING = new HashSet<tblPROJECT_BOOKING>();
            this.tblGROUP = new HashSet<tblGROUP>();
            this.tblPROJECT = new HashSet<tblPROJECT>();
        }
    
        public int Id { get; set; }
        /// <summary>
        /// Von ganz Hoch (0) ... to ganz unten (Max-1)
        /// </summary>
        public Nullable<int> Number { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Active and Deleted are stored separately, and neither value is derived from the other
        /// here.
        /// </summary>
        public bool Active { get; set; }
        public bool Deleted { get; set; }
    
        public virtual ICollection<lltblWORKOPERATION_SUBSYSTEMS> lltblWORKOPERATION_SUBSYSTEMS { get; set; }
        public virtual ICollection<ltblCALC_EXT_PROJECT> ltblCALC_EXT_PROJECT { get; set; }
        public virtual ICollection<ltblDAILY_PROJECTS> ltblDAILY_PROJECTS { get; set; }
        public virtual ICollection<ltblSCHEDULE_HOURLYRATE> ltblSCHEDULE_HOURLYRATE { get; set; }
        public virtual ICollection<tblFREEFIELD_WORKOPERATION> tblFREEFIELD_WORKOPERATION { get; set; }
        public virtual ICollection<tblPROJECT_BOOKING> tblPROJECT_BOOKING { get; set; }
        /// <summary>
        /// tblGROUP and tblPROJECT are plain collections with no link-table type, unlike the
        /// ltbl-prefixed collections above.
        /// </summary>
        public virtual ICollection<tblGROUP> tblGROUP { get; set; }
        public virtual ICollection<tblPROJECT> tblPROJECT { get; set; }
    }
}

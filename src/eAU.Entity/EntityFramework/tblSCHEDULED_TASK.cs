/*
 * Describes a schedule through Startdate, Date, Interval and an optional WEEKDAYS value, records
 * an optional LastExecution, and owns the tblSCHEDULED_SYS_TASK rows that refer to it.
 */
using System;
using System.Collections.Generic;

namespace eAU_Entity.EntityFramework
{
    public class tblSCHEDULED_TASK
    {
        /// <summary>
        /// The child set starts empty rather than null, so a new task can take sys tasks at once.
        /// </summary>
        public tblSCHEDULED_TASK()
        {
            this.tblSCHEDULED_SYS_TASK = new HashSet<tblSCHEDULED_SYS_TASK>();
        }
    
        public int Id { get; set; }
        public System.DateTime Startdate { get; set; }
        public System.DateTime Date { get; set; }
        public int Interval { get; set; }
        public Nullable<int> WEEKDAYS { get; set; }
        public Nullable<System.DateTime> LastExecution { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool UserAlterAllowed { get; set; }
    
        public virtual ICollection<tblSCHEDULED_SYS_TASK> tblSCHEDULED_SYS_TASK { get; set; }
    }
}

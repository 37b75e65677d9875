/*
 * Maps a scheduled task row: its start, date and interval fields, an optional weekday value, the
 * last execution time, name and description, and four navigation collections to person, mail,
 * report and system task rows.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblSCHEDULED_TASK
    {
        /// <summary>
        /// Each collection starts as an empty HashSet, so code can attach related rows to a new
        /// task without null checks before it is saved.
        /// </summary>
        public tblSCHEDULED_TASK()
        {
            this.tblPERSON_RELATED_TASK = new HashSet<tblPERSON_RELATED_TASK>();
            this.tblSCHEDULED_MAIL = new HashSet<tblSCHEDULED_MAIL>();
            this.tblSCHEDULED_REPORT = new HashSet<tblSCHEDULED_REPORT>();
            this.tblSCHEDULED_SYS_TASK = new HashSet<tblSCHEDULED_SYS_TASK>();
        }
    
        public int Id { get; set; }
        public System.DateTime Startdate { get; set; }
        public System.DateTime Date { get; set; }
        public int Interval { get; set; }
        public Nullable<int> WEEDAYS { get; set; }
        /// <summary>
        /// Nullable, so a row may carry no last execution time, and readers must handle null.
        /// </summary>
        public Nullable<System.DateTime> LastExecution { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool UserAlterAllowed { get; set; }
    
        public virtual ICollection<tblPERSON_RELATED_TASK> tblPERSON_RELATED_TASK { get; set; }
        public virtual ICollection<tblSCHEDULED_MAIL> tblSCHEDULED_MAIL { get; set; }
        public virtual ICollection<tblSCHEDULED_REPORT> tblSCHEDULED_REPORT { get; set; }
        public virtual ICollection<tblSCHEDULED_SYS_TASK> tblSCHEDULED_SYS_TASK { get; set; }
    }
}

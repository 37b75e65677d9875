/*
 * Holds one person's computed result for one date under a working profile: the calculation time, a
 * changed flag, optional begin, end, first and last booking times, and an optional target time.
 * Seven child collections start empty in the constructor so results can be attached right after
 * creation. They cover absences, violations, inconsistencies, projects, surcharges and system
 * bookings.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
    public partial class tblDAILY_BALANCE
    {
        public tblDAILY_BALANCE()
        {
            this.ltblDAILY_ABSENCES = new HashSet<ltblDAILY_ABSENCES>();
            this.ltblDAILY_COREVIOLATION = new HashSet<ltblDAILY_COREVIOLATION>();
            this.ltblDAILY_INCONSISTENT = new HashSet<ltblDAILY_INCONSISTENT>();
            this.ltblDAILY_PROJECTS = new HashSet<ltblDAILY_PROJECTS>();
            this.ltblDAILY_SURCHARGES = new HashSet<ltblDAILY_SURCHARGES>();
            this.ltblDAILY_TIMEVIOLATION = new HashSet<ltblDAILY_TIMEVIOLATION>();
            this.tblSYSTEM_BOOKING = new HashSet<tblSYSTEM_BOOKING>();
        }
    
        public int Id { get; set; }
        public int refPerson { get; set; }
        public int refWorkingProfile { get; set; }
        public System.DateTime BalanceDate { get; set; }
        public System.DateTime Calculated { get; set; }
        public bool Changed { get; set; }
        /// <summary>
        /// Begin, End, FirstCO and LastGO are nullable, and null means no time is set. Readers must
        /// check HasValue before using Value.
        /// </summary>
        public Nullable<System.DateTime> Begin { get; set; }
        public Nullable<System.DateTime> End { get; set; }
        public Nullable<System.DateTime> FirstCO { get; set; }
        public Nullable<System.DateTime> LastGO { get; set; }
        /// <summary>
        /// The target is stored in seconds as an int, so an eight-hour target is 8 * 3600 = 28800.
        /// Null stands for no target, which is different from a target of 0.
        /// </summary>
        public Nullable<int> TargetTimeInSec { get; set; }
        /// <summary>
        /// refScheduleCalc has no navigation property in this class, unlike refPerson and
        /// refWorkingProfile.
        /// </summary>
        public int refScheduleCalc { get; set; }
    
        public virtual ICollection<ltblDAILY_ABSENCES> ltblDAILY_ABSENCES { get; set; }
        public virtual ICollection<ltblDAILY_COREVIOLATION> ltblDAILY_COREVIOLATION { get; set; }
        public virtual ICollection<ltblDAILY_INCONSISTENT> ltblDAILY_INCONSISTENT { get; set; }
        public virtual ICollection<ltblDAILY_PROJECTS> ltblDAILY_PROJECTS { get; set; }
        public virtual ICollection<ltblDAILY_SURCHARGES> ltblDAILY_SURCHARGES { get; set; }
        public virtual ICollection<ltblDAILY_TIMEVIOLATION> ltblDAILY_TIMEVIOLATION { get; set; }
        public virtual ICollection<tblSYSTEM_BOOKING> tblSYSTEM_BOOKING { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
        public virtual tblWORKING_PROFILE tblWORKING_PROFILE { get; set; }
    }
}

/*
 * Maps a surcharge rule: a Percent and a Fixtime, a type and a calculation type, and optional
 * conditions by day, weekday mask, time window and thresholds. It also holds a priority, a Deleted
 * flag, and collections of daily-surcharge, free-field and calculation rows.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblSURCHARGE
    {
        /// <summary>
        /// All three collections start empty, so rows can be attached to a new surcharge before it
        /// is saved.
        /// </summary>
        public tblSURCHARGE()
        {
            this.ltblDAILY_SURCHARGES = new HashSet<ltblDAILY_SURCHARGES>();
            this.tblFREEFIELD_SURCHARGE = new HashSet<tblFREEFIELD_SURCHARGE>();
            this.tblCALCULATION = new HashSet<tblCALCULATION>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public int Percent { get; set; }
        public System.TimeSpan Fixtime { get; set; }
        public int eType { get; set; }
        /// <summary>
        /// These condition fields are nullable, so a rule can leave any of them unset, and readers
        /// must check HasValue before use.
        /// </summary>
        public Nullable<System.TimeSpan> Threshold { get; set; }
        public Nullable<System.DateTime> Day { get; set; }
        public Nullable<int> WeekDayMask { get; set; }
        public Nullable<System.TimeSpan> From { get; set; }
        public Nullable<System.TimeSpan> To { get; set; }
        public Nullable<System.TimeSpan> InOutThreshold { get; set; }
        public Nullable<bool> InTo { get; set; }
        public Nullable<bool> OutFrom { get; set; }
        public Nullable<System.TimeSpan> PrefixSuffixTime { get; set; }
        public int eCalculationType { get; set; }
        /// <summary>
        /// Deleted is only a flag on the row, so queries that should hide deleted surcharges must
        /// filter on it themselves.
        /// </summary>
        public bool Deleted { get; set; }
        public bool UsePresenceTime { get; set; }
        public int Prio { get; set; }
    
        public virtual ICollection<ltblDAILY_SURCHARGES> ltblDAILY_SURCHARGES { get; set; }
        public virtual ICollection<tblFREEFIELD_SURCHARGE> tblFREEFIELD_SURCHARGE { get; set; }
        public virtual ICollection<tblCALCULATION> tblCALCULATION { get; set; }
    }
}

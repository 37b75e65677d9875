/*
 * Holds one correction entry for a person on a given balance date, with its type, a queue value
 * and a finished flag. Its four link collections and its history collection all start empty in the
 * constructor. That lets a new entry collect bookings, break rules, evaluations, working profiles
 * and history rows right after creation.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
    public partial class tblCORRAPP
    {
        public tblCORRAPP()
        {
            this.ltblCORRAPP_BOOKING = new HashSet<ltblCORRAPP_BOOKING>();
            this.ltblCORRAPP_BREAKRULE = new HashSet<ltblCORRAPP_BREAKRULE>();
            this.ltblCORRAPP_EVALUATION = new HashSet<ltblCORRAPP_EVALUATION>();
            this.ltblCORRAPP_WORKING_PROFILE = new HashSet<ltblCORRAPP_WORKING_PROFILE>();
            this.tblCORRAPP_HISTORY = new HashSet<tblCORRAPP_HISTORY>();
        }
    
        public int Id { get; set; }
        public int refPerson { get; set; }
        public System.DateTime BalanceDate { get; set; }
        public int eCorrType { get; set; }
        /// <summary>
        /// Queue is a bare int, and this class enforces no ordering or range on it.
        /// </summary>
        public int Queue { get; set; }
        public bool Finished { get; set; }
    
        public virtual ICollection<ltblCORRAPP_BOOKING> ltblCORRAPP_BOOKING { get; set; }
        public virtual ICollection<ltblCORRAPP_BREAKRULE> ltblCORRAPP_BREAKRULE { get; set; }
        public virtual ICollection<ltblCORRAPP_EVALUATION> ltblCORRAPP_EVALUATION { get; set; }
        public virtual ICollection<ltblCORRAPP_WORKING_PROFILE> ltblCORRAPP_WORKING_PROFILE { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
        public virtual ICollection<tblCORRAPP_HISTORY> tblCORRAPP_HISTORY { get; set; }
    }
}

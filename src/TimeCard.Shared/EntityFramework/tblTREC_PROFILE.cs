/*
 * Maps a profile that is valid from ValidFrom, optionally tied to a group or a person. It holds
 * collections of ltblTREC_PROFILE_WP_RECOGNITION, tblINC_MSG_PROFILE, tblSCHEDULE and
 * tblSUPERVISOR rows.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblTREC_PROFILE
    {
        /// <summary>
        /// The four collections start as empty HashSets, so a new profile can take related rows
        /// without null checks.
        /// </summary>
        public tblTREC_PROFILE()
        {
            this.ltblTREC_PROFILE_WP_RECOGNITION = new HashSet<ltblTREC_PROFILE_WP_RECOGNITION>();
            this.tblINC_MSG_PROFILE = new HashSet<tblINC_MSG_PROFILE>();
            this.tblSCHEDULE = new HashSet<tblSCHEDULE>();
            this.tblSUPERVISOR = new HashSet<tblSUPERVISOR>();
        }
    
        public int Id { get; set; }
        public Nullable<int> refGroup { get; set; }
        public Nullable<int> refPerson { get; set; }
        public System.DateTime ValidFrom { get; set; }
        /// <summary>
        /// ValidTo is nullable while ValidFrom is not, so every profile has a start but may have no
        /// end; range checks must handle null.
        /// </summary>
        public Nullable<System.DateTime> ValidTo { get; set; }
    
        public virtual ICollection<ltblTREC_PROFILE_WP_RECOGNITION> ltblTREC_PROFILE_WP_RECOGNITION { get; set; }
        public virtual tblGROUP tblGROUP { get; set; }
        public virtual ICollection<tblINC_MSG_PROFILE> tblINC_MSG_PROFILE { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
        public virtual ICollection<tblSCHEDULE> tblSCHEDULE { get; set; }
        public virtual ICollection<tblSUPERVISOR> tblSUPERVISOR { get; set; }
    }
}

/*
 * Sick-leave record tied to a person by PersonalNo, with an alpha form, plus an IdOriginal link, a
 * required period value and three independent flags: Storno, Cancellation and SendAgain.
 */
using System.Collections.Generic;

namespace eAU_Entity.EntityFramework
{
    public class tblSICKLEAVE
    {
        /// <summary>
        /// Each child collection of ranges, requests and responses starts as an empty HashSet, so
        /// new records can add children without a null check.
        /// </summary>
        public tblSICKLEAVE()
        {
            this.ltblSICKLEAVE_RANGE = new HashSet<ltblSICKLEAVE_RANGE>();
            this.ltblSICKLEAVE_REQUEST = new HashSet<ltblSICKLEAVE_REQUEST>();
            this.ltblSICKLEAVE_RESPONSE = new HashSet<ltblSICKLEAVE_RESPONSE>();
        }
    
        public int Id { get; set; }
        public int IdOriginal { get; set; }
        public long PersonalNo { get; set; }
        public int AURequiredPeriod { get; set; }
        public bool Storno { get; set; }
        public bool Cancellation { get; set; }
        public bool SendAgain { get; set; }
        public string PersonalNoAlpha { get; set; }
    
        public virtual ICollection<ltblSICKLEAVE_RANGE> ltblSICKLEAVE_RANGE { get; set; }
        public virtual ICollection<ltblSICKLEAVE_REQUEST> ltblSICKLEAVE_REQUEST { get; set; }
        public virtual ICollection<ltblSICKLEAVE_RESPONSE> ltblSICKLEAVE_RESPONSE { get; set; }
    }
}

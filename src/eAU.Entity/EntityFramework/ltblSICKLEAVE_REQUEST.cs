/*
 * Records one sick-leave request for a person, identified both by the numeric PersonalNo and the
 * text PersonalNoAlpha, and ties it to its sick leave, a request body, responses and error-log
 * entries.
 */
namespace eAU_Entity.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
    public class ltblSICKLEAVE_REQUEST
    {
        /// <summary>
        /// Starting every collection as an empty HashSet lets new instances take Add calls without
        /// null checks.
        /// </summary>
        public ltblSICKLEAVE_REQUEST()
        {
            this.ltblSICKLEAVE_REQUEST1 = new HashSet<ltblSICKLEAVE_REQUEST>();
            this.tblEAU_RESPONSE = new HashSet<tblEAU_RESPONSE>();
            this.tblERRORLOGs = new HashSet<tblERRORLOG>();
        }
    
        public int Id { get; set; }
        public long PersonalNo { get; set; }
        public System.DateTime Begin { get; set; }
        public System.DateTime Created { get; set; }
        public int refSickleave { get; set; }
        public Nullable<int> refEAURequest { get; set; }
        public Nullable<int> refStorno { get; set; }
        public string PersonalNoAlpha { get; set; }
    
        /// <summary>
        /// This collection and ltblSICKLEAVE_REQUEST2 are the two ends of one link of this table to
        /// itself: the single reference is the request this one points at, the collection those
        /// pointing at it.
        /// </summary>
        public virtual ICollection<ltblSICKLEAVE_REQUEST> ltblSICKLEAVE_REQUEST1 { get; set; }
        public virtual ltblSICKLEAVE_REQUEST ltblSICKLEAVE_REQUEST2 { get; set; }
        public virtual ICollection<tblEAU_RESPONSE> tblEAU_RESPONSE { get; set; }
        public virtual tblEAU_REQUEST_BODY tblEAU_REQUEST_BODY { get; set; }
        public virtual tblSICKLEAVE tblSICKLEAVE { get; set; }
        public virtual ICollection<tblERRORLOG> tblERRORLOGs { get; set; }
    }
}

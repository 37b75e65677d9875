/*
 * Records one response to a sick leave, with an integer state in eState, optional incapacity and
 * hospital date ranges and optional yes/no flags. Like the request table it has a self-link pair
 * and a collection of the tblEAU_RESPONSE rows that refer to it.
 */
namespace eAU_Entity.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
    public class ltblSICKLEAVE_RESPONSE
    {
        /// <summary>
        /// Collections start empty so a new response can take Add calls without null checks.
        /// </summary>
        public ltblSICKLEAVE_RESPONSE()
        {
            this.ltblSICKLEAVE_RESPONSE1 = new HashSet<ltblSICKLEAVE_RESPONSE>();
            this.tblEAU_RESPONSE = new HashSet<tblEAU_RESPONSE>();
        }
    
        public int Id { get; set; }
        public int refSickLeave { get; set; }
        public Nullable<int> refStorno { get; set; }
        public System.DateTime Created { get; set; }
        public int eState { get; set; }
        public Nullable<System.DateTime> From { get; set; }
        public Nullable<System.DateTime> To { get; set; }
        /// <summary>
        /// Nullable bools carry three values, so null here is distinct from false and must be
        /// checked before use.
        /// </summary>
        public Nullable<bool> FollowUp { get; set; }
        public string Description { get; set; }
        public Nullable<System.DateTime> DiagnoseDate { get; set; }
        public Nullable<bool> ArbeitsUnfall { get; set; }
        public Nullable<bool> DArzt { get; set; }
        public Nullable<bool> Unfall { get; set; }
        public Nullable<System.DateTime> KHFrom { get; set; }
        public Nullable<System.DateTime> KHTo { get; set; }
    
        public virtual ICollection<ltblSICKLEAVE_RESPONSE> ltblSICKLEAVE_RESPONSE1 { get; set; }
        public virtual ltblSICKLEAVE_RESPONSE ltblSICKLEAVE_RESPONSE2 { get; set; }
        public virtual ICollection<tblEAU_RESPONSE> tblEAU_RESPONSE { get; set; }
        public virtual tblSICKLEAVE tblSICKLEAVE { get; set; }
    }
}

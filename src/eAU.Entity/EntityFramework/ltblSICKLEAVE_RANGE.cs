/*
 * Holds one From–To date range linked to a tblSICKLEAVE; both dates are required, since neither is
 * nullable.
 */
namespace eAU_Entity.EntityFramework
{
    using System;
    
    public class ltblSICKLEAVE_RANGE
    {
        public int Id { get; set; }
        public int refSickLeave { get; set; }
        public System.DateTime From { get; set; }
        public System.DateTime To { get; set; }
    
        public virtual tblSICKLEAVE tblSICKLEAVE { get; set; }
    }
}

/*
 * Records one error with a type code and a processed flag. Its ltblSICKLEAVE_REQUEST collection
 * and the tblERRORLOGs collection on that class form a many-to-many link, since neither side holds
 * a key to the other.
 */
namespace eAU_Entity.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
    public class tblERRORLOG
    {
        public tblERRORLOG()
        {
            this.ltblSICKLEAVE_REQUEST = new HashSet<ltblSICKLEAVE_REQUEST>();
        }
    
        public int Id { get; set; }
        public string Description { get; set; }
        public System.DateTime ErrorDate { get; set; }
        public bool ErrorProcessed { get; set; }
        public int ErrorType { get; set; }

        public virtual ICollection<ltblSICKLEAVE_REQUEST> ltblSICKLEAVE_REQUEST { get; set; }
    }
}

/*
 * Maps a named user profile with its function links and two tblUSER collections, the inverse sides
 * of the two profile references on tblUSER. The constructor starts all three collections empty, so
 * rows can be attached before saving.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblUSERPROFILE
    {
        public tblUSERPROFILE()
        {
            this.ltblUSERPROFILE_FUNCTION = new HashSet<ltblUSERPROFILE_FUNCTION>();
            this.tblUSER = new HashSet<tblUSER>();
            this.tblUSER1 = new HashSet<tblUSER>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    
        public virtual ICollection<ltblUSERPROFILE_FUNCTION> ltblUSERPROFILE_FUNCTION { get; set; }
        public virtual ICollection<tblUSER> tblUSER { get; set; }
        public virtual ICollection<tblUSER> tblUSER1 { get; set; }
    }
}

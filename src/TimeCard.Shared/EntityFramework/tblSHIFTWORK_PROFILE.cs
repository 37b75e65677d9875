/*
 * Maps a named shift-work profile with a token, a target type code and its collection of
 * tblSHIFTWORK_WEEK rows, which the constructor starts empty.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblSHIFTWORK_PROFILE
    {
        public tblSHIFTWORK_PROFILE()
        {
            this.tblSHIFTWORK_WEEK = new HashSet<tblSHIFTWORK_WEEK>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public string Token { get; set; }
        public int eTargetType { get; set; }
    
        public virtual ICollection<tblSHIFTWORK_WEEK> tblSHIFTWORK_WEEK { get; set; }
    }
}

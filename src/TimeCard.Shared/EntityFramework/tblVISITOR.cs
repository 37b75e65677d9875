/*
 * Maps a visitor entry that links a tblAC_PERSON and a responsible tblPERSON, with a byte reason
 * code, a description and a nullable designated flag.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblVISITOR
    {
        public int Id { get; set; }
        public int refAcPerson { get; set; }
        public int refResponsiblePerson { get; set; }
        public byte Reason { get; set; }
        public string Description { get; set; }
        public Nullable<bool> Designated { get; set; }
    
        public virtual tblAC_PERSON tblAC_PERSON { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
    }
}

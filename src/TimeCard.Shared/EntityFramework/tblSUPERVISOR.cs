/*
 * Maps a supervisor entry with optional references to a tblTREC_PROFILE, a person and groups, a
 * type code, a global-validation flag and a short queue number.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblSUPERVISOR
    {
        public int Id { get; set; }
        public Nullable<int> refTrecProfile { get; set; }
        public int eType { get; set; }
        public Nullable<int> refGroup { get; set; }
        public Nullable<int> refPerson { get; set; }
        public bool GlobalValidation { get; set; }
        public short ValidationQueueNo { get; set; }
        public Nullable<int> refApplGroup { get; set; }
    
        /// <summary>
        /// Two tblGROUP navigations match the two nullable keys refGroup and refApplGroup; the
        /// suffix alone does not show which key each one follows.
        /// </summary>
        public virtual tblGROUP tblGROUP { get; set; }
        public virtual tblGROUP tblGROUP1 { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
        public virtual tblTREC_PROFILE tblTREC_PROFILE { get; set; }
    }
}

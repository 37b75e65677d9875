/*
 * Maps a login account tied to a person. It holds a user name, password bytes, a validity range, a
 * failed-login count, a reset flag, optional external user names and two optional user-profile
 * references. It also carries collections of subsystems, direct devices, history, TOTP rows,
 * devices and groups.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblUSER
    {
        /// <summary>
        /// All six collections start empty, so a new user can get related rows before its first
        /// save.
        /// </summary>
        public tblUSER()
        {
            this.lltblUSER_SUBSYSTEMS = new HashSet<lltblUSER_SUBSYSTEMS>();
            this.tblDEVICE_DIRECT = new HashSet<tblDEVICE_DIRECT>();
            this.tblUSER_HISTORY = new HashSet<tblUSER_HISTORY>();
            this.tblUSER_TOTP = new HashSet<tblUSER_TOTP>();
            this.tblDEVICE = new HashSet<tblDEVICE>();
            this.tblGROUP = new HashSet<tblGROUP>();
        }
    
        public int Id { get; set; }
        public int refPerson { get; set; }
        public Nullable<int> refUserProfile { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Password is held as a byte array, so any comparison must work on bytes, not on text.
        /// </summary>
        public byte[] Password { get; set; }
        public System.DateTime ValidFrom { get; set; }
        public Nullable<System.DateTime> ValidTo { get; set; }
        /// <summary>
        /// FailedLogins is a byte and holds 0 to 255; incrementing past 255 wraps to 0, or throws
        /// in a checked context.
        /// </summary>
        public byte FailedLogins { get; set; }
        public bool PasswordReseted { get; set; }
        public string DomainUserName { get; set; }
        public Nullable<int> refUserProfileElevated { get; set; }
        public string EntraUserName { get; set; }

        public virtual ICollection<lltblUSER_SUBSYSTEMS> lltblUSER_SUBSYSTEMS { get; set; }
        public virtual ICollection<tblDEVICE_DIRECT> tblDEVICE_DIRECT { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
        public virtual ICollection<tblUSER_HISTORY> tblUSER_HISTORY { get; set; }
        public virtual ICollection<tblUSER_TOTP> tblUSER_TOTP { get; set; }
        /// <summary>
        /// Two tblUSERPROFILE navigations match the keys refUserProfile and refUserProfileElevated;
        /// the suffix alone does not show which key each one follows.
        /// </summary>
        public virtual tblUSERPROFILE tblUSERPROFILE { get; set; }
        public virtual tblUSERPROFILE tblUSERPROFILE1 { get; set; }
        public virtual ICollection<tblDEVICE> tblDEVICE { get; set; }
        public virtual ICollection<tblGROUP> tblGROUP { get; set; }
    }
}

/*
 * Holds TOTP data for one tblUSER: a secret and a temporary secret, each with a nullable creation
 * time, plus a required flag, the last token, the last login and an int failure counter.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblUSER_TOTP
    {
        public int Id { get; set; }
        public int refUser { get; set; }
        public string Secret { get; set; }
        public Nullable<System.DateTime> Created { get; set; }
        public string SecretTemp { get; set; }
        public Nullable<System.DateTime> CreatedTemp { get; set; }
        public bool Required { get; set; }
        public string LastToken { get; set; }
        public Nullable<System.DateTime> LastLogin { get; set; }
        public int FailCounter { get; set; }
    
        public virtual tblUSER tblUSER { get; set; }
    }
}

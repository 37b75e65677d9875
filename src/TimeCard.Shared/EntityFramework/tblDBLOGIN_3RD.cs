/*
 * Holds one named database login record with its creation time, a write flag and an optional
 * warning confirmation time.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public partial class tblDBLOGIN_3RD
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public System.DateTime Created { get; set; }
        public string Login { get; set; }
        public bool WritePermission { get; set; }
        public Nullable<System.DateTime> WarningConfirmed { get; set; }
        public string NewLoginPwd { get; set; }
        /// <summary>
        /// The three role flags are nullable bools, so null is a third state apart from true and
        /// false.
        /// </summary>
        public Nullable<bool> IsDbTcDA { get; set; }
        public Nullable<bool> IsDbTcEmployee { get; set; }
        public Nullable<bool> IsDbTcAdmin { get; set; }
    }
}

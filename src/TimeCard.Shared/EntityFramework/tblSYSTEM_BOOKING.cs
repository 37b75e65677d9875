/*
 * Ties a tblBOOKING to a tblDAILY_BALANCE, with a duration and an auto-break stored as int values
 * named in seconds, a user-change flag and an optional object reference.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblSYSTEM_BOOKING
    {
        public int Id { get; set; }
        public int refBooking { get; set; }
        public int refDailyBalance { get; set; }
        public int DurationInSec { get; set; }
        public int AutoBreakInSec { get; set; }
        public bool IsUserChange { get; set; }
        public Nullable<int> refObject { get; set; }
    
        public virtual tblBOOKING tblBOOKING { get; set; }
        public virtual tblDAILY_BALANCE tblDAILY_BALANCE { get; set; }
    }
}

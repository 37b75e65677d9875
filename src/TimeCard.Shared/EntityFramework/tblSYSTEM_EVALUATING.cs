/*
 * Holds, for one tblBOOKING, an optional rounded time and an optional evaluated time; either can
 * be null, so readers must check before use.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblSYSTEM_EVALUATING
    {
        public int Id { get; set; }
        public int refBooking { get; set; }
        public Nullable<System.DateTime> RoundedTime { get; set; }
        public Nullable<System.DateTime> EvaluatedTime { get; set; }
    
        public virtual tblBOOKING tblBOOKING { get; set; }
    }
}

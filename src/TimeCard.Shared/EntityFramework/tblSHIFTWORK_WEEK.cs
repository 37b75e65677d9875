/*
 * Maps one numbered week of a shift-work profile, with an optional int for each weekday and
 * navigations to the owning profile and to tblWORKING_PROFILE.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblSHIFTWORK_WEEK
    {
        public int Id { get; set; }
        public int refShiftworkProfile { get; set; }
        public Nullable<int> Monday { get; set; }
        public Nullable<int> Tuesday { get; set; }
        public Nullable<int> Wednesday { get; set; }
        public Nullable<int> Thursday { get; set; }
        public Nullable<int> Friday { get; set; }
        public Nullable<int> Saturday { get; set; }
        public Nullable<int> Sunday { get; set; }
        public int WeekNo { get; set; }
    
        public virtual tblSHIFTWORK_PROFILE tblSHIFTWORK_PROFILE { get; set; }
        /// <summary>
        /// There are seven tblWORKING_PROFILE navigations, one per weekday column in count. The
        /// numeric suffixes alone do not show which weekday column each one follows, so check the
        /// model mapping before relying on any of them.
        /// </summary>
        public virtual tblWORKING_PROFILE tblWORKING_PROFILE { get; set; }
        public virtual tblWORKING_PROFILE tblWORKING_PROFILE1 { get; set; }
        public virtual tblWORKING_PROFILE tblWORKING_PROFILE2 { get; set; }
        public virtual tblWORKING_PROFILE tblWORKING_PROFILE3 { get; set; }
        public virtual tblWORKING_PROFILE tblWORKING_PROFILE4 { get; set; }
        public virtual tblWORKING_PROFILE tblWORKING_PROFILE5 { get; set; }
        public virtual tblWORKING_PROFILE tblWORKING_PROFILE6 { get; set; }
    }
}

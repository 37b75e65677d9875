/*
 * Entity Framework entity for a working profile: a named profile with a token and its time rules
 * (target-time mode, exclusion bounds, rounding, week start and several flags) that many other
 * tables refer to. Its navigation collections reach correction-app links, daily balances, free
 * fields, schedules, recognition range times, its working days and seven shift-work-week
 * relations. All thirteen collections are created empty in the constructor, so none is null on a
 * newly constructed object.
 */
using System;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblWORKING_PROFILE
    {
        public tblWORKING_PROFILE()
        {
            this.ltblCORRAPP_WORKING_PROFILE = new HashSet<ltblCORRAPP_WORKING_PROFILE>();
            this.tblDAILY_BALANCE = new HashSet<tblDAILY_BALANCE>();
            this.tblFREEFIELD_WORKING_PROFILE = new HashSet<tblFREEFIELD_WORKING_PROFILE>();
            this.tblSHIFTWORK_WEEK = new HashSet<tblSHIFTWORK_WEEK>();
            this.tblSHIFTWORK_WEEK1 = new HashSet<tblSHIFTWORK_WEEK>();
            this.tblSHIFTWORK_WEEK2 = new HashSet<tblSHIFTWORK_WEEK>();
            this.tblSHIFTWORK_WEEK3 = new HashSet<tblSHIFTWORK_WEEK>();
            this.tblSHIFTWORK_WEEK4 = new HashSet<tblSHIFTWORK_WEEK>();
            this.tblSHIFTWORK_WEEK5 = new HashSet<tblSHIFTWORK_WEEK>();
            this.tblSHIFTWORK_WEEK6 = new HashSet<tblSHIFTWORK_WEEK>();
            this.tblWORKING_DAY = new HashSet<tblWORKING_DAY>();
            this.tblWP_RECOGNITION_RANGETIME = new HashSet<tblWP_RECOGNITION_RANGETIME>();
            this.tblSCHEDULE = new HashSet<tblSCHEDULE>();
        }
    
        public int Id { get; set; }
        public string Token { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// ProfileType0 = No target time = 0,
        /// ProfileType1 = Week target time = 1,
        /// ProfileType2 = Day target time = 2,
        /// ProfileType3 = Working day profile = 3
        /// </summary>
        public int eTargetType { get; set; }
        /// <summary>
        /// minimum time to reduce maximum allowed attendance time.
        /// </summary>
        public TimeSpan ExcludeMin { get; set; }
        /// <summary>
        /// Nullable, unlike ExcludeMin, so a profile may leave this upper bound unset, and any
        /// reader has to cope with null.
        /// </summary>
        public Nullable<TimeSpan> ExcludeMax { get; set; }
        /// <summary>
        /// no rounding = 0, 1 = to 1 minute, 5 = to 5 minutes, 10 = to 10 minutes, 15 = to 15 minutes
        /// </summary>
        public Nullable<short> Rounding { get; set; }
        public Nullable<int> SortNumber { get; set; }
        public Nullable<int> RGB { get; set; }
        /// <summary>
        /// Held as a short rather than DayOfWeek, so the day numbering in use is set by the code
        /// that reads it.
        /// </summary>
        public short FirstDayOfWeek { get; set; }
        public int BeginAddHours { get; set; }
        public bool CrossOver { get; set; }
        /// <summary>
        /// Active and Deleted are independent flags, so a row can carry any combination of the two.
        /// </summary>
        public bool Active { get; set; }
        public bool Deleted { get; set; }
        /// <summary>
        /// for correction application usage
        /// </summary>
        public bool AllowedCorrApp { get; set; }
        /// <summary>
        /// disables checks for missing end recordings
        /// </summary>
        public bool DisableStopTime { get; set; }
    
        public virtual ICollection<ltblCORRAPP_WORKING_PROFILE> ltblCORRAPP_WORKING_PROFILE { get; set; }
        public virtual ICollection<tblDAILY_BALANCE> tblDAILY_BALANCE { get; set; }
        public virtual ICollection<tblFREEFIELD_WORKING_PROFILE> tblFREEFIELD_WORKING_PROFILE { get; set; }
        /// <summary>
        /// The seven tblSHIFTWORK_WEEK collections share one element type but are separate
        /// navigation properties, so each stands for its own relationship from the shift-work week
        /// table to this profile; a week appears in whichever collection matches the reference that
        /// points here.
        /// </summary>
        public virtual ICollection<tblSHIFTWORK_WEEK> tblSHIFTWORK_WEEK { get; set; }
        public virtual ICollection<tblSHIFTWORK_WEEK> tblSHIFTWORK_WEEK1 { get; set; }
        public virtual ICollection<tblSHIFTWORK_WEEK> tblSHIFTWORK_WEEK2 { get; set; }
        public virtual ICollection<tblSHIFTWORK_WEEK> tblSHIFTWORK_WEEK3 { get; set; }
        public virtual ICollection<tblSHIFTWORK_WEEK> tblSHIFTWORK_WEEK4 { get; set; }
        public virtual ICollection<tblSHIFTWORK_WEEK> tblSHIFTWORK_WEEK5 { get; set; }
        public virtual ICollection<tblSHIFTWORK_WEEK> tblSHIFTWORK_WEEK6 { get; set; }
        /// <summary>
        /// Working-day rows, linked back through tblWORKING_DAY.refWorkingProfile.
        /// </summary>
        public virtual ICollection<tblWORKING_DAY> tblWORKING_DAY { get; set; }
        /// <summary>
        /// Recognition range times that name this profile through their nullable refWorkingProfile.
        /// </summary>
        public virtual ICollection<tblWP_RECOGNITION_RANGETIME> tblWP_RECOGNITION_RANGETIME { get; set; }
        public virtual ICollection<tblSCHEDULE> tblSCHEDULE { get; set; }
    }
}

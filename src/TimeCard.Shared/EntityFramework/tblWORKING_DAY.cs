/*
 * Entity Framework entity for one day definition inside a working profile, holding its target time
 * and flags plus range-time and break-time child rows; refWorkingProfile is non-nullable, so every
 * row refers to a profile.
 */
using System;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblWORKING_DAY
    {
        /// <summary>
        /// Children start as empty sets, so code can add range and break times to a new day
        /// straight away.
        /// </summary>
        public tblWORKING_DAY()
        {
            this.tblRANGETIME = new HashSet<tblRANGETIME>();
            this.tblBREAKTIME = new HashSet<tblBREAKTIME>();
        }
    
        public int Id { get; set; }
        public int refWorkingProfile { get; set; }
        public TimeSpan TargetTime { get; set; }
        public bool Sequently { get; set; }
        public int WeekDayMask { get; set; }
        public bool IsDayOff { get; set; }
    
        public virtual ICollection<tblRANGETIME> tblRANGETIME { get; set; }
        public virtual tblWORKING_PROFILE tblWORKING_PROFILE { get; set; }
        public virtual ICollection<tblBREAKTIME> tblBREAKTIME { get; set; }
    }
}

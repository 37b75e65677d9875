/*
 * Entity row holding refDailyBalance, refProject, an optional refWorkOperation, two DateTime
 * values, BreakInSec and DurationInSec, and a tblBOOKING collection.
 */
using System.Collections.Generic;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblDAILY_PROJECTS
    {
        /// <summary>
        /// Starts the booking set empty, so Add works on a new row.
        /// </summary>
        public ltblDAILY_PROJECTS()
        {
            tblBOOKING = new HashSet<tblBOOKING>();
        }

        public int Id { get; set; }
        public int refDailyBalance { get; set; }
        public int refProject { get; set; }
        public int? refWorkOperation { get; set; }
        public System.DateTime BookingTime { get; set; }
        public System.DateTime BookingEndTime { get; set; }
        /// <summary>
        /// Both counts are whole seconds in an int; 8 hours is 28800.
        /// </summary>
        public int BreakInSec { get; set; }
        public int DurationInSec { get; set; }
        public virtual tblDAILY_BALANCE tblDAILY_BALANCE { get; set; }
        public virtual tblPROJECT tblPROJECT { get; set; }
        public virtual tblWORK_OPERATIONS tblWORK_OPERATIONS { get; set; }
        public virtual ICollection<tblBOOKING> tblBOOKING { get; set; }
    }
}

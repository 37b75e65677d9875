/*
 * Entity row for one receiver of a tblMAIL: an Address string, an optional person, and a set of
 * ltblMAIL_HISTORY rows.
 */
using System;
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblMAIL_RECEIVER
    {
        /// <summary>
        /// Starts the history set empty, so Add works on a new receiver.
        /// </summary>
        public ltblMAIL_RECEIVER()
        {
            ltblMAIL_HISTORY = new HashSet<ltblMAIL_HISTORY>();
        }

        public int Id { get; set; }

        public int refMail { get; set; }

        public string Address { get; set; }

        public Nullable<int> refPerson { get; set; }

        public virtual ICollection<ltblMAIL_HISTORY> ltblMAIL_HISTORY { get; set; }

        public virtual tblMAIL tblMAIL { get; set; }
    }
}

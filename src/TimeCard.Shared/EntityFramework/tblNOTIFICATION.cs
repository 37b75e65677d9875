/*
 * Entity for one notification raised for a person by a notification event. It holds a balance
 * date, an event time, two text parameters, notified and confirmed flags, and history rows in a
 * collection the constructor starts empty.
 */
using System;
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblNOTIFICATION
    {
        public tblNOTIFICATION()
        {
            this.ltblNOTIFICATION_HISTORY = new HashSet<ltblNOTIFICATION_HISTORY>();
        }

        public int Id { get; set; }

        public int refPerson { get; set; }

        public int refEvent { get; set; }

        public DateTime BalanceDate { get; set; }

        public DateTime EventTime { get; set; }

        /// <summary>
        /// Notified and Confirmed are separate flags, and both are false on a new instance.
        /// </summary>
        public bool Notified { get; set; }

        public string Param1 { get; set; }

        public string Param2 { get; set; }

        public bool Confirmed { get; set; }

        public virtual ICollection<ltblNOTIFICATION_HISTORY> ltblNOTIFICATION_HISTORY { get; set; }

        public virtual tblNOTIFICATION_EVENT tblNOTIFICATION_EVENT { get; set; }

        public virtual tblPERSON tblPERSON { get; set; }
    }
}

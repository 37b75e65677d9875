/*
 * Entity for a scheduled notification of one person: an eType code, the time to notify, a balance
 * date and a Notified flag that starts false.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblNOTIFICATION_SCHEDULE
    {
        public int Id { get; set; }

        public int refPerson { get; set; }

        public int eType { get; set; }

        public DateTime NotifyTime { get; set; }

        public bool Notified { get; set; }

        public DateTime BalanceDate { get; set; }

        public virtual tblPERSON tblPERSON { get; set; }
    }
}

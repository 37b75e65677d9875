/*
 * Entity row tying a notification event to an EMail string and an optional person, each with a
 * navigation.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblNOTIFICATION_EMAIL
    {
        public int Id { get; set; }
        public int refEvent { get; set; }
        public Nullable<int> refPerson { get; set; }

        public string EMail { get; set; }

        public virtual tblNOTIFICATION_EVENT tblNOTIFICATION_EVENT { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
    }
}

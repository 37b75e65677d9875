/*
 * Entity for a configurable notification event: an eType code, an enabled flag, one nullable slot
 * per value type, and collections of email links, raised notifications, texts and groups. The
 * constructor starts all four collections empty.
 */
using System;
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblNOTIFICATION_EVENT
    {
        /// <summary>The values of eType that the nightly check raises.</summary>
        public enum eTypes { MissingCorrectionAlert = 1, WorkingTimeAlert = 2 }

        public tblNOTIFICATION_EVENT()
        {
            this.ltblNOTIFICATION_EMAIL = new HashSet<ltblNOTIFICATION_EMAIL>();
            this.tblNOTIFICATION = new HashSet<tblNOTIFICATION>();
            this.tblNOTIFICATION_TEXT = new HashSet<tblNOTIFICATION_TEXT>();
            this.tblGROUP = new HashSet<tblGROUP>();
        }

        public int Id { get; set; }

        /// <summary>
        /// eType is stored as an int, so comparing it with the enum needs a cast; for example,
        /// (int)eTypes.WorkingTimeAlert is 2. Values other than 1 and 2 have no name in eTypes.
        /// </summary>
        public int eType { get; set; }

        public bool Enabled { get; set; }

        public string StringValue { get; set; }

        public int? IntValue { get; set; }

        public float? FloatValue { get; set; }

        public DateTime? DateValue { get; set; }

        public DateTime? TimestampValue { get; set; }

        public bool? BooleanValue { get; set; }

        public virtual ICollection<ltblNOTIFICATION_EMAIL> ltblNOTIFICATION_EMAIL { get; set; }

        public virtual ICollection<tblNOTIFICATION> tblNOTIFICATION { get; set; }

        public virtual ICollection<tblNOTIFICATION_TEXT> tblNOTIFICATION_TEXT { get; set; }

        public virtual ICollection<tblGROUP> tblGROUP { get; set; }
    }
}

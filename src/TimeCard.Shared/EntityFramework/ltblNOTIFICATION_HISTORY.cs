/*
 * Entity row with an ActionTime and a Comment for one tblNOTIFICATION, plus an optional person
 * reference and its navigation.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblNOTIFICATION_HISTORY
    {
        public int Id { get; set; }
        public int refNotification { get; set; }
        public Nullable<int> refPerson { get; set; }
        public System.DateTime ActionTime { get; set; }
        public string Comment { get; set; }

        public virtual tblNOTIFICATION tblNOTIFICATION { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
    }
}

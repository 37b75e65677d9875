/*
 * Entity row for a message under a tblILLNESS: a Created time, an optional person, an optional
 * From and To range and a Description.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblILLNESS_MESSAGE
    {
        public int Id { get; set; }
        public int refIllness { get; set; }
        public Nullable<int> refPerson { get; set; }
        public System.DateTime Created { get; set; }
        public Nullable<System.DateTime> From { get; set; }
        public Nullable<System.DateTime> To { get; set; }
        public string Description { get; set; }

        public virtual tblILLNESS tblILLNESS { get; set; }
    }
}

/*
 * Entity row recording a state of a tblILLNESS: an eState code, an optional person, optional dates
 * and flags, a Storno flag with its optional date, and a set of file attachments.
 */
using System;
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblILLNESS_STATE
    {
        /// <summary>
        /// Starts the attachment set empty, so Add works on a new instance.
        /// </summary>
        public ltblILLNESS_STATE()
        {
            tblFILEATTACHMENT = new HashSet<tblFILEATTACHMENT>();
        }

        public int Id { get; set; }
        public int refIllness { get; set; }
        public Nullable<int> refPerson { get; set; }
        public System.DateTime Created { get; set; }
        public int eState { get; set; }
        public Nullable<System.DateTime> From { get; set; }
        public Nullable<System.DateTime> To { get; set; }
        public Nullable<bool> FollowUp { get; set; }
        public string Description { get; set; }
        public Nullable<System.DateTime> DiagnoseDate { get; set; }
        public Nullable<bool> ArbeitsUnfall { get; set; }
        public Nullable<bool> DArzt { get; set; }
        public Nullable<bool> Unfall { get; set; }
        public Nullable<System.DateTime> KHFrom { get; set; }
        public Nullable<System.DateTime> KHTo { get; set; }
        /// <summary>
        /// Non-nullable, unlike the other flags here, which are Nullable&lt;bool&gt; and so can
        /// also be null.
        /// </summary>
        public bool Storno { get; set; }
        public Nullable<System.DateTime> StornoDate { get; set; }

        public virtual tblILLNESS tblILLNESS { get; set; }
        public virtual ICollection<tblFILEATTACHMENT> tblFILEATTACHMENT { get; set; }
    }
}

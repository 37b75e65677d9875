/*
 * Entity for an illness case of one person, linked to an absence, with an optional date range, a
 * cancellation flag, eAU flags and collections of messages, states and bookings. The constructor
 * starts all three collections empty.
 */
using System;
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblILLNESS
    {
        public tblILLNESS()
        {
            this.ltblILLNESS_MESSAGE = new HashSet<ltblILLNESS_MESSAGE>();
            this.ltblILLNESS_STATE = new HashSet<ltblILLNESS_STATE>();
            this.tblILLNESS_BOOKING = new HashSet<tblILLNESS_BOOKING>();
        }

        public int Id { get; set; }

        public int refPerson { get; set; }

        public int refAbsence { get; set; }

        /// <summary>
        /// eAUAllowed has three states, null, true and false. eAUAvailable beside it is only true
        /// or false.
        /// </summary>
        public bool? eAUAllowed { get; set; }

        public DateTime? From { get; set; }

        public DateTime? To { get; set; }

        public bool Cancellation { get; set; }

        public bool eAUAvailable { get; set; }

        public virtual ICollection<ltblILLNESS_MESSAGE> ltblILLNESS_MESSAGE { get; set; }

        public virtual ICollection<ltblILLNESS_STATE> ltblILLNESS_STATE { get; set; }

        public virtual tblABSENCE tblABSENCE { get; set; }

        public virtual tblPERSON tblPERSON { get; set; }

        public virtual ICollection<tblILLNESS_BOOKING> tblILLNESS_BOOKING { get; set; }
    }
}

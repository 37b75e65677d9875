/*
 * Entity row under a tblCORRAPP describing one booking change: change type, optional refBooking,
 * time, type, and optional absence, project and work-operation references.
 */
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblCORRAPP_BOOKING
    {
        public int Id { get; set; }
        public int refCorrApp { get; set; }
        public int eChangeType { get; set; }
        public int? refBooking { get; set; }
        public System.DateTime BookingTime { get; set; }
        public int eType { get; set; }
        public int? refAbsence { get; set; }
        public int? refProject { get; set; }
        public int? refWorkoperations { get; set; }
        /// <summary>
        /// Nullable bool, so it has three states: true, false and null.
        /// </summary>
        public bool? Begin { get; set; }
        public string Description { get; set; }

        public virtual tblCORRAPP tblCORRAPP { get; set; }
    }
}

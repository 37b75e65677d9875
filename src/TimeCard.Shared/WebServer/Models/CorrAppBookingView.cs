/*
 * One booking change inside a correction request: change type, booking time and type, plus
 * optional linked ids.
 */
using Brabenia.TimeCard.EntityFramework;
using System;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class CorrAppBookingView
    {
        public int ChangeType { get; set; }
        /// <summary>
        /// The nullable fields let an entry leave out the booking, absence, project, work operation
        /// or Begin flag.
        /// </summary>
        public int? BookingId { get; set; }
        public DateTime Bookingtime { get; set; }
        public int BookingType { get; set; }
        public int? AbsenceId { get; set; }
        public string AbsenceName { get; set; }
        public int? ProjectId { get; set; }        
        public int? WorkoperationId { get; set; }
        public bool? Begin { get; set; }
        public string Description { get; set; }        
    }
}

/*
 * Data for filing a correction request for a person and date, with optional break rule,
 * evaluation, time range, working profile and booking changes.
 */
using Brabenia.TimeCard.EntityFramework;
using System;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class CorrAppRequestView
    {
        public DateTime Date { get; set; }
        public int PersonId { get; set; }
        public int Type { get; set; }
        public string Description { get; set; }

        public bool? Breakrule { get; set; }
        public int? Evaluation { get; set; }

        public string From { get; set; }
        public string To { get; set; }
        public int? WorkingProfile { get; set; }

        public CorrAppBookingView[] CorrAppBookings { get; set; }
    }
}

/*
 * Shows one correction request in full: the person, balance date, type, time range, comment,
 * working profiles, booking changes and history.
 */
using System;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class CorrAppDetailsView
    {
        public int Id { get; set; }
        public int PersonId { get; set; }
        public string Name { get; set; }
        public DateTime BalanceDate { get; set; }
        public DateTime CreateTime { get; set; }
        public int CorrType { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// CurrentWorkingProfileId is kept apart from WorkingProfileId and WorkingProfileName, so a
        /// request can carry a profile other than the current one.
        /// </summary>
        public int CurrentWorkingProfileId { get; set; }

        public int WorkingProfileId { get; set; }
        public string WorkingProfileName { get; set; }

        public CorrAppBookingView[] CorrAppBookings { get; set; }
        public CorrAppHistoryView[] CorrAppHistory { get; set; }
    }
}

/*
 * Describes one booking for display, pairing its raw Timestamp with preformatted text, a color and
 * lookup codes for type, reason and day verification.
 */
using System;
using System.Linq;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Core.UtilityClasses;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class BookingView
    {
        public int ID { get; set; }
        public DateTimeOffset Timestamp { get; set; }
        public string Info { get; set; }		     // General Information
        public string Color { get; set; }            // State-Color
        public int Type { get; set; }                // Type LookUp, Style LookUp
        public string Time { get; set; }             // HH:nn
        public string Reason { get; set; }           // Type LookUp
        public int InconsistentType { get; set; }    // DayVerification LookUp
        public string Comment { get; set; }          // Comment from FU Correction
        /// <summary>
        /// AbsenceId, ProjectId and WorkoperationId are non-nullable ints, so a booking with no
        /// absence, project or work operation carries 0 in them.
        /// </summary>
        public int AbsenceId { get; set; }           
        public bool HasReplaceTime { get; set; }
        public int ProjectId { get; set; }
        public int WorkoperationId { get; set; }
        public bool Valid { get; set; }
    }
}

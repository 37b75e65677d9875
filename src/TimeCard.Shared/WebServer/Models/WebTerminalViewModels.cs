/*
 * View models for a web booking terminal. BookingTerminalBookingsView turns a booking row into
 * display text chosen by its eType: an HTML icon, a bracketed extension text, a German type label
 * and a short time. BookingTerminalView holds one booking's person, time and type with display
 * attributes, and BookingTerminalWorkOperationsModel pairs a selected project with a list of work
 * operations.
 */
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Brabenia.TimeCard.Core.UtilityClasses;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class BookingTerminalBookingsView
    {
        /// <summary>
        /// Public fields rather than properties, filled only by the constructors.
        /// </summary>
        public int Id;
        public string TypeDescription;
        public string FontAwsomeIcon;
        public string BookingExtesnionDescription;
        public string BookingTime;

        /// <summary>
        /// Leaves Id at 0 and every string null.
        /// </summary>
        public BookingTerminalBookingsView()
        {                
        }

        /// <summary>
        /// Each eType group below has its own if block; a type that none of them matches leaves
        /// every string null and sets only Id.
        /// </summary>
        public BookingTerminalBookingsView(EntityFramework.tblBOOKING item)
        {

            Id = item.Id;

            // AbsenceEnd, Leave, OfficialBusinessEnd and Go share the red left-arrow icon and
            // differ only in their label.
            if (item.eType == (int)BookingType.AbsenceEnd || item.eType == (int)BookingType.Leave || item.eType == (int)BookingType.OfficialBusinessEnd || item.eType == (int)BookingType.Go)
            {
                FontAwsomeIcon = "<b style='color:red;font-size:40px; text-align:right;' class='fas fa-arrow-alt-circle-left'></b>";
                // Puts the enum member's name in brackets, so a Go booking gives [Go].
                BookingExtesnionDescription = "["+ ((BookingType)item.eType).ToString()+"]"; 
                switch (item.eType)
                {
                    case (int)BookingType.AbsenceEnd:
                        TypeDescription = "Abwesenheitsantrag";
                        break;
                    case (int)BookingType.Leave:
                        TypeDescription = "Abwesenheit";
                        break;
                    case (int)BookingType.OfficialBusinessEnd:
                        TypeDescription = "Abwesenheit";
                        break;
                    case (int)BookingType.Go:
                        TypeDescription = "Gehen";
                        break;
                }

                // ToShortTimeString uses the current culture's short time pattern, so the same
                // time can read 14:30 or 2:30 PM.
                BookingTime = item.BookingTime.ToShortTimeString();
            }

            // Come gets the green right-arrow icon and the bracketed name [Come].
            if (item.eType == (int)BookingType.Come)
            {
                FontAwsomeIcon = "<b style='color:green;font-size:40px; text-align:right;' class='fas fa-arrow-alt-circle-right'></b>";
                BookingExtesnionDescription = "[" + ((BookingType)item.eType).ToString() + "]"; 
                TypeDescription = "Kommen";
                BookingTime = item.BookingTime.ToShortTimeString();
            }

            // The three pause types share a yellow right-arrow icon and differ only in their
            // label.
            if (item.eType == (int)BookingType.PauseAuto || item.eType == (int)BookingType.BreakMinTime || item.eType == (int)BookingType.PauseSystem)
            {
                FontAwsomeIcon = "<b style='color:yellow;font-size:40px; text-align:right;' class='fas fa-arrow-alt-circle-right'></b>";
                BookingExtesnionDescription = "[" + ((BookingType)item.eType).ToString() + "]";
                switch (item.eType)
                {
                    case (int)BookingType.PauseAuto:
                        TypeDescription = "Automatische Pause";
                        break;
                    case (int)BookingType.BreakMinTime:
                        TypeDescription = "Minaimale Pause";
                        break;
                    case (int)BookingType.PauseSystem:
                        TypeDescription = "System Pause";
                        break;
                }

                BookingTime = item.BookingTime.ToShortTimeString();
            }

            // Project and WorkingReport bookings take their text from the linked project booking,
            // so the brackets show the project's name instead of the enum name.
            if (item.eType == (int)BookingType.Project || item.eType == (int)BookingType.WorkingReport)
            {
              
                // Single needs exactly one project booking on this booking whose refBooking equals
                // its Id; if there are none or several, it throws InvalidOperationException.
                tblPROJECT_BOOKING BookingTemp = item.tblPROJECT_BOOKING.Single(x => x.refBooking == item.Id);

                // Begin == false (the project's end) gets the red icon and "Projektende"; true
                // (its start) gets green and "Projekt".
                if (BookingTemp != null && BookingTemp.Begin == false)
                {
                    FontAwsomeIcon = "<b style='color:red;font-size:40px; text-align:right;' class='fas fa-project-diagram'></b>";
                    BookingExtesnionDescription = "[" + BookingTemp.tblPROJECT.Name + "]";
                    TypeDescription = "Projektende";                 
                }
                else
                {
                   
                    FontAwsomeIcon = "<b style='color:green;font-size:40px; text-align:right;' class='fas fa-project-diagram'></b>";
                    BookingExtesnionDescription = "[" + BookingTemp.tblPROJECT.Name + "]";
                    TypeDescription = "Projekt";
                }

                BookingTime = item.BookingTime.ToShortTimeString();
            }

        }
    }

    /// <summary>
    /// One booking as entered at the terminal, with German display names on its fields.
    /// </summary>
    public class BookingTerminalView
    {
        public int ID { get; set; }

        [Display(Name = "Personalnummer")]
        public int PersonId { get; set; }

        /// <summary>
        /// Shown as day.month.year with 24-hour time and seconds; ApplyFormatInEditMode uses the
        /// same pattern in edit fields.
        /// </summary>
        [Display(Name = "Buchungszeit")]
        [DataType(DataType.Date)]
        [DisplayFormat(DataFormatString = "{0:dd.MM.yyyy HH:mm:ss}", ApplyFormatInEditMode = true)]
        public DateTime BookingTime { get; set; }

        [Display(Name = "Typ")]
        public BookingType Type { get; set; }
    }

    /// <summary>
    /// Operations starts as an empty list, so items can be added at once; SelectedProject stays
    /// null until it is assigned.
    /// </summary>
    public class BookingTerminalWorkOperationsModel
    {
        public tblPROJECT SelectedProject;
        public List<tblWORK_OPERATIONS> Operations = new List<tblWORK_OPERATIONS>();
    }
}

/*
 * A plain data shape combining a person's name, personnel number and licence flag with one
 * booking. The booking part holds its time, type, subsystem, optional absence, project and
 * activity references, a project-end flag, terminal name, timestamp and image id.
 */
using System;

using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class viewSHADOW_BOOKING_VIEW
    {
        public string Firstname { get; set; }
        public string Surname { get; set; }
        public long? PersonalNo { get; set; }
        public bool? UseEmployeeLicense { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// Nullable, so a booking row may have no person attached, while KeyId always holds a
        /// value.
        /// </summary>
        public int? PersonId { get; set; }
        public int KeyId { get; set; }

        public DateTime BookingTime { get; set; }

        public int BookingType { get; set; }

        public int? AbsenceAccount { get; set; }

        public int? ProjectId { get; set; }

        public bool ProjectendBooking { get; set; }

        public int? ActivityId { get; set; }

        public int Subsystem { get; set; }

        public string TerminalName { get; set; }

        public DateTime TimeStamp_ { get; set; }

        public string ImageId { get; set; }
    }
}

/*
 * A serializable view of one booking for terminals. FromBooking fills it from a BookingView and
 * looks up absence and project names through the given entity context. BookingTime itself is not a
 * data member, so it travels only as the formatted BookingTimeAsString and the hour-minute
 * BuchungszeitAsString.
 */
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.WebServer.Models;
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Web;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    [DataContract]
    public sealed class Event
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Info { get; set; }

        [DataMember]
        public int Type { get; set; }

        [DataMember]
        public int InconsistentType { get; set; }

        [DataMember]
        public string Comment { get; set; }

        [DataMember]
        public string AbsenceName { get; set; }

        [DataMember]
        public string AbsenceNameShort { get; set; }

        [DataMember]
        public bool HasReplaceTime { get; set; }


        [DataMember]
        public string ProjectName { get; set; }

        [DataMember]
        public string ProjectNameShort { get; set; }

        [DataMember]
        public int WorkoperationId { get; set; }

        [DataMember]
        public string Duration { get; set; }

        [DataMember]
        public string TimeForUI { get; set; }

        public Event() 
        { 
        }
        /// <summary>
        /// Serializers see this value only through the two string properties below.
        /// </summary>
        public DateTimeOffset BookingTime { get; set; }
        /// <summary>
        /// Round-trips BookingTime through CustomDateTimeConverter.Converterformat in the de-DE
        /// culture; the getter returns an empty string if formatting throws.
        /// </summary>
        [DataMember]
        public string BookingTimeAsString
        {
            get
            {
                String timeAsString;
                try
                {
                    DateTimeOffset booktime = this.BookingTime;
                    timeAsString = booktime.ToString(CustomDateTimeConverter.Converterformat, CultureInfo.GetCultureInfo("de-DE"));
                }
                catch
                {
                    timeAsString = string.Empty;
                }

                return timeAsString;
            }
            set
            {
                var dt = DateTimeOffset.Now;
                // If parsing fails, TryParseExact sets dt to DateTimeOffset.MinValue, so
                // BookingTime becomes MinValue rather than the current time assigned above.
                DateTimeOffset.TryParseExact(value, CustomDateTimeConverter.Converterformat,CultureInfo.GetCultureInfo("de-DE"), DateTimeStyles.None, out dt);
                this.BookingTime = dt;
            }
        }

        /// <summary>
        /// Read-only and formatted in the current thread culture; a booking at 7:05 in the morning
        /// gives "07:05".
        /// </summary>
        [DataMember]
        public string BuchungszeitAsString
        {
            get
            {
                return this.BookingTime.ToString("HH:mm");
            }
        }

        /// <summary>
        /// Copies type, duration, comment, names and time from the booking, and throws
        /// ArgumentNullException for a null entities or booking. The datetime argument only
        /// supplies the day used for the timestamp replacement below.
        /// </summary>
        public void FromBooking(TIMECARDEntities entities, BookingView booking, DateTime datetime)
        {
            if (entities == null) { throw new ArgumentNullException("entities"); }
            if (booking == null) { throw new ArgumentNullException("booking"); }

            this.Type = booking.Type;

            // Which field supplies Duration depends on Type; any other type leaves Duration and
            // Comment unset.
            if (Type == 12 || Type == 13 || Type == 14 || Type == 15)
            {
                this.Duration = booking.Info;
            }
            else if (Type == 6 || Type == 7 || Type == 9 || Type == 8)
            {
                this.Duration = booking.Time;
                this.Comment = booking.Comment;
                // A timestamp equal to the fixed marker value becomes midnight of datetime's day,
                // so a datetime at 14:30 yields that day at 00:00. This writes back into the
                // caller's booking, and it must happen before BookingTime is copied at the end.
                if (booking.Timestamp == new DateTime(2000, 1, 1)) { booking.Timestamp = new DateTime(datetime.Year, datetime.Month, datetime.Day, 0, 0, 0); }
            }
            // An id of zero or below skips the lookup, and an id with no matching row leaves the
            // names unset.
            if (0 < booking.AbsenceId)
            {
                //Read tblAbsence
                var absence = entities.tblABSENCE.Where(a => a.Id == booking.AbsenceId).FirstOrDefault();
                if (absence != null)
                {
                    this.AbsenceName = absence.Name;
                    this.AbsenceNameShort = absence.Token;
                }
            }
            if (0 < booking.ProjectId)
            {
                //Read tblProjects
                var project = entities.tblPROJECT.Where(p => p.Id == booking.ProjectId).FirstOrDefault();
                if (project != null)
                {
                    this.ProjectName = project.Name;
                    this.ProjectNameShort = project.Token;
                }
            }

            this.TimeForUI = booking.Time;
            // DateTime converts implicitly to DateTimeOffset, and the offset comes from the
            // value's Kind, which is the local offset for Local or Unspecified.
            this.BookingTime = booking.Timestamp;
        }
    }
}

using System;
using System.Globalization;
using System.Linq;
using Brabenia.TimeCard.Core.Terminal.Terminal3;
using Brabenia.TimeCard.EntityFramework;
using Newtonsoft.Json;
using NLog;

namespace TcCore.terminal
{
    /// <summary>
    /// Stores the bookings of a Terminal 3 that cannot become bookings at once (a person without
    /// licence, a booking of the terminal's rescue file) as shadow bookings (tblSHADOW_BOOKING),
    /// which the import (tblSHADOW_BOOKING.ImportShadowBookings, ImportBookingUtil) turns into
    /// bookings later.
    /// </summary>
    public static class TerminalDreiOfflineUtils
    {
        private static readonly ILogger log = LogManager.GetLogger("TerminalDreiOfflineUtils");

        /// <summary>
        /// The forms of the booking time that a Terminal 3 sends (its offline time first, then
        /// the long forms with the offset).
        /// </summary>
        private static readonly string[] DateFormats =
        {
            "dd.MM.yyyy HH:mm:ss.fff",
            "dd.MM.yyyy HH:mm:ss:fff",
            "dd.MM.yyyy HH:mm:ss",
            "dddd, MMM dd yyyy HH:mm:ss zzz",
            "dddd, MMM dd yyyy HH:mm:ss:fff zzz",
        };

        /// <summary>
        /// Stores one offline booking of a Terminal 3 as a shadow booking: the person by card
        /// (access key of type 1) or personnel number (null when none is known), the booking type
        /// (come, go, go with absence account, project begin or end), the terminal's name. A
        /// booking that is stored already is not stored twice. Returns false when the booking
        /// cannot be stored (picture, alarm and unknown bookings carry no time booking; a date
        /// that cannot be read), or throws when throwException is set.
        /// </summary>
        public static bool InsertIntoShadowBookings(TIMECARDEntities entities, TerminalDreiOfflineBooking booking, string terminalName, bool throwException = true)
        {
            try
            {
                if (booking == null)
                    throw new ArgumentNullException(nameof(booking));

                DateTime bookingTime = ParseDate(booking.date);
                var shadow = new tblSHADOW_BOOKING()
                {
                    KeyId = booking.userId,
                    PersonId = FindPerson(entities, booking),
                    BookingTime = bookingTime,
                    Subsystem = (int)SubSystem.Timecard,
                    TerminalName = terminalName,
                    TimeStamp_ = DateTime.Now,
                    ImageId = booking.pictureid == Guid.Empty ? null : booking.pictureid.ToString(),
                };

                switch (booking.type)
                {
                    case TerminalDreiOfflineBooking.BookingType.Come:
                        shadow.BookingType = (int)EBookingType.Coming;
                        break;
                    case TerminalDreiOfflineBooking.BookingType.Go:
                        if (booking.pkAZkonto > 0)
                        {
                            shadow.BookingType = (int)EBookingType.AbsenceMark;
                            shadow.AbsenceAccount = booking.pkAZkonto;
                        }
                        else
                        {
                            shadow.BookingType = (int)EBookingType.Going;
                        }
                        break;
                    case TerminalDreiOfflineBooking.BookingType.Project:
                    case TerminalDreiOfflineBooking.BookingType.ProjectEnd:
                        shadow.BookingType = (int)EBookingType.Work;
                        shadow.ProjectId = booking.ProjectID;
                        shadow.ActivityId = booking.ActivityID;
                        shadow.ProjectendBooking = booking.type == TerminalDreiOfflineBooking.BookingType.ProjectEnd;
                        break;
                    default:
                        throw new ArgumentException("Die Buchung (" + booking.type + ") ist keine Zeitbuchung.");
                }

                bool stored = entities.tblSHADOW_BOOKING.Any(s => s.KeyId == shadow.KeyId && s.BookingTime == shadow.BookingTime
                    && s.BookingType == shadow.BookingType && s.Subsystem == shadow.Subsystem);
                if (!stored)
                {
                    entities.tblSHADOW_BOOKING.Add(shadow);
                    entities.SaveChanges();
                }
                return true;
            }
            catch (Exception e)
            {
                log.Error("Shadow booking not stored: {0} {1}", JsonConvert.SerializeObject(booking), e);
                if (throwException)
                    throw;
                return false;
            }
        }

        /// <summary>The person of the booking: by a valid card (access key of type 1) or by personnel number.</summary>
        private static int? FindPerson(TIMECARDEntities entities, TerminalDreiOfflineBooking booking)
        {
            if (booking.userId <= 0)
                return null;
            if (booking.isCardId)
            {
                string key = booking.userId.ToString(CultureInfo.InvariantCulture);
                return entities.tblACCESS_KEY.Where(k => k.AccessKey == key && k.eType == 1 && !k.Deleted)
                    .Select(k => (int?)k.refPerson).FirstOrDefault();
            }
            return entities.tblPERSON.Where(p => p.PersonalNo == booking.userId && !p.Deleted)
                .Select(p => (int?)p.Id).FirstOrDefault();
        }

        /// <summary>The booking time in one of the terminal's forms (German names of days and months).</summary>
        public static DateTime ParseDate(string date)
        {
            if (!string.IsNullOrWhiteSpace(date))
            {
                foreach (CultureInfo culture in new[] { CultureInfo.GetCultureInfo("de-DE"), CultureInfo.InvariantCulture })
                {
                    if (DateTimeOffset.TryParseExact(date.Trim(), DateFormats, culture, DateTimeStyles.AssumeLocal, out DateTimeOffset parsed))
                        return parsed.LocalDateTime;
                }
            }
            throw new FormatException("Das Buchungsdatum '" + date + "' kann nicht gelesen werden.");
        }
    }
}

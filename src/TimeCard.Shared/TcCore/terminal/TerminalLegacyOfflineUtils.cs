using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brabenia.TimeCard.EntityFramework;
using Newtonsoft.Json;
using NLog;

namespace TcCore.terminal
{
    /// <summary>
    /// Bookings of the legacy terminals (ZET-BBa and its kin) that cannot go into tblBOOKING at
    /// once: those of employees without a time-recording licence, and those read from a
    /// terminal's offline file. They are kept in tblSHADOW_BOOKING, the card number resolved to
    /// its person and key ("Select"), until ImportShadowBookings takes them over.
    /// </summary>
    public static class TerminalLegacyOfflineUtils
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();

        /// <summary>The subsystem of the legacy terminals' bookings (SubSystem.BrabeniaDevice).</summary>
        public const int LegacySubsystem = (int)SubSystem.BrabeniaDevice;

        /// <summary>
        /// Keeps one booking of a legacy terminal as a shadow booking: bookingType 1 (come) or 2
        /// (go), the card number, and the project (by number), work operation (by number) and
        /// absence (by id) when they are above 0. Returns false when it could not be stored (and
        /// throws then when throwException is set).
        /// </summary>
        public static bool InsertIntoShadowBookingsSelect(TIMECARDEntities entities, string terminalName, int bookingType, DateTime time, string cardNo, int prjNo, int workOperation, int absence, bool throwException)
        {
            try
            {
                var key = entities.tblACCESS_KEY.FirstOrDefault(k => k.AccessKey == cardNo);

                var shadow = new tblSHADOW_BOOKING
                {
                    PersonId = key?.refPerson,
                    KeyId = key?.Id ?? 0,
                    BookingTime = time,
                    BookingType = bookingType,
                    Subsystem = LegacySubsystem,
                    TerminalName = terminalName,
                    TimeStamp_ = DateTime.Now,
                };

                if (absence > 0)
                    shadow.AbsenceAccount = absence;

                if (prjNo > 0)
                {
                    var project = entities.tblPROJECT.FirstOrDefault(p => p.Number == prjNo);
                    shadow.ProjectId = project?.Id ?? -1;
                    // A go booking ends the project.
                    shadow.ProjectendBooking = bookingType == 2;
                    if (workOperation > 0)
                        shadow.ActivityId = entities.tblWORK_OPERATIONS.FirstOrDefault(w => w.Number == workOperation)?.Id;
                }

                entities.tblSHADOW_BOOKING.Add(shadow);
                entities.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                log.Error("Schattenbuchung von {0} ({1}, {2:dd.MM.yyyy HH:mm:ss}) konnte nicht gespeichert werden: {3}", terminalName, cardNo, time, JsonConvert.SerializeObject(e));
                if (throwException)
                    throw;
                return false;
            }
        }

        /// <summary>
        /// Keeps one row of a legacy terminal's offline file (.DAT) as a shadow booking. The file's
        /// first line names the columns, separated like the row (';', tab or ','); the columns
        /// read are those of the other overload: Terminal, Type (1 come, 2 go), Time
        /// (dd.MM.yyyy HH:mm:ss or ISO), Card, and optionally Project, WorkOperation, Absence.
        /// </summary>
        public static bool InsertIntoShadowBookingsSelect(TIMECARDEntities entities, string line, string head, bool throwException)
        {
            try
            {
                char separator = new[] { ';', '\t', ',' }.FirstOrDefault(c => head.IndexOf(c) >= 0);
                if (separator == default(char))
                    separator = ';';

                string[] names = head.Split(separator).Select(n => n.Trim()).ToArray();
                string[] values = line.Split(separator).Select(v => v.Trim()).ToArray();
                var row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < names.Length && i < values.Length; i++)
                    row[names[i]] = values[i];

                DateTime time = DateTime.ParseExact(Get(row, "Time"), new[] { "dd.MM.yyyy HH:mm:ss", "dd.MM.yyyy HH:mm", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None);

                return InsertIntoShadowBookingsSelect(entities,
                    row.ContainsKey("Terminal") ? row["Terminal"] : "Offline",
                    int.Parse(Get(row, "Type"), CultureInfo.InvariantCulture),
                    time,
                    Get(row, "Card"),
                    Number(row, "Project"),
                    Number(row, "WorkOperation"),
                    Number(row, "Absence"),
                    throwException);
            }
            catch (Exception e)
            {
                log.Error("Offline-Buchung '{0}' konnte nicht gelesen werden: {1}", line, JsonConvert.SerializeObject(e));
                if (throwException)
                    throw;
                return false;
            }
        }

        private static string Get(Dictionary<string, string> row, string name)
        {
            if (!row.TryGetValue(name, out string value) || string.IsNullOrEmpty(value))
                throw new FormatException("Die Spalte " + name + " fehlt.");
            return value;
        }

        private static int Number(Dictionary<string, string> row, string name)
        {
            return row.TryGetValue(name, out string value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) ? n : 0;
        }
    }
}

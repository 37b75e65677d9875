using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.Import
{
    /// <summary>
    /// The demo persons, from the demo data file (demo\musterdaten.csv). Columns:
    /// Personalnummer;Vorname;Nachname;Geschlecht;Geburtstag;Eintritt;Strasse;Hausnummer;PLZ;Ort;Land.
    /// Geschlecht is w, m or d; dates are dd.MM.yyyy. A person with an entry date (Eintritt) is an employee whose
    /// recording begins at that date, but not before the first demo day; the address columns are read only when
    /// the persons are imported with their address.
    /// </summary>
    public class ImportPersonDemo : Import<tblPERSON>
    {
        /// <summary>The region that a new database holds first (Deutschland); the demo persons belong to it.</summary>
        public const int StandardRegion = 1;

        private readonly int count;
        private readonly bool withAddress;
        private readonly ICollection<tblPOSTCODE> postcodes;
        private readonly DateTime firstDemoDay;

        /// <param name="count">how many persons are read at most</param>
        /// <param name="withAddress">whether each person gets the address of the file</param>
        /// <param name="postcodes">the post codes of the database: an address takes the one with its post code and
        /// town, else a new one, which is added to this list for the addresses that follow</param>
        /// <param name="t0">the first day of the demo bookings</param>
        public ImportPersonDemo(string fileName, int count, bool withAddress, ICollection<tblPOSTCODE> postcodes, DateTime t0)
            : base(fileName)
        {
            this.count = count;
            this.withAddress = withAddress;
            this.postcodes = postcodes ?? new List<tblPOSTCODE>();
            this.firstDemoDay = t0.Date;
        }

        protected override bool IsComplete => list.Count >= count;

        protected override tblPERSON ReadRow(string[] fields)
        {
            var person = new tblPERSON
            {
                Firstname = Required(fields, 1, "Vorname"),
                Surname = Required(fields, 2, "Nachname"),
                Birthday = Date(fields, 4, "Geburtstag"),
                refRegion = StandardRegion,
            };

            string no = Field(fields, 0);
            if (no != null)
            {
                long personalNo;
                if (!long.TryParse(no, NumberStyles.None, CultureInfo.InvariantCulture, out personalNo))
                    throw new FormatException(string.Format("Spalte Personalnummer: '{0}' ist keine Zahl.", no));
                person.PersonalNo = personalNo;
            }

            string sex = Field(fields, 3);
            switch (sex == null ? null : sex.ToLowerInvariant())
            {
                case null: break;
                case "w": person.Sex = (int)MailGender.Female; break;
                case "m": person.Sex = (int)MailGender.Male; break;
                case "d": person.Sex = (int)MailGender.Divers; break;
                default: throw new FormatException(string.Format("Spalte Geschlecht: '{0}' ist nicht w, m oder d.", sex));
            }

            DateTime? entry = Date(fields, 5, "Eintritt");
            if (entry.HasValue)
            {
                person.tblEMPLOYEE.Add(new tblEMPLOYEE
                {
                    DateOfEntry = entry.Value,
                    RecordingBegin = entry.Value > firstDemoDay ? entry.Value : firstDemoDay,
                });
            }

            if (withAddress)
            {
                string code = Required(fields, 8, "PLZ");
                string city = Required(fields, 9, "Ort");
                tblPOSTCODE postcode = postcodes.FirstOrDefault(pc => pc.PostCode == code && string.Equals(pc.City, city, StringComparison.OrdinalIgnoreCase));
                if (postcode == null)
                {
                    postcode = new tblPOSTCODE { PostCode = code, City = city, Country = Field(fields, 10) };
                    postcodes.Add(postcode);
                }
                person.tblADDRESS.Add(new tblADDRESS
                {
                    Street = Required(fields, 6, "Strasse"),
                    StreetNo = Field(fields, 7),
                    tblPOSTCODE = postcode,
                });
            }
            return person;
        }
    }
}

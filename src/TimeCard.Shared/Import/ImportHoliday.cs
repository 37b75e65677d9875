using System;
using System.Globalization;
using System.IO;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.Import
{
    /// <summary>
    /// The public holidays of a region for one year, from the region's holiday file. Columns:
    /// Name;Datum;Typ;Prozent;Konfession. Datum is a fixed day ("dd.MM.") or a day counted from Easter Sunday
    /// ("Ostern", "Ostern+1", "Ostern-2"); Typ and Konfession are the names of HolidayType and
    /// HolidayDenominationType (empty: Public, Unknown); Prozent is the part of the day that is free (empty: 100).
    /// </summary>
    public class ImportHoliday : Import<tblHOLIDAY>
    {
        private const string Easter = "Ostern";

        /// <summary>The year whose dates are imported.</summary>
        public int Year { get; private set; }

        public ImportHoliday(string fileName, int year)
            : base(fileName)
        {
            Year = year;
        }

        /// <summary>The holiday file of the region, relative to the application directory.</summary>
        public static string getImportSubFileName(HolidayRegion region)
        {
            return Path.Combine("holidays", region.ToString() + ".csv");
        }

        protected override tblHOLIDAY ReadRow(string[] fields)
        {
            string name = Required(fields, 0, "Name");
            string rule = Required(fields, 1, "Datum");
            bool fix;
            DateTime day = DayOf(rule, Year, out fix);

            int percent = 100;
            string p = Field(fields, 3);
            if (p != null && (!int.TryParse(p, NumberStyles.None, CultureInfo.InvariantCulture, out percent) || percent > 100))
                throw new FormatException(string.Format("Spalte Prozent: '{0}' ist keine Zahl von 0 bis 100.", p));

            return new tblHOLIDAY
            {
                Name = name,
                CalendarDate = day,
                Fix = fix,
                Percent = (byte)percent,
                Confirmed = true,
                eType = (int)Member(fields, 2, "Typ", HolidayType.Public),
                eDenominationType = (int)Member(fields, 4, "Konfession", HolidayDenominationType.Unknown),
            };
        }

        /// <summary>The date of a holiday rule in the year; fix tells a fixed day from one that moves with Easter.</summary>
        private static DateTime DayOf(string rule, int year, out bool fix)
        {
            fix = !rule.StartsWith(Easter, StringComparison.OrdinalIgnoreCase);
            if (fix)
            {
                DateTime day;
                if (!DateTime.TryParseExact(rule.TrimEnd('.'), "dd.MM", CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
                    throw new FormatException(string.Format("Spalte Datum: '{0}' ist weder TT.MM. noch Ostern±Tage.", rule));
                return new DateTime(year, day.Month, day.Day);
            }
            string offset = rule.Substring(Easter.Length).Replace(" ", "");
            int days = 0;
            if (offset.Length > 0 && !int.TryParse(offset, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out days))
                throw new FormatException(string.Format("Spalte Datum: '{0}' ist weder TT.MM. noch Ostern±Tage.", rule));
            return EasterSunday(year).AddDays(days);
        }

        /// <summary>Easter Sunday of the Gregorian calendar (the anonymous Gregorian computus).</summary>
        private static DateTime EasterSunday(int year)
        {
            int a = year % 19;
            int b = year / 100;
            int c = year % 100;
            int d = b / 4;
            int e = b % 4;
            int f = (b + 8) / 25;
            int g = (b - f + 1) / 3;
            int h = (19 * a + b - d - g + 15) % 30;
            int i = c / 4;
            int k = c % 4;
            int l = (32 + 2 * e + 2 * i - h - k) % 7;
            int m = (a + 11 * h + 22 * l) / 451;
            int month = (h + l - 7 * m + 114) / 31;
            int day = (h + l - 7 * m + 114) % 31 + 1;
            return new DateTime(year, month, day);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Import;
using Xunit;

namespace Brabenia.TimeCard.Tests.Demo
{
    /// <summary>
    /// The rules of the demo data files that DemoDb reads: the holiday dates of a year (fixed days, and the
    /// days that move with Easter), which persons the demo import takes and with which post codes and
    /// recording begin, and a faulty row.
    /// </summary>
    public class DemoImportTests
    {
        private static string Shipped(string relative) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relative);

        private static Dictionary<string, tblHOLIDAY> Holidays(int year)
        {
            var imp = new ImportHoliday(Shipped(ImportHoliday.getImportSubFileName(HolidayRegion.DE_BW)), year);
            imp.LoadFromFile();
            return imp.list.ToDictionary(h => h.Name);
        }

        [Theory]
        [InlineData(2024, "2024-03-29", "2024-04-01", "2024-05-09", "2024-05-30")] // Easter on 31 March
        [InlineData(2025, "2025-04-18", "2025-04-21", "2025-05-29", "2025-06-19")]
        [InlineData(2038, "2038-04-23", "2038-04-26", "2038-06-03", "2038-06-24")] // the latest Easter (25 April)
        public void HolidaysMoveWithEasterAndFixedDaysKeepTheirDate(int year, string goodFriday, string easterMonday, string ascension, string corpusChristi)
        {
            var h = Holidays(year);
            Assert.Equal(DateTime.Parse(goodFriday), h["Karfreitag"].CalendarDate);
            Assert.Equal(DateTime.Parse(easterMonday), h["Ostermontag"].CalendarDate);
            Assert.Equal(DateTime.Parse(ascension), h["Christi Himmelfahrt"].CalendarDate);
            Assert.Equal(DateTime.Parse(corpusChristi), h["Fronleichnam"].CalendarDate);
            Assert.False(h["Ostermontag"].Fix);
            Assert.Equal(new DateTime(year, 10, 3), h["Tag der Deutschen Einheit"].CalendarDate);
            Assert.True(h["Tag der Deutschen Einheit"].Fix);
            // only public days, Sundays and half days go into a new profile; an event or a day that is not free does not
            Assert.Equal(new[] { "Gründonnerstag", "Rosenmontag" }, h.Values.Where(x => !x.IsDefaultSelect()).Select(x => x.Name).OrderBy(n => n));
            Assert.Equal(50, h["Heiligabend"].Percent);
        }

        [Fact]
        public void DemoPersonsStopAtTheCountAndShareTheDatabasesPostCodes()
        {
            var stuttgart = new tblPOSTCODE { Id = 7, PostCode = "70173", City = "Stuttgart", Country = "Deutschland" };
            var postcodes = new List<tblPOSTCODE> { stuttgart };
            var firstDemoDay = new DateTime(2024, 3, 1);
            var imp = new ImportPersonDemo(Shipped(@"demo/musterdaten.csv"), 4, true, postcodes, firstDemoDay);
            imp.LoadFromFile(Encoding.GetEncoding(1252));

            Assert.Equal(new[] { "Sabine Krüger", "Jürgen Weiß", "Melanie Schäfer", "Thomas Bauer" }, imp.list.Select(p => p.Firstname + " " + p.Surname));
            Assert.Same(stuttgart, imp.list[0].tblADDRESS.Single().tblPOSTCODE);
            Assert.Same(stuttgart, imp.list[1].tblADDRESS.Single().tblPOSTCODE);
            Assert.Equal(new[] { "70173", "72070", "71032" }, postcodes.Select(p => p.PostCode));
            // entered before the first demo day: recording begins with it
            Assert.Equal(firstDemoDay, imp.list[0].tblEMPLOYEE.Single().RecordingBegin);
            Assert.Equal(new DateTime(2009, 4, 1), imp.list[0].tblEMPLOYEE.Single().DateOfEntry);

            var later = new ImportPersonDemo(Shipped(@"demo/musterdaten.csv"), 100, false, new List<tblPOSTCODE>(), new DateTime(2010, 1, 1));
            later.LoadFromFile(Encoding.GetEncoding(1252));
            Assert.Equal(10, later.list.Count);
            Assert.All(later.list, p => Assert.Empty(p.tblADDRESS));
            // entered after the first demo day: recording begins at the entry; no entry date: no employee record
            Assert.Equal(new DateTime(2014, 9, 15), later.list.Single(p => p.PersonalNo == 1003).tblEMPLOYEE.Single().RecordingBegin);
            Assert.Empty(later.list.Single(p => p.PersonalNo == 1007).tblEMPLOYEE);
        }

        [Fact]
        public void AFaultyRowStopsTheImportWithItsFileAndLine()
        {
            string file = Path.Combine(Path.GetTempPath(), "timecard-demo-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(file, "Name;Datum;Typ;Prozent;Konfession\nNeujahr;01.01.;Public;100;Unknown\n\nKarfreitag;Ostern-zwei;Public;100;Christian\n");
            try
            {
                var imp = new ImportHoliday(file, 2025);
                var e = Assert.Throws<FormatException>(() => imp.LoadFromFile());
                Assert.StartsWith(Path.GetFileName(file) + ", Zeile 4: Spalte Datum: 'Ostern-zwei'", e.Message);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}

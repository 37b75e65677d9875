/*
 * Calls TestkonsoleController.GenerateTestXML inside a fresh temporary working directory and reads
 * back the XML files it writes. Each file is deserialized as SVTOAG to check which reply type,
 * mark and dates the grund value produced. The collection turns off parallel runs, because these
 * tests change the process-wide current directory. The constructor creates the folder and switches
 * into it, and Dispose switches back and deletes it.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using eAU_2_0;
using eAU_Manager.Controllers;
using eAUManager.Tests.Harness;
using Xunit;

namespace eAUManager.Tests
{
    [CollectionDefinition("working directory", DisableParallelization = true)]
    public sealed class WorkingDirectoryCollection
    {
    }

    /// <summary>
    /// The test console's sample replies. GenerateTestXML writes to c:\dakota\; under Mono that path is
    /// "c:/dakota/" below the working directory with MONO_IOMAP=all, and a file of that very name without it.
    /// </summary>
    [Collection("working directory")]
    public class TestkonsoleTests : IDisposable
    {
        private readonly string saved = Environment.CurrentDirectory;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "eau-testkonsole-" + Guid.NewGuid().ToString("N"));

        public TestkonsoleTests()
        {
            // Creates the nested c:/dakota folders below the temporary folder, where the writes
            // land when paths are remapped.
            Directory.CreateDirectory(Path.Combine(folder, "c:", "dakota"));
            Environment.CurrentDirectory = folder;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = saved;
            Directory.Delete(folder, true);
        }

        private SVTOAG Written(string name)
        {
            string mapped = Path.Combine(folder, "c:", "dakota", name);
            // Prefers the file inside the nested folders. Otherwise it falls back to the single
            // file whose name itself contains the backslashes.
            string file = File.Exists(mapped) ? mapped : Path.Combine(folder, @"c:\dakota\" + name);
            // The reader decodes the file's bytes as ISO-8859-1 before XmlSerializer parses the
            // text.
            using (var reader = new StreamReader(file, Encoding.GetEncoding("ISO-8859-1")))
                return (SVTOAG)new XmlSerializer(typeof(SVTOAG)).Deserialize(reader);
        }

        [Fact]
        public void AReplyWithItsMarkIsWrittenTwice()
        {
            // The value 13 arrives as the query value grund, for the action's parameter of that
            // name.
            Reply reply = Site.Run(new TestkonsoleController(), "GenerateTestXML", "grund=13");

            // The backslashes before dakota are escaped twice, once by C# and once by JSON, so the
            // body holds two backslashes.
            Assert.Equal("\"Die Testdatei wurde im Verzeichnis \\\\dakota erstellt\"", reply.Body);
            // The same reply is expected under two names, with and without the .tid.xml ending,
            // and each copy is checked in full.
            foreach (string name in new[] { "test_13.tid.xml", "test_13" })
            {
                SVTOAG sendung = Written(name);
                Assert.Equal("2.0.0", sendung.Versionsnummer);
                var verfahren = Assert.IsType<SVTOAGSendungs_BodyVerfahren>(sendung.Sendungs_Body.Item);
                var rueckmeldung = Assert.IsType<Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldung>(Assert.Single(verfahren.Rueckmeldung_eAU_KK).Art_der_Meldung.Item);
                var nachweis = rueckmeldung.Angaben_Arbeitnehmer.Angaben_zum_Nachweis;
                // 13: mark 3 (13 % 10), the further details attached with the actual end.
                Assert.Equal(Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item3, nachweis.Kennzeichen_der_Rueckmeldung);
                Assert.Equal(ItemChoiceType.Tatsaechlich_Nachweis_bis, nachweis.Weitere_Angaben_zum_Nachweis.Nachweis_bis.ItemElementName);
                Assert.Equal(new DateTime(2024, 9, 15), nachweis.Weitere_Angaben_zum_Nachweis.Nachweis_bis.Item);
                // The absence start is relative to the day the test runs, two days earlier.
                Assert.Equal(DateTime.Today.AddDays(-2), nachweis.Abwesenheit_ab_AG);
                Assert.NotNull(nachweis.Angaben_zur_AU);
            }
        }

        [Fact]
        public void GroundZeroIsACancellation()
        {
            Site.Run(new TestkonsoleController(), "GenerateTestXML", "grund=0");

            var verfahren = (SVTOAGSendungs_BodyVerfahren)Written("test_0.tid.xml").Sendungs_Body.Item;
            var storno = Assert.IsType<StornierungType>(Assert.Single(verfahren.Rueckmeldung_eAU_KK).Art_der_Meldung.Item);
            // Besides the original record's data set ID, exactly these three identification
            // choices, in this order, must be present.
            Assert.Equal("4711-912", storno.Datensatz_ID_Ursprungsmeldung);
            Assert.Equal(new[] { ItemsChoiceType.VSNR, ItemsChoiceType.Geburtsort, ItemsChoiceType.Geburtsname }, storno.Angaben_zur_Identifikation.ItemsElementName);
        }
    }
}

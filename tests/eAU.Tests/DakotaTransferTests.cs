using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using eAU_Manager.core;
using Xunit;

namespace eAU.Tests
{
    /// <summary>
    /// The exchange with dakota.ag without the database: request files as the generators V1 and V2
    /// write them (the schema classes, ISO-8859-1), a transfer through Dakota.ProcessData (which runs
    /// the dakota.ag stand-in registered for it), and the replies read back with the readers'
    /// serializers: the forwarding confirmation or the rejection with its error codes, the insurers'
    /// certificates and marks, matched to the request by the Aktenzeichen.
    /// </summary>
    [Collection("Registry")]
    public class DakotaTransferTests
    {
        private const string Employer = "15451439";
        private const string Office = "15027365";
        private const string Insurer = "10101010";
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        private static readonly DateTime Begin = DateTime.Today.AddDays(-3);

        private static void Write<T>(T content, string file)
        {
            using (var writer = new StreamWriter(file, false, Latin1))
                new XmlSerializer(typeof(T)).Serialize(writer, content);
        }

        private static T Read<T>(string file)
        {
            using (var reader = new StreamReader(file, Latin1))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        /// <summary>The replies delivered, each with its marker, by the name the reader takes them.</summary>
        private static string[] Replies(DakotaFolders dakota)
        {
            return Directory.GetFiles(dakota.Receive, "*.tid.xml", SearchOption.AllDirectories)
                .Select(marker => marker.ToLower().Replace(".tid.xml", string.Empty))
                .Where(File.Exists).OrderBy(f => f).ToArray();
        }

        private static eAU_1_0.Anforderung_eAU_AG RequestV1(int id, string vorname, string familienname, string vsnr, string geburtsname = null)
        {
            return new eAU_1_0.Anforderung_eAU_AG
            {
                Steuerungsdaten = new eAU_1_0.SteuerungsdatenType
                {
                    Absendernummer = Employer, Empfaengernummer = Insurer, Datum_Erstellung = DateTime.Now,
                    Prod_ID = "2598474", Mod_ID = "02727002",
                    Datensatz_ID = Guid.NewGuid().ToString("N"), Aktenzeichen_Verursacher = Employer + "-" + id.ToString("D6"),
                },
                Betriebsnummer_Verursacher = "68944793",
                BBNR_Abrechnungsstelle = Employer,
                Angaben_zum_Arbeitnehmer = new eAU_1_0.Anforderung_eAU_AGAngaben_zum_Arbeitnehmer
                {
                    eAU_Grundangabe_Name = new eAU_1_0.Angaben_Name_Ctp { Geschlecht = eAU_1_0.Kennzeichen_MWX_Typ.W, Vorname = vorname, Familienname = familienname, VSNR = vsnr },
                    eAU_Namensergaenzungen = new eAU_1_0.Anforderung_eAU_AGAngaben_zum_ArbeitnehmerEAU_Namensergaenzungen { Geburtsdatum = "1949-07-15", Geburtsname = geburtsname },
                },
                AU_ab_AG = Begin,
            };
        }

        [Fact]
        public void Version1RequestsAreAnsweredWithCertificatesMarksAndRejections()
        {
            using (var dakota = new DakotaFolders())
            {
                dakota.Answers("[ANTWORTEN]", "15070649N106=au:10", "Mustermann=keine");
                var request = new eAU_1_0.AGTOSV
                {
                    Versionsnummer = "1.0.0",
                    SendungHeaderAGTOSV = new eAU_1_0.AGTOSVSendungHeaderAGTOSV
                    {
                        Versionsnummer = "1.0.0",
                        Vorlaufsatz = new eAU_1_0.AGTOSVSendungHeaderAGTOSVVorlaufsatz
                        {
                            Verfahrensmerkmal = eAU_1_0.AGTOSVSendungHeaderAGTOSVVorlaufsatzVerfahrensmerkmal.EAA,
                            Absendernummer = Employer, Empfaengernummer = Office, Datum_Erstellung = DateTime.Now, Dateifolgenummer = "000007",
                        },
                        Kommunikationsdaten = new eAU_1_0.AGTOSVSendungHeaderAGTOSVKommunikationsdaten { Prod_ID = "2598474", Mod_ID = "02727002", Name_Dateiersteller = "Muster GmbH", EMail_Ansprechpartner = "it@example.de" },
                    },
                    Sendungs_Body = new[]
                    {
                        RequestV1(11, "Anna", "Neumann", "15070649N106"),
                        RequestV1(12, "Max", "Mustermann", "15070649M107"),
                        RequestV1(13, "Eva", "Ohnenummer", null),
                    },
                };
                Write(request, Path.Combine(dakota.Send, "EEAA0001_" + Office + "_000007.xml"));

                Assert.Equal(0, Dakota.ProcessData(null));

                Assert.Empty(Directory.GetFiles(dakota.Send));
                // The office's result comes with this transfer, the insurer's replies with the next.
                Assert.EndsWith("_vrb", Assert.Single(Replies(dakota)));
                Assert.Equal(0, Dakota.ProcessData(null));
                string[] replies = Replies(dakota);
                Assert.Equal(2, replies.Length);
                foreach (string reply in replies)
                    Assert.True(File.Exists(Path.Combine(dakota.Extra, Path.GetFileName(reply).ToUpperInvariant() + ".qit.xml")));

                // The insurer's replies: the certificate and "no certificate" (mark 4), by Aktenzeichen.
                var answer = Read<eAU_1_0.SVTOAG>(replies.Single(r => r.EndsWith(Insurer)));
                Assert.Equal(eAU_1_0.SVTOAGSendungsHeaderSVTOAGVorlaufsatzVerfahrensmerkmal.EAR, answer.SendungsHeaderSVTOAG.Vorlaufsatz.Verfahrensmerkmal);
                Assert.Equal(Insurer, answer.SendungsHeaderSVTOAG.Vorlaufsatz.Absendernummer);
                var kk = ((eAU_1_0.SVTOAGSendungs_BodyVerfahren)answer.Sendungs_Body.Item).Rueckmeldung_eAU_KK;
                Assert.Equal(2, kk.Length);
                var certificate = kk.Single(r => r.SteuerungsdatenKK.Aktenzeichen_Verursacher == Employer + "-000011").Angaben_Arbeitnehmer.Angaben_zur_AU;
                Assert.True(certificate.AU_seitSpecified && certificate.Voraussichtlich_AU_bisSpecified && certificate.Festgestellt_amSpecified);
                Assert.Equal(Begin, certificate.AU_seit);
                Assert.Equal(Begin.AddDays(9), certificate.Voraussichtlich_AU_bis);
                Assert.False(certificate.Kennzeichen_aktuelle_ArbeitsunfaehigkeitSpecified);
                Assert.Equal(eAU_1_0.Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUBescheinigungsartErstbescheinigung.J, certificate.Bescheinigungsart.Item);
                var none = kk.Single(r => r.SteuerungsdatenKK.Aktenzeichen_Verursacher == Employer + "-000012").Angaben_Arbeitnehmer;
                Assert.Equal("Mustermann", none.eAU_Grundangabe_Name.Familienname);
                Assert.Equal(eAU_1_0.Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUKennzeichen_aktuelle_Arbeitsunfaehigkeit.Item4, none.Angaben_zur_AU.Kennzeichen_aktuelle_Arbeitsunfaehigkeit);

                // The office's result: the record without any identification is rejected.
                var result = Read<eAU_1_0.SVTOAG>(replies.Single(r => r.EndsWith("_vrb")));
                Assert.Equal(Office, result.SendungsHeaderSVTOAG.Vorlaufsatz.Absendernummer);
                var processing = (eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnis)result.Sendungs_Body.Item;
                var rejection = (eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisung)((eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungen)processing.Item).Item;
                Assert.Equal("000007", rejection.Dateifolgenummer_Original);
                Assert.Equal(request.Sendungs_Body[2].Steuerungsdaten.Datensatz_ID, rejection.Kernpruefung.Single().Datensatz_ID);
                Assert.Equal("DXAU240", rejection.Kernpruefung.Single().Fehlercode.Single().Fehlernummer);
            }
        }

        private static eAU_2_0.Anforderung_eAU_AG RequestV2(int id, string vorname, string familienname, string vsnr)
        {
            return new eAU_2_0.Anforderung_eAU_AG
            {
                Steuerungsdaten = new eAU_2_0.SteuerungsdatenType
                {
                    Absendernummer = Employer, Empfaengernummer = Insurer, Datum_Erstellung = DateTime.Now.ToString("G"),
                    Prod_ID = "2598474", Mod_ID = "02727002",
                    Datensatz_ID = Guid.NewGuid().ToString("D"), Aktenzeichen_Verursacher = Employer + "-" + id.ToString("D6"),
                },
                Art_der_Meldung = new eAU_2_0.Anforderung_eAU_AGArt_der_Meldung
                {
                    Item = new eAU_2_0.Anforderung_eAU_AGArt_der_MeldungAnforderung
                    {
                        Betriebsnummer_Verursacher = "68944793",
                        BBNR_Abrechnungsstelle = Employer,
                        Abwesenheit_ab_AG = Begin,
                        Angaben_zum_Arbeitnehmer = new eAU_2_0.Anforderung_eAU_AGArt_der_MeldungAnforderungAngaben_zum_Arbeitnehmer
                        {
                            eAU_Grundangabe_Name = new eAU_2_0.Angaben_Name_Ctp { Vorname = vorname, Familienname = familienname },
                            Angaben_Identifikation = new eAU_2_0.Angaben_IdentifikationType { Items = new[] { vsnr }, ItemsElementName = new[] { eAU_2_0.ItemsChoiceType.VSNR } },
                            Geburtsdatum = "1949-07-15",
                        },
                    },
                },
            };
        }

        [Fact]
        public void Version2RequestsAreAnsweredWithCertificatesMarksAndRejections()
        {
            using (var dakota = new DakotaFolders())
            {
                dakota.Answers("[ANTWORTEN]", "Neumann=au:5", "Musterfrau=fremd", "Beispiel=abweisung:DXAU242");
                var storno = RequestV2(24, "Anna", "Neumann", "15070649N106");
                storno.Art_der_Meldung.Item = new eAU_2_0.StornierungType
                {
                    Datensatz_ID_Ursprungsmeldung = Guid.NewGuid().ToString("D"), Vorname = "Anna", Familienname = "Neumann", Geburtsdatum = "1949-07-15",
                    Angaben_zur_Identifikation = new eAU_2_0.Angaben_IdentifikationType { Items = new[] { "15070649N106" }, ItemsElementName = new[] { eAU_2_0.ItemsChoiceType.VSNR } },
                };
                var request = new eAU_2_0.AGTOSV
                {
                    Versionsnummer = "2.0.0",
                    SendungHeaderAGTOSV = new eAU_2_0.AGTOSVSendungHeaderAGTOSV
                    {
                        Versionsnummer = "2.0.0",
                        Vorlaufsatz = new eAU_2_0.AGTOSVSendungHeaderAGTOSVVorlaufsatz
                        {
                            Verfahrensmerkmal = eAU_2_0.AGTOSVSendungHeaderAGTOSVVorlaufsatzVerfahrensmerkmal.EAA,
                            Absendernummer = Employer, Empfaengernummer = Office, Datum_Erstellung = DateTime.Now.ToString("G"), Dateifolgenummer = "000008",
                        },
                        Kommunikationsdaten = new eAU_2_0.AGTOSVSendungHeaderAGTOSVKommunikationsdaten { Prod_ID = "2598474", Mod_ID = "02727002", Anrede_Ansprechpartner = eAU_2_0.Geschlecht_Stp.w },
                    },
                    Sendungs_Body = new[]
                    {
                        RequestV2(21, "Anna", "Neumann", "15070649N106"),
                        RequestV2(22, "Erika", "Musterfrau", "15070649M107"),
                        RequestV2(23, "Bernd", "Beispiel", "15070649B100"),
                        storno,
                    },
                };
                // The generator V2 names its file for dakota without an extension.
                Write(request, Path.Combine(dakota.Send, "EEAA0001"));

                Assert.Equal(0, Dakota.ProcessData(null));
                Assert.Equal(0, Dakota.ProcessData(null));

                string[] replies = Replies(dakota);
                Assert.Equal(2, replies.Length);
                var answer = Read<eAU_2_0.SVTOAG>(replies.Single(r => r.EndsWith(Insurer)));
                Assert.Equal(eAU_2_0.SVTOAGSendungsHeaderSVTOAGVorlaufsatzVerfahrensmerkmal.EAR, answer.SendungsHeaderSVTOAG.Vorlaufsatz.Verfahrensmerkmal);
                var kk = ((eAU_2_0.SVTOAGSendungs_BodyVerfahren)answer.Sendungs_Body.Item).Rueckmeldung_eAU_KK;
                // Neither the rejected record nor the cancellation gets an insurer's reply.
                Assert.Equal(new[] { Employer + "-000021", Employer + "-000022" }, kk.Select(r => r.SteuerungsdatenKK.Aktenzeichen_Verursacher).OrderBy(a => a));

                var certificate = (eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldung)kk.Single(r => r.SteuerungsdatenKK.Aktenzeichen_Verursacher.EndsWith("21")).Art_der_Meldung.Item;
                Assert.Equal("15070649N106", certificate.Angaben_Arbeitnehmer.VSNR);
                var proof = certificate.Angaben_Arbeitnehmer.Angaben_zum_Nachweis;
                Assert.Equal(eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item2, proof.Kennzeichen_der_Rueckmeldung);
                Assert.True(proof.Weitere_Angaben_zum_Nachweis.Nachweis_seitSpecified);
                Assert.Equal(Begin, proof.Weitere_Angaben_zum_Nachweis.Nachweis_seit);
                Assert.Equal(eAU_2_0.ItemChoiceType.Voraussichtlich_Nachweis_bis, proof.Weitere_Angaben_zum_Nachweis.Nachweis_bis.ItemElementName);
                Assert.Equal(Begin.AddDays(4), proof.Weitere_Angaben_zum_Nachweis.Nachweis_bis.Item);
                Assert.Equal(eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AUNachweisart.Item1, proof.Angaben_zur_AU.Nachweisart);

                var foreign = (eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldung)kk.Single(r => r.SteuerungsdatenKK.Aktenzeichen_Verursacher.EndsWith("22")).Art_der_Meldung.Item;
                Assert.Equal(eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item1, foreign.Angaben_Arbeitnehmer.Angaben_zum_Nachweis.Kennzeichen_der_Rueckmeldung);

                var result = Read<eAU_2_0.SVTOAG>(replies.Single(r => r.EndsWith("_vrb")));
                var processing = (eAU_2_0.SVTOAGSendungs_BodyVerarbeitungsergebnis)result.Sendungs_Body.Item;
                var rejection = (eAU_2_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisung)((eAU_2_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungen)processing.Item).Item;
                Assert.Equal("000008", rejection.Dateifolgenummer_Original);
                Assert.Equal("DXAU242", rejection.Kernpruefung.Single().Fehlercode.Single().Fehlernummer);
            }
        }

        [Fact]
        public void StatusIsReportedUntilAStatusRequestAcknowledgesIt()
        {
            using (var dakota = new DakotaFolders())
            {
                dakota.Answers("[STATUS]", "CODE=100", "TEXT=Neue Stammdaten");
                Assert.False(Dakota.CheckStatus(null, out int code));

                Assert.Equal(0, Dakota.ProcessData(null));
                Assert.True(Dakota.CheckStatus(null, out code));
                Assert.Equal(100, code);

                dakota.Answers();
                Dakota.InsertStatusRequest();
                Assert.Equal(0, Dakota.ProcessData(null));
                Assert.False(Dakota.CheckStatus(null, out code));
            }
        }

        [Fact]
        public void TheSenderNumberIsTheValidSelectedCertificate()
        {
            using (var dakota = new DakotaFolders())
            {
                Assert.Equal(string.Empty, Dakota.Absendernummer);
                dakota.Certificate(Employer, DateTime.Today);
                Assert.Equal(Employer, Dakota.Absendernummer);
                dakota.Certificate(Employer, DateTime.Today.AddDays(-1));
                Assert.Equal(string.Empty, Dakota.Absendernummer);
                Directory.Delete(dakota.System, true);
                Assert.Equal(Dakota.NoSender, Dakota.Absendernummer);
            }
        }
    }
}

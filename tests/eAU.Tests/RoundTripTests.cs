using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using TimeCard.Tests.Shared;
using Xunit;

namespace eAU.Tests
{
    /// <summary>
    /// The eAU round through the eAU Agent's job "Generiere neue eAU Abbfragen" against the run's
    /// eAU database: a sick leave becomes a request (its history shows it), the request file goes to
    /// dakota.ag (its stand-in), the office's result comes back with that transfer and the insurers'
    /// replies with the next run's; each is stored as the response and the state of the sick leave.
    /// </summary>
    [Collection("Registry")]
    public class RoundTripTests : IClassFixture<EauAgent>
    {
        private const string Employer = "15451439";
        private const string Tk = "15027365", TkOffice = "10101010";
        private const string Aok = "67450665", AokOffice = "20202020";
        private static readonly DateTime Begin = DateTime.Today.AddDays(-6);
        private static readonly DateTime Version2Never = new DateTime(2099, 1, 1), Version2Since = new DateTime(2025, 1, 1);

        private readonly EauAgent agent;

        public RoundTripTests(EauAgent agent)
        {
            this.agent = agent;
            if (TimeCardSqlServer.Unavailable != null)
                return;
            agent.Sql.Check();
            Clear();
        }

        /// <summary>Empties the eAU database's tables, their ids starting at 1 again.</summary>
        private void Clear() => agent.Query(@"TRUNCATE lltblSICKLEAVE_REQUEST_ERRORLOG, tblEAU_RESPONSE, ltblSICKLEAVE_REQUEST, ltblSICKLEAVE_RESPONSE,
    ltblSICKLEAVE_RANGE, tblEAU_TRANSFER, tblEAU_REQUEST_BODY, tblEAU_REQUEST_HEADER, tblERRORLOG, tblFILESEQUENCENUMBER,
    tblHEALTH_INSURANCE, tblPERSON, tblSETTINGS, tblSICKLEAVE RESTART IDENTITY CASCADE");

        /// <summary>dakota.ag with a valid certificate of the employer and the insurers' answers.</summary>
        private static DakotaFolders Dakota(params string[] answers)
        {
            var dakota = new DakotaFolders();
            dakota.Certificate(Employer, DateTime.Today.AddYears(1));
            dakota.Answers(new[] { "[ANTWORTEN]" }.Concat(answers).ToArray());
            return dakota;
        }

        /// <summary>
        /// The employer's settings (eAU 2.0 from the given day), the two insurers, and per employee
        /// (personal number P1, P2 ...) the person and a sick leave from Begin to three days ahead.
        /// </summary>
        private void Seed(DateTime version2From, params (string Firstname, string Surname, string Vsnr, string Insurer)[] employees)
        {
            agent.Query(@"INSERT INTO tblSETTINGS (BetriebsnrAbrechnung, BetriebName1, BetriebPLZ, BetriebOrt, BetriebStrasse, BetriebHausNr,
    TechnGeschlecht, TechnName, TechnTelefon, TechnEMail, MaxDaysBeforeToday, eAU_2_0)
    VALUES (@employer, 'Muster GmbH', '79098', 'Freiburg', 'Hauptstr.', '1', 'M', 'Max Admin', '0761 1234', 'it@example.de', 30, @v2);
INSERT INTO tblHEALTH_INSURANCE (Name1, Kurzbezeichnung, BN, DAVBN) VALUES
    ('Techniker Krankenkasse', 'TK', @tk, @tkOffice), ('AOK Baden-Württemberg', 'AOK BW', @aok, @aokOffice);",
                ("employer", Employer), ("v2", version2From), ("tk", Tk), ("tkOffice", TkOffice), ("aok", Aok), ("aokOffice", AokOffice));
            int n = 0;
            foreach (var e in employees)
            {
                string no = "P" + ++n;
                agent.Query(@"INSERT INTO tblPERSON (Firstname, Surname, Birthday, Birthplace, DateOfEntry, LastSyncEAP, HealthInsuranceBN, CompanyNumber, PersonalNoAlpha, SocialSecurityNumber)
    VALUES (@first, @last, @birthday, 'Kehl', @entry, now(), @insurer, @employer, @no, @vsnr);
INSERT INTO tblSICKLEAVE (IdOriginal, PersonalNoAlpha, AURequiredPeriod) VALUES (@n, @no, 3);
INSERT INTO ltblSICKLEAVE_RANGE (refSickLeave, ""from"", ""to"") VALUES (@n, @begin, @end);",
                    ("first", e.Firstname), ("last", e.Surname), ("birthday", new DateTime(1949, 7, 15)), ("entry", new DateTime(2020, 1, 1)),
                    ("insurer", e.Insurer), ("employer", Employer), ("no", no), ("vsnr", e.Vsnr), ("n", n), ("begin", Begin), ("end", DateTime.Today.AddDays(3)));
            }
        }

        /// <summary>Per sick leave its states in order: "1:2,8,4".</summary>
        private string[] History() => agent.Query("SELECT refSickLeave || ':' || string_agg(eState::text, ',' ORDER BY Id) FROM ltblSICKLEAVE_RESPONSE GROUP BY refSickLeave ORDER BY refSickLeave")
            .Select(r => (string)r[0]).ToArray();

        private object Scalar(string sql) => agent.Query(sql).Single()[0];

        /// <summary>The error logged for the request with the given Id.</summary>
        private string RequestError(int request) => (string)agent.Query(
            "SELECT e.Description FROM tblERRORLOG e JOIN lltblSICKLEAVE_REQUEST_ERRORLOG l ON l.refERRORLOG = e.Id WHERE l.refSICKLEAVE_REQUEST = @r", ("r", request)).Single()[0];

        private static T Read<T>(string file)
        {
            using (var reader = new StreamReader(file, Encoding.GetEncoding("ISO-8859-1")))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        /// <summary>The copy of a request file that the generator keeps in %ProgramData%.</summary>
        private static string Archived(string name) => Path.Combine(TestMachine.ProgramData + @"\REINER SCT\timeCard 10\eAU_Request", name);

        [DatabaseFact]
        public void Version1SickLeavesBecomeARequestFileAndTheRepliesTheirCertificateAndMark()
        {
            using (var dakota = Dakota("Neumann=au:10", "Mustermann=keine"))
            {
                Seed(Version2Never, ("Anna", "Neumann", "15070649N106", Tk), ("Max", "Mustermann", "65080370M005", Tk));

                agent.GenerateNeweAURequest();

                // One file to the insurer's data acceptance office, as dakota.ag sent it.
                string sent = Path.Combine(dakota.System, "Journal", "EEAA0001_" + TkOffice + "_000001.xml");
                var request = Read<eAU_1_0.AGTOSV>(sent);
                Assert.True(File.Exists(Archived(Path.GetFileName(sent))));
                Assert.Equal("1.0.0", request.Versionsnummer);
                Assert.Equal(TkOffice, request.SendungHeaderAGTOSV.Vorlaufsatz.Empfaengernummer);
                Assert.Equal(new[] { "15070649N106", "65080370M005" }, request.Sendungs_Body.Select(b => b.Angaben_zum_Arbeitnehmer.eAU_Grundangabe_Name.VSNR));
                Assert.Equal(new[] { Employer + "-000001", Employer + "-000002" }, request.Sendungs_Body.Select(b => b.Steuerungsdaten.Aktenzeichen_Verursacher));
                Assert.All(request.Sendungs_Body, b => Assert.Equal(Tk, b.Steuerungsdaten.Empfaengernummer));
                Assert.All(request.Sendungs_Body, b => Assert.Equal(Begin, b.AU_ab_AG));
                // Requested (2), then forwarded by the office (8).
                Assert.Equal(new[] { "1:2,8", "2:2,8" }, History());
                Assert.Equal(TkOffice, Scalar("SELECT Absendernummer FROM tblEAU_TRANSFER WHERE refEAU_RequestHeader = 1 AND coalesce(FehlerText, '') = ''"));

                agent.GenerateNeweAURequest();

                // The insurer's replies: the certificate (4, with its period) and "none yet" (3).
                Assert.Equal(new[] { "1:2,8,4", "2:2,8,3" }, History());
                Assert.Equal(new object[] { Begin, Begin.AddDays(9) }, agent.Query(@"SELECT ""from"", ""to"" FROM ltblSICKLEAVE_RESPONSE WHERE eState = 4").Single());
                Assert.Equal(new object[] { 1, 2 }, agent.Query("SELECT refSickleave_Request FROM tblEAU_RESPONSE ORDER BY Aktenzeichen_Verursacher").Select(r => r[0]));

                // Nothing more to ask: the certificate covers the leave, and "none yet" waits 14 days.
                agent.GenerateNeweAURequest();
                Assert.Equal(2L, Scalar("SELECT count(*) FROM ltblSICKLEAVE_REQUEST"));
                Assert.Equal(new[] { "1:2,8,4", "2:2,8,3" }, History());
            }
        }

        [DatabaseFact]
        public void Version2SickLeavesBecomeARequestFileAndTheRepliesTheirCertificateAndMark()
        {
            using (var dakota = Dakota("Neumann=au:5", "Mustermann=keine"))
            {
                Seed(Version2Since, ("Anna", "Neumann", "15070649N106", Tk), ("Max", "Mustermann", "65080370M005", Tk));

                agent.GenerateNeweAURequest();

                // Version 2 names the file for dakota.ag without an extension.
                var request = Read<eAU_2_0.AGTOSV>(Path.Combine(dakota.System, "Journal", "EEAA0001"));
                Assert.True(File.Exists(Archived("EEAA0001_" + TkOffice + "_000001.xml")));
                Assert.Equal("2.0.0", request.Versionsnummer);
                Assert.Equal(TkOffice, request.SendungHeaderAGTOSV.Vorlaufsatz.Empfaengernummer);
                var asked = request.Sendungs_Body.Select(b => (eAU_2_0.Anforderung_eAU_AGArt_der_MeldungAnforderung)b.Art_der_Meldung.Item).ToList();
                Assert.Equal(new[] { "15070649N106", "65080370M005" }, asked.Select(a => a.Angaben_zum_Arbeitnehmer.Angaben_Identifikation.Items.Single()));
                Assert.All(asked, a => Assert.Equal(Begin, a.Abwesenheit_ab_AG));
                Assert.Equal(new[] { "1:2,8", "2:2,8" }, History());

                agent.GenerateNeweAURequest();

                Assert.Equal(new[] { "1:2,8,4", "2:2,8,3" }, History());
                Assert.Equal(new object[] { Begin, Begin.AddDays(4) }, agent.Query(@"SELECT ""from"", ""to"" FROM ltblSICKLEAVE_RESPONSE WHERE eState = 4").Single());
                // The marks of the replies: certificate (2), none yet (4).
                Assert.Equal(new[] { "1:2", "2:4" }, agent.Query("SELECT refSickleave_Request || ':' || AU_Kennzeichen FROM tblEAU_RESPONSE ORDER BY refSickleave_Request").Select(r => (string)r[0]));
            }
        }

        [DatabaseFact]
        public void AReplyWithAnImplausibleEndDateIsLoggedAndStoresNoCertificate()
        {
            foreach (DateTime version2From in new[] { Version2Never, Version2Since })
            {
                Clear();
                // 100 days from the first day of absence end more than three months after the certificate's date.
                using (Dakota("Neumann=au:100"))
                {
                    Seed(version2From, ("Anna", "Neumann", "15070649N106", Tk));

                    agent.GenerateNeweAURequest();
                    agent.GenerateNeweAURequest();

                    Assert.Equal(new[] { "1:2,8" }, History());
                    Assert.Contains("Enddatum ist nicht plausibel", (string)Scalar("SELECT Description FROM tblERRORLOG"));
                }
            }
        }

        [DatabaseFact]
        public void AnOfficeWithoutValidRequestsKeepsTheirErrorsAndTakesNoFileNumber()
        {
            foreach (DateTime version2From in new[] { Version2Never, Version2Since })
            {
                Clear();
                using (Dakota())
                {
                    Seed(version2From, ("Anna", "Neumann", "15070649N106", Tk));
                    // The number of the payroll office with a wrong check digit: no request to the office is valid.
                    agent.Query("UPDATE tblSETTINGS SET BetriebsnrAbrechnung = '15451438'");

                    agent.GenerateNeweAURequest();

                    Assert.Contains("Die Betriebsnummer der Abrechnungsstelle ist nicht gültig",
                        RequestError(1));

                    // Corrected, and its error cleared so that the request is asked again today.
                    agent.Query("UPDATE tblSETTINGS SET BetriebsnrAbrechnung = @employer; DELETE FROM lltblSICKLEAVE_REQUEST_ERRORLOG; DELETE FROM tblERRORLOG;", ("employer", Employer));
                    agent.GenerateNeweAURequest();

                    // The office's first file.
                    Assert.Equal("000001", Scalar("SELECT Dateifolgenummer FROM tblEAU_REQUEST_HEADER"));
                }
            }
        }

        [DatabaseFact]
        public void ARejectedRequestIsLoggedWithItsErrorCodeAndShownOnceInItsHistory()
        {
            using (Dakota("Beispiel=abweisung:DXAU242"))
            {
                Seed(Version2Since, ("Bernd", "Beispiel", "15301188B008", Aok));

                agent.GenerateNeweAURequest();

                string error = RequestError(1);
                Assert.StartsWith("Die eAU Abfrage Bernd Beispiel " + Begin.ToString("dd.MM.yyyy") + " konnte der Krankenkasse nicht zugestellt werden: Datensatzabweisung", error);
                Assert.Contains("Fehler DXAU242: Die Versicherungsnummer ist ungültig.", error);
                Assert.Equal(AokOffice, Scalar("SELECT Absendernummer FROM tblEAU_TRANSFER WHERE refEAU_RequestHeader = 1 AND FehlerText LIKE '%DXAU242%'"));
                // The error checks put the error into the sick leave's history (7).
                Assert.Equal(new[] { "1:2,7" }, History());
                Assert.Equal(error, Scalar("SELECT Description FROM ltblSICKLEAVE_RESPONSE WHERE eState = 7"));

                // The next run neither asks again nor repeats the error.
                agent.GenerateNeweAURequest();
                Assert.Equal(new[] { "1:2,7" }, History());
                Assert.Equal(1L, Scalar("SELECT count(*) FROM ltblSICKLEAVE_REQUEST"));
            }
        }

        [DatabaseFact]
        public void AForcedResendWaitsWhileItIsTooEarlyToAsk()
        {
            using (Dakota())
            {
                Seed(Version2Since, ("Anna", "Neumann", "15070649N106", Tk));
                // Ill from today on: the first request is possible only after the required period.
                agent.Query(@"UPDATE ltblSICKLEAVE_RANGE SET ""from"" = @today; UPDATE tblSICKLEAVE SET SendAgain = true", ("today", DateTime.Today));

                agent.GenerateNeweAURequest();

                Assert.Equal(0L, Scalar("SELECT count(*) FROM ltblSICKLEAVE_REQUEST"));
                Assert.Equal(true, Scalar("SELECT SendAgain FROM tblSICKLEAVE"));
            }
        }

        [DatabaseFact]
        public void ACancellationOfARequestThatWasNeverSentIsLoggedAndNotSent()
        {
            using (var dakota = Dakota())
            {
                Seed(Version2Since, ("Anna", "Neumann", "15070649N106", Tk));
                // The request fails (wrong check digit of the payroll office), then the leave is cancelled.
                agent.Query("UPDATE tblSETTINGS SET BetriebsnrAbrechnung = '15451438'");
                agent.GenerateNeweAURequest();
                agent.Query("UPDATE tblSETTINGS SET BetriebsnrAbrechnung = @employer; UPDATE tblSICKLEAVE SET Storno = true", ("employer", Employer));

                agent.GenerateNeweAURequest();

                Assert.Equal(1, Scalar("SELECT refStorno FROM ltblSICKLEAVE_REQUEST WHERE Id = 2"));
                Assert.Contains("Die Ursprungsmeldung zur Stornierung wurde nicht gefunden",
                    RequestError(2));
                Assert.False(Directory.Exists(Path.Combine(dakota.System, "Journal")));
            }
        }

        [DatabaseFact]
        public void AReplyInTheReceiveFolderItselfLeavesThatFolderInPlace()
        {
            using (var dakota = Dakota())
            {
                Seed(Version2Since, ("Anna", "Neumann", "15070649N106", Tk));
                // The request, then the insurer's reply: the next run brings no reply of its own.
                agent.GenerateNeweAURequest();
                agent.GenerateNeweAURequest();
                File.WriteAllText(Path.Combine(dakota.Receive, "antwort"),
                    "<SVTOAG xmlns=\"http://www.gkv-datenaustausch.de/XMLSchema/SV_Header_SVTOAG_EAU/2.0\" Versionsnummer=\"2.0.0\"><Sendungs_Body /></SVTOAG>");
                File.WriteAllText(Path.Combine(dakota.Receive, "antwort.tid.xml"), "<TID />");

                agent.GenerateNeweAURequest();

                Assert.False(File.Exists(Path.Combine(dakota.Receive, "antwort.tid.xml")));
                Assert.True(Directory.Exists(dakota.Receive));
            }
        }

        [DatabaseFact]
        public void WithoutAValidCertificateNothingIsSentAndTheReasonIsLogged()
        {
            using (var dakota = new DakotaFolders())
            {
                dakota.Certificate(Employer, DateTime.Today.AddDays(-1));
                Seed(Version2Since, ("Anna", "Neumann", "15070649N106", Tk));

                agent.GenerateNeweAURequest();

                Assert.Empty(Directory.GetFiles(dakota.Send));
                Assert.False(Directory.Exists(Path.Combine(dakota.System, "Journal")));
                Assert.StartsWith("Die Datenübertragungssoftware dakota für eAU Abfragen ist installiert, es wurde aber (noch) kein gültiges dakota Zertifikat",
                    (string)Scalar("SELECT Description FROM tblERRORLOG"));
                // The request waits, unsent, for the next run.
                Assert.Equal(new object[] { null }, agent.Query("SELECT refEAURequest FROM ltblSICKLEAVE_REQUEST").Single());
            }
        }
    }
}

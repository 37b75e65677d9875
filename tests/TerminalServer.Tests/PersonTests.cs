/*
 * Each test posts a card job through the in-memory fixture as terminal T3-0001, signed by a fresh
 * Auth, and then reads the TIMECARD database back with TimecardDatabase.Sql and Scalar to check
 * what the job wrote or left alone. The class is in the Registry collection, so it shares one
 * TerminalServerFixture and runs one after another with the other registry tests. xUnit builds a
 * new instance for each test, so the constructor resets the database to TestData.Terminal before
 * every test, and each test starts from the same seed rows: person 2 with card 4711.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using TerminalServer.Tests.Harness;
using Xunit;
using static TerminalServer.Tests.TerminalServerFixture;

namespace TerminalServer.Tests
{
    /// <summary>
    /// The jobs a person does at the paired terminal with her card, against the tests' TIMECARD database.
    /// No licence is free there (none is signed), so Erika Muster uses none, as the licence rules leave
    /// it: her come and go bookings become shadow bookings, and the jobs that need a licensed employee
    /// refuse her with the licence message; the lists that need no person are sent all the same.
    /// </summary>
    [Collection("Registry")]
    public class PersonTests
    {
        /// <summary>
        /// The whole ExceptionMessage each licensed job must answer: the user's name, then the
        /// licence refusal, with no separator between them.
        /// </summary>
        private const string NoLicence = "Für den Benutzer Erika Muster Für diese Person wurde keine Lizenz hinterlegt. Bitte melden Sie sich bei Ihrem Administrator.";

        /// <summary>
        /// The fixture's registry settings point the server's connection at the same database the
        /// tests query here.
        /// </summary>
        private readonly TerminalServerFixture fixture;

        public PersonTests(TerminalServerFixture fixture)
        {
            this.fixture = fixture;
            // The reset runs only when the database can be reached; when Unavailable is set,
            // nothing is reset and the fixture's connection goes to a closed port.
            if (TimecardDatabase.Unavailable == null)
                TimecardDatabase.Reset(TestData.Terminal);
        }

        [DatabaseFact]
        public void ComeAndGo_OfAPersonWithoutLicence_AreKeptAsShadowBookings()
        {
            // The come booking carries no AlternativeTime, so its shadow row gets the current
            // time, which is why it reads 'now' below.
            JObject come = fixture.Post("RequestComeBooking", "{\"Authentication\":{" + Auth() + ",\"CardID\":4711}}");
            // AbsenceAccount -1 gives a plain go: its shadow row has BookingType 2 and no absence
            // account, which the coalesce shows as 0.
            JObject go = fixture.Post("RequestGoBooking", "{\"Authentication\":{" + Auth() + ",\"CardID\":4711},\"AbsenceAccount\":{\"Id\":-1}}");
            // With AlternativeTime and absence account 1 the go becomes BookingType 7 at exactly
            // that time, to the millisecond: 12.12.2025 17:05:09.123.
            JObject offline = fixture.Post("RequestGoBooking", "{\"Authentication\":{" + Auth() + ",\"CardID\":4711,\"AlternativeTime\":\"12.12.2025 17:05:09.123\"},\"AbsenceAccount\":{\"Id\":1}}");

            Assert.True(come.Value<bool>("Success"), come.ToString());
            Assert.True(go.Value<bool>("Success"), go.ToString());
            Assert.True(offline.Value<bool>("Success"), offline.ToString());
            // Come, go, and go into the absence Urlaub at the terminal's offline time; no booking yet.
            string[][] shadow = TimecardDatabase.Sql(@"SELECT PersonId, KeyId, BookingType, coalesce(AbsenceAccount, 0), Subsystem, TerminalName,
       CASE WHEN BookingTime > now() - interval '1 minute' THEN 'now' ELSE to_char(BookingTime, 'DD.MM.YYYY HH24:MI:SS.MS') END
  FROM tblSHADOW_BOOKING ORDER BY Id;");
            // The CASE above turns times from the last minute into 'now', so these rows do not
            // depend on the clock; all three carry person 2, key 4711, subsystem 7 and the
            // terminal's name.
            Assert.Equal(new[]
            {
                "2|4711|1|0|7|Terminal 3|now",
                "2|4711|2|0|7|Terminal 3|now",
                "2|4711|7|1|7|Terminal 3|12.12.2025 17:05:09.123",
            }, shadow.Select(r => string.Join("|", r)));
            // A person without a licence gets no rows in tblBOOKING, only shadow bookings.
            Assert.Equal("0", TimecardDatabase.Scalar("SELECT count(*) FROM tblBOOKING;"));
        }

        [DatabaseFact]
        public void Booking_OfALockedCardOrAFormerEmployeeIsRefused_OfADeletedPersonIgnored()
        {
            // The order of these posts matters: 4712 and 4713 are tried on the seed data, and each
            // UPDATE below changes person 2 for every post that follows it.
            JObject locked = fixture.Post("RequestComeBooking", "{\"Authentication\":{" + Auth() + ",\"CardID\":4712}}");
            JObject unknown = fixture.Post("RequestComeBooking", "{\"Authentication\":{" + Auth() + ",\"CardID\":4713}}");
            // A termination date of yesterday makes person 2 a former employee for the next post.
            TimecardDatabase.Sql("UPDATE tblEMPLOYEE SET DateOfTermination = now() - interval '1 day' WHERE refPerson = 2;");
            JObject former = fixture.Post("RequestComeBooking", "{\"Authentication\":{" + Auth() + ",\"CardID\":4711}}");
            // Once person 2 is marked deleted, card 4711 belongs to nobody.
            TimecardDatabase.Sql("UPDATE tblPERSON SET Deleted = true WHERE Id = 2;");
            JObject deleted = fixture.Post("RequestComeBooking", "{\"Authentication\":{" + Auth() + ",\"CardID\":4711}}");

            Assert.Equal("False|Karte ist (derzeit) nicht gültig.", locked.Value<bool>("Success") + "|" + locked.Value<string>("ExceptionMessage"));
            Assert.Equal("False|Karte ist (derzeit) nicht gültig.", unknown.Value<bool>("Success") + "|" + unknown.Value<string>("ExceptionMessage"));
            Assert.Equal("False|Diese Person ist (derzeit) kein gültiger Mitarbeiter. Bitte melden Sie sich bei Ihrem Administrator.",
                former.Value<bool>("Success") + "|" + former.Value<string>("ExceptionMessage"));
            // A card of nobody (any more) is answered as booked, so the terminal does not repeat it.
            Assert.True(deleted.Value<bool>("Success"), deleted.ToString());
            // None of the four posts writes a booking or a shadow booking, including the deleted
            // one that is answered as a success.
            Assert.Equal("0|0", TimecardDatabase.Scalar("SELECT (SELECT count(*) FROM tblBOOKING) || '|' || (SELECT count(*) FROM tblSHADOW_BOOKING);"));
        }

        /// <summary>Each job that needs a licensed employee refuses her before it reads or writes anything.</summary>
        [DatabaseTheory]
        [InlineData("RequestProjectBooking", "{\"Authentication\":{AUTH,\"CardID\":4711},\"Project\":{\"Id\":100},\"Activity\":{\"Id\":10}}")]
        [InlineData("EndProject", "{AUTH,\"CardID\":4711}")]
        [InlineData("GetUserInfo", "{AUTH,\"CardID\":4711}")]
        [InlineData("GetDailyEvents", "{AUTH,\"CardID\":4711,\"StartDate\":\"2025-12-01T00:00:00\",\"EndtDate\":\"2025-12-08T00:00:00\"}")]
        [InlineData("GetAbsencePresenceList", "{AUTH,\"CardID\":4711}")]
        [InlineData("GetAbsenseApplications", "{AUTH,\"CardID\":4711}")]
        [InlineData("CheckAbsenseApplication", "{AUTH,\"CardID\":4711,\"AbsenseApplication\":{\"AbsenceId\":1,\"From\":\"2025-12-22T00:00:00\",\"To\":\"2025-12-23T00:00:00\"}}")]
        [InlineData("RequestAbsenseApplication", "{AUTH,\"CardID\":4711,\"AbsenseApplication\":{\"AbsenceId\":1,\"From\":\"2025-12-22T00:00:00\",\"To\":\"2025-12-23T00:00:00\"}}")]
        [InlineData("ChangeAbsenseApplication", "{AUTH,\"CardID\":4711,\"AbsenseApplication\":{\"AbsAppId\":1,\"AbsenceId\":1,\"From\":\"2025-12-22T00:00:00\",\"To\":\"2025-12-23T00:00:00\"}}")]
        [InlineData("RevokeAbsenseApplication", "{AUTH,\"CardID\":4711,\"Id\":1}")]
        [InlineData("GetMails", "{AUTH,\"CardID\":4711,\"Count\":5}")]
        [InlineData("MarkMailAsRead", "{AUTH,\"CardID\":4711,\"Id\":1}")]
        [InlineData("AddPersonalPicture", "{AUTH,\"CardID\":4711,\"FileStream\":\"AAAA\"}")]
        public void LicensedJob_RefusesAPersonWithoutLicence(string action, string body)
        {
            // A message for person 2 and project 100 give the jobs something to read or mark; the
            // counts below show that nothing was touched all the same.
            TimecardDatabase.Sql(@"INSERT INTO tblPERSONMESSAGE (refPerson, Date, Subject, Text) VALUES (2, now(), 'Willkommen', 'Ihr Zeitkonto ist eingerichtet.');
INSERT INTO tblPROJECT (Number, Name, ""create"", WorkingTimeDependent, Active, Deleted) VALUES (100, 'Neubau', now(), true, true, false);");

            // AUTH is replaced by a fresh signature. Only RequestProjectBooking wraps it in an
            // Authentication object with the CardID; the other jobs take the signature members at
            // the top level.
            JObject answer = fixture.Post(action, body.Replace("AUTH", Auth()));

            // A refusal still comes back with HTTP 200, because Post asserts OK, so the failure
            // shows only in Success.
            Assert.False(answer.Value<bool>("Success"));
            Assert.Equal(NoLicence, answer.Value<string>("ExceptionMessage"));
            // These are zero bookings, absence applications, read messages and shadow bookings;
            // MarkMailAsRead would have set a ReadDate.
            Assert.Equal("0|0|0|0", TimecardDatabase.Scalar(@"SELECT (SELECT count(*) FROM tblBOOKING) || '|' || (SELECT count(*) FROM tblABSAPP) || '|' ||
       (SELECT count(*) FROM tblPERSONMESSAGE WHERE ReadDate IS NOT NULL) || '|' || (SELECT count(*) FROM tblSHADOW_BOOKING);"));
        }

        [DatabaseFact]
        public void MailsAndAbsenceApplications_FromATerminalWithAnotherPin_AreRefusedAndWriteNothing()
        {
            TimecardDatabase.Sql("INSERT INTO tblPERSONMESSAGE (refPerson, Date, Subject, Text) VALUES (2, now(), 'Willkommen', 'Ihr Zeitkonto ist eingerichtet.');");
            // The token hashes the time stamp with PIN 0000 instead of the paired 4711, so the
            // server's check of the token fails and the terminal is treated as not paired.
            string auth = Auth(pin: "0000");

            JObject[] answers =
            {
                fixture.Post("GetMails", "{" + auth + ",\"CardID\":4711,\"Count\":5}"),
                fixture.Post("RequestAbsenseApplication", "{" + auth + ",\"CardID\":4711,\"AbsenseApplication\":{\"AbsenceId\":1,\"From\":\"2025-12-22T00:00:00\",\"To\":\"2025-12-23T00:00:00\"}}"),
                fixture.Post("RevokeAbsenseApplication", "{" + auth + ",\"CardID\":4711,\"Id\":1}"),
            };

            Assert.All(answers, a => Assert.Equal("False|Das Terminal ist nicht mit dem Server gekoppelt.", a.Value<bool>("Success") + "|" + a.Value<string>("ExceptionMessage")));
            // A refused request writes no absence application and marks no message as read.
            Assert.Equal("0|0", TimecardDatabase.Scalar("SELECT (SELECT count(*) FROM tblABSAPP) || '|' || (SELECT count(*) FROM tblPERSONMESSAGE WHERE ReadDate IS NOT NULL);"));
        }

        [DatabaseFact]
        public void GetAppData_SendsThePersonHerUserNameAndTheDomain()
        {
            // The Url in the answer is taken from this setting.
            TimecardDatabase.Sql("INSERT INTO tblSETTINGS (Key, StringValue) VALUES ('timecard.domain.name', 'https://timecard.example');");

            JObject answer = fixture.Post("GetAppData", "{" + Auth() + ",\"CardID\":4711}");

            Assert.True(answer.Value<bool>("Success"), answer.ToString());
            JObject data = answer.Value<JObject>("AppData");
            // The Username comes from the seed data for person 2, and the Url is exactly the
            // inserted domain value.
            Assert.Equal("emuster|https://timecard.example", data.Value<string>("Username") + "|" + data.Value<string>("Url"));
            Assert.Equal("Erika|Muster|4711|1001", string.Join("|", new[] { "FirstName", "Surename", "CardId", "WorkerNumber" }.Select(k => data["Person"].Value<string>(k))));
        }

        [DatabaseFact]
        public void GetAbsenceAccounts_WithoutALicensedPerson_SendsTheTerminalsAbsencesAndTheOthersDisabled()
        {
            // Absence 6 is linked only to subsystem 3, not to the 7 the terminal's bookings carry,
            // so it is expected below with AbsenceEnabled False.
            TimecardDatabase.Sql(@"INSERT INTO tblABSENCE (OrderNo, Token, RGB, Name, IsWorkingTime, eType, AnalysisRounding, AnalysisProject, AllowedAbsApp, AllowedAbsBooking, AllowedAbsManual,
    UsePauseRule, RoundingLastGo, OnlyCoreTime, PresenceAllowed, AlsoIllness, ReduceIllness, NotifyAbsBooking, AllowedSelf, UserRestrictions,
    WeightingType, isInAbsOverview, isInAbsOvrCol1, isInAbsOvrCol2, isInAbsOvrCol3)
VALUES (6, 'D', 255, 'Dienstgang', true, 1, false, false, true, true, true, false, false, false, false, false, false, false, true, false, 0, false, false, false, false);
INSERT INTO lltblABSENCE_SUBSYSTEMS (refAbsence, eSubSystem) VALUES (6, 3);");

            JObject answer = fixture.Post("GetAbsenceAccounts", "{" + Auth() + ",\"CardID\":4711}");

            Assert.True(answer.Value<bool>("Success"), answer.ToString());
            // Absences 1 to 5 come from the seed data and are enabled for the terminal, while 6 is
            // not; IsForApplication differs from absence to absence (Urlaub True, Krank False).
            Assert.Equal(new[] { "1|Urlaub|U|True|True", "2|Krank|K|True|False", "3|Betriebsausflug|BA|True|False", "4|Zeitausgleich|ZA|True|True", "5|Arzt|A|True|False", "6|Dienstgang|D|False|False" },
                answer["AbsenceAccounts"].Select(a => string.Join("|", new[] { "Id", "Name", "ShortName", "AbsenceEnabled", "IsForApplication" }.Select(k => a.Value<string>(k)))));
        }

        [DatabaseFact]
        public void GetProjectsAndActivitys_SendsTheReleasedActiveProjectsWithTheirActivities()
        {
            // Project 100 is active and on subsystem 7, 200 is inactive, and 300 is active but
            // only on subsystem 3, so only 100 is expected. Both operations are linked to project
            // 1, but only Montage is linked to subsystem 7.
            TimecardDatabase.Sql(@"INSERT INTO tblPROJECT (Number, Token, Name, ""create"", WorkingTimeDependent, Active, Deleted) VALUES
  (100, 'NB', 'Neubau', now(), true, true, false), (200, 'AB', 'Altbau', now(), true, false, false), (300, 'IN', 'Intern', now(), true, true, false);
INSERT INTO tblWORK_OPERATIONS (Number, Name, Active, Deleted) VALUES (10, 'Montage', true, false), (20, 'Planung', true, false);
INSERT INTO lltblPROJECT_WORK_OPERATIONS (refPROJECT, refWORK_OPERATIONS) VALUES (1, 1), (1, 2);
INSERT INTO lltblPROJECT_SUBSYSTEMS (refProject, eSubSystem) VALUES (1, 7), (2, 7), (3, 3);
INSERT INTO lltblWORKOPERATION_SUBSYSTEMS (refWorkoperation, eSubSystem) VALUES (1, 7);");

            // The body has no TimeStamp or Token, only the DeviceId and CardID, yet the job still
            // answers with Success.
            JObject answer = fixture.Post("GetProjectsAndActivitys", "{\"DeviceId\":\"T3-0001\",\"CardID\":4711}");

            Assert.True(answer.Value<bool>("Success"), answer.ToString());
            JToken project = answer["Projects"].Single();
            Assert.Equal("100|Neubau|NB", project.Value<string>("Number") + "|" + project.Value<string>("Name") + "|" + project.Value<string>("ShortName"));
            Assert.Equal("10|Montage", string.Join(",", project["Activities"].Select(a => a.Value<string>("Number") + "|" + a.Value<string>("Name"))));
        }

        [DatabaseFact]
        public void CreateProject_CreatesAnActiveProjectNumberedByItsId()
        {
            // The project table starts empty after the reset.
            JObject answer = fixture.Post("CreateProject", "{" + Auth() + ",\"CardID\":4711,\"Name\":\"Umbau\"}");

            Assert.True(answer.Value<bool>("Success"), answer.ToString());
            Assert.Equal("Umbau", answer["Project"].Value<string>("Name"));
            // The new project's Number equals its Id, which is 1 here; PostgreSQL returns booleans
            // as the text t and f.
            Assert.Equal("1|1|Umbau|t|t|f", string.Join("|", TimecardDatabase.Sql("SELECT Id, Number, Name, Active, WorkingTimeDependent, Deleted FROM tblPROJECT;").Single()));
        }
    }
}

/*
 * Runs the eAU Manager controller actions that read and write the eAU database and checks two
 * things: the JSON or view each action returns, and the rows it leaves, read back through psql.
 * Each action goes through Site.Run with a fresh session from EauDatabase.Client. The constructor
 * empties every table and restarts identities, so each test seeds only the rows it needs from the
 * SQL constants and can count on ids that start at 1. All tests share one EauDatabase through the
 * "eAU database" collection, so xUnit runs them one after another. The login tests go through one
 * HostedLogin kept in a static field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using Brabenia.TimeCard.Core.Totp;
using eAU_Entity.EntityFramework;
using eAU_Manager.Controllers;
using eAU_Manager.Models;
using eAUManager.Tests.Harness;
using TimeCard.Tests.Shared;
using Newtonsoft.Json.Linq;
using Xunit;

namespace eAUManager.Tests
{
    /// <summary>
    /// The actions that read and write the eAU database, each through its controller against the tests'
    /// own database behind the SQL Server stand-in; every test starts from empty tables.
    /// </summary>
    [Collection("eAU database")]
    public class DatabaseTests
    {
        /// <summary>
        /// The collection fixture, one database shared by every test in the collection, which is
        /// why the constructor has to clear it each time.
        /// </summary>
        private readonly EauDatabase db;

        public DatabaseTests(EauDatabase db)
        {
            this.db = db;
            // When the database can't be had, Unavailable holds the reason and every DatabaseFact
            // is skipped, so the truncate is left out rather than failing the constructor. RESTART
            // IDENTITY resets the serial columns so the ids the tests name (Id=1, Id=2,
            // personId=1) follow insert order; CASCADE also empties any table that references one
            // of these.
            if (TimeCardSqlServer.Unavailable == null)
                db.Sql(@"TRUNCATE lltblSICKLEAVE_REQUEST_ERRORLOG, tblEAU_RESPONSE, ltblSICKLEAVE_REQUEST, ltblSICKLEAVE_RESPONSE,
    ltblSICKLEAVE_RANGE, tblEAU_TRANSFER, tblEAU_REQUEST_BODY, tblEAU_REQUEST_HEADER, tblERRORLOG, tblFILESEQUENCENUMBER,
    tblHEALTH_INSURANCE, tblPERSON, tblPERSON_HISTORY_COMPANYNUMBER, tblPERSON_HISTORY_ENTRYDATE, tblPERSON_HISTORY_HEALTHINSURANCE,
    tblSETTINGS, tblSICKLEAVE, tblCONFIGURATION RESTART IDENTITY CASCADE;");
        }

        /// <summary>
        /// By default the action runs as an Ajax call with the anti-forgery token. Page actions
        /// pass ajax: false, and some form posts pass antiForgery: false.
        /// </summary>
        private Reply Run(Controller controller, string action, string query = null, string form = null, bool ajax = true, object id = null, bool antiForgery = true)
            => Site.Run(controller, action, query, form, db.Client(), ajax: ajax, id: id, antiForgery: antiForgery);

        private static JToken Json(Reply reply)
        {
            // Checked before the content type, so a test that ended on another page reports where
            // it went.
            Assert.True(reply.Redirect == null, "redirected to " + reply.Redirect);
            // Only JSON results get past here; a view or a redirect fails the test.
            Assert.Equal("application/json", reply.ContentType);
            return JToken.Parse(reply.Body);
        }

        /// <summary>
        /// For queries that return exactly one row. Single throws on zero or several rows, and [0]
        /// takes the first '|'-split field.
        /// </summary>
        private string Scalar(string sql) => db.Sql(sql).Single()[0];

        /// <summary>
        /// Two insurers. Their short names sort opposite to their insert order, and the first has a
        /// successor '1234' that is not eight digits like the other numbers.
        /// </summary>
        private const string Insurers = @"INSERT INTO tblHEALTH_INSURANCE (Name1, Kurzbezeichnung, BN, DAVBN, NachfolgeBN, Gueltig_ab) VALUES
    ('Techniker Krankenkasse', 'TK', '15027365', '10101010', '1234', '2020-01-01'),
    ('AOK Baden-Württemberg', 'AOK BW', '67450665', '10101010', '87654321', NULL);";

        /// <summary>
        /// Three persons in one company, ids 1 to 3 after the truncate. Only the first has a social
        /// security number, the third has HealthInsuranceBN '0', and P1 to P3 are the personal
        /// numbers the history tables link by.
        /// </summary>
        private const string Persons = @"INSERT INTO tblPERSON (Firstname, Surname, Birthday, Birthplace, DateOfEntry, LastSyncEAP, HealthInsuranceBN, CompanyNumber, PersonalNoAlpha, SocialSecurityNumber) VALUES
    ('Anna', 'Neumann', '1949-07-15', 'Kehl', '2020-01-01', '2024-06-01 10:00', '15027365', '15451439', 'P1', '15070649N106'),
    ('Bernd', 'Maier', '1970-03-08', 'Ulm', '2021-04-01', '2024-06-01 10:00', '67450665', '15451439', 'P2', NULL),
    ('Carla', 'Albers', '1988-11-30', 'Kiel', '2022-07-01', '2024-06-01 10:00', '0', '15451439', 'P3', NULL);";

        // ---- login

        private static int Key(string secret, DateTime moment) => int.Parse(new Totp(secret, "timeCard", 1, Digest.SHA256, 6).At(moment));

        /// <summary>
        /// The moment is written into SQL to the second (yyyy-MM-dd HH:mm:ss), so the key is
        /// computed from the same truncated value the site reads back; for example, 10:00:05.7
        /// becomes 10:00:05.
        /// </summary>
        private static DateTime UtcSecond()
        {
            DateTime now = DateTime.UtcNow;
            return new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
        }

        /// <summary>
        /// Created on the first login and reused by every later one, so all login tests share one
        /// application domain.
        /// </summary>
        private static HostedLogin hosted;

        /// <summary>Home/Index with the key: the view, the signed-in user (or null), ViewBag.Testkonsole.</summary>
        private string[] Login(int key)
        {
            if (hosted == null)
                hosted = HostedLogin.Create();
            // The key crosses into the other domain as its decimal text, so a key with leading
            // zeros is sent without them.
            return hosted.Login(db.Client().ConnectionString, key.ToString());
        }

        [DatabaseFact]
        public void TheKeyOfTheConfiguredMomentSignsEauIn()
        {
            DateTime moment = UtcSecond();
            // The stored timestamp is the same truncated moment the key is computed for, so both
            // sides agree on the second.
            db.Sql($"INSERT INTO tblCONFIGURATION (Key, StringValue, TimestampValue) VALUES ('Secret', 'JBSWY3DPEHPK3PXP', '{moment:yyyy-MM-dd HH:mm:ss}');");

            Assert.Equal(new[] { "Home/Index", "eau", "False" }, Login(Key("JBSWY3DPEHPK3PXP", moment)));
        }

        [DatabaseFact]
        public void AnotherKeyAStaleMomentAndAMissingSecretAreRefused()
        {
            DateTime moment = UtcSecond();
            db.Sql($"INSERT INTO tblCONFIGURATION (Key, StringValue, TimestampValue) VALUES ('Secret', 'JBSWY3DPEHPK3PXP', '{moment:yyyy-MM-dd HH:mm:ss}');");
            // Adding 1 modulo one million keeps the wrong key within six digits, so 999999 becomes
            // 0. A refusal gives the Unauthorized view, no signed-in user, and "" for the missing
            // ViewBag.Testkonsole, which is what Convert.ToString makes of null.
            Assert.Equal(new[] { "Home/Unauthorized", null, "" }, Login((Key("JBSWY3DPEHPK3PXP", moment) + 1) % 1000000));

            // The moment lies more than 30 s back: even its own key is refused.
            DateTime stale = moment.AddSeconds(-31);
            db.Sql($"UPDATE tblCONFIGURATION SET TimestampValue = '{stale:yyyy-MM-dd HH:mm:ss}' WHERE Key = 'Secret';");
            Assert.Equal(new[] { "Home/Unauthorized", null, "" }, Login(Key("JBSWY3DPEHPK3PXP", stale)));

            // With no Secret row, even a key for the current moment is refused.
            db.Sql("DELETE FROM tblCONFIGURATION;");
            Assert.Equal(new[] { "Home/Unauthorized", null, "" }, Login(Key("JBSWY3DPEHPK3PXP", moment)));
        }

        // ---- persons

        [DatabaseFact]
        public void PersonsPageListsTheInsurersByShortName()
        {
            db.Sql(Insurers);

            // The model arrives sorted by short name, the reverse of the insert order, so the sort
            // is really exercised.
            var model = Assert.IsType<List<HealthInsuranceView>>(Run(new PERSONController(), "Index", ajax: false).Model);

            Assert.Equal(new[] { "AOK BW", "TK" }, model.Select(m => m.Kurzbezeichnung));
            Assert.Equal(new[] { "67450665", "15027365" }, model.Select(m => m.Betriebsnummer));
        }

        [DatabaseFact]
        public void PersonsGridFiltersSortsAndPages()
        {
            db.Sql(Persons);

            // Of the three persons passing the company filter, skip=1 and take=1 on the surname
            // sort leave only the second one.
            JToken page = Json(Run(new PERSONController(), "GetPersons",
                "skip=1&take=1&requireTotalCount=true&sort=" + Uri.EscapeDataString("[{\"selector\":\"Surname\",\"desc\":false}]")
                + "&filter=" + Uri.EscapeDataString("[\"CompanyNumber\",\"=\",\"15451439\"]")));

            // totalCount counts every row that passes the filter, not only the page.
            Assert.Equal(3, (int)page["totalCount"]);
            JToken person = Assert.Single(page["data"]);
            Assert.Equal("Maier", (string)person["Surname"]);
            // The person was inserted without a Gender, and the grid still reports "X".
            Assert.Equal("X", (string)person["Gender"]);
        }

        [DatabaseFact]
        public void PersonDetailsOrAPlaceholder()
        {
            db.Sql(Persons);

            JToken anna = Json(Run(new PERSONController(), "GetDetails", "Id=1"));
            Assert.Equal("Neumann", (string)anna["Surname"]);
            Assert.Equal("15070649N106", (string)anna["SocialSecurityNumber"]);

            // An unknown Id returns an empty person with Id 0 and an empty surname, not null or an
            // error.
            JToken nobody = Json(Run(new PERSONController(), "GetDetails", "Id=99"));
            Assert.Equal(0, (int)nobody["Id"]);
            Assert.Equal("", (string)nobody["Surname"]);
        }

        /// <summary>
        /// A complete update form for person 2 that matches the seeded row. The update tests change
        /// one field at a time with Replace so that each outcome has one cause.
        /// </summary>
        private const string Maier = "Id=2&Firstname=Bernd&Surname=Maier&Birthday=1970-03-08&Birthplace=Ulm&DateOfEntry=2021-04-01&LastSyncEAP=2024-06-01T10:00:00&HealthInsuranceBN=67450665&CompanyNumber=15451439";

        [DatabaseFact]
        public void PersonUpdateSavesAfterEveryCheck()
        {
            db.Sql(Insurers + Persons);

            // Form decoding turns the '+' signs around the first name into spaces, and the social
            // security number is sent in lower case. The saved row shows the name trimmed and the
            // letter upper-cased; Gender, absent from the form, is stored as "X".
            JToken result = Json(Run(new PERSONController(), "Update", form: Maier.Replace("Firstname=Bernd", "Firstname=+Bernhard+") + "&SocialSecurityNumber=65170839j003"));

            Assert.Equal(0, (int)result["Code"]);
            Assert.Equal(2, (int)result["Id"]);
            Assert.Equal(new[] { "Bernhard", "65170839J003", "X", "" }, db.Sql("SELECT Firstname, SocialSecurityNumber, Gender, coalesce(Nationality, '') FROM tblPERSON WHERE Id = 2;").Single());
        }

        [DatabaseFact]
        public void PersonUpdateRefusesWithTheCodeOfTheFirstFailedCheckAndSavesNothing()
        {
            db.Sql(Insurers + Persons);
            int Code(string form) => (int)Json(Run(new PERSONController(), "Update", form: form))["Code"];

            // Each form breaks one rule and keeps the rest valid, so each expected code belongs to
            // that rule.
            Assert.Equal(11, Code(Maier.Replace("Id=2", "Id=99")));
            Assert.Equal(20, Code(Maier.Replace("Firstname=Bernd", "Firstname=B3rnd")));
            // A missing birthday yields the same code as a first name with a digit in it.
            Assert.Equal(20, Code(Maier.Replace("&Birthday=1970-03-08", "")));
            Assert.Equal(15, Code(Maier.Replace("&Birthplace=Ulm", "")));
            Assert.Equal(12, Code(Maier + "&SocialSecurityNumber=65170839J004"));
            // The company number is replaced by an insurer's Betriebsnummer from Insurers.
            Assert.Equal(14, Code(Maier.Replace("CompanyNumber=15451439", "CompanyNumber=15027365")));
            Assert.Equal(16, Code(Maier.Replace("HealthInsuranceBN=67450665", "HealthInsuranceBN=11111111")));
            // This number differs from the accepted company number only in its last digit.
            Assert.Equal(13, Code(Maier.Replace("CompanyNumber=15451439", "CompanyNumber=15451438")));
            // Privately insured ("0") needs no listed insurer and no birthplace.
            Assert.Equal(0, Code(Maier.Replace("HealthInsuranceBN=67450665", "HealthInsuranceBN=0").Replace("&Birthplace=Ulm", "")));

            // Only the last, accepted form was saved: the first name is still the seeded one,
            // while insurer "0" and the dropped birthplace were written.
            Assert.Equal(new[] { "Bernd", "0", "" }, db.Sql("SELECT Firstname, HealthInsuranceBN, coalesce(Birthplace, '') FROM tblPERSON WHERE Id = 2;").Single());
        }

        [DatabaseFact]
        public void PersonDeleteRemovesTheRow()
        {
            db.Sql(Persons);

            // Delete is posted as a plain form and ends in a redirect to the list instead of JSON.
            Reply reply = Run(new PERSONController(), "Delete", form: "id=2", ajax: false, antiForgery: false);

            Assert.Equal("/PERSON", reply.Redirect);
            // string_agg over the remaining ids shows that exactly rows 1 and 3 are left.
            Assert.Equal("1,3", Scalar("SELECT string_agg(Id::text, ',' ORDER BY Id) FROM tblPERSON;"));
        }

        /// <summary>
        /// The histories link by PersonalNoAlpha, not by person id. P1 has one entry period, one
        /// company period and two insurance periods. P2's entry period is there to show the filter
        /// by person, and insurer 99999999 is not among the seeded insurers.
        /// </summary>
        private const string Histories = @"
INSERT INTO tblPERSON_HISTORY_ENTRYDATE (DateOfEntry, DateOfTermination, PersonalNoAlpha) VALUES ('2010-01-01', '2015-12-31', 'P1'), ('2011-01-01', '2012-12-31', 'P2');
INSERT INTO tblPERSON_HISTORY_COMPANYNUMBER (CompanyNumber, DateTo, PersonalNoAlpha) VALUES ('15027365', '2019-12-31', 'P1');
INSERT INTO tblPERSON_HISTORY_HEALTHINSURANCE (HealthInsuranceBN, DateTo, PersonalNoAlpha) VALUES ('67450665', '2018-12-31', 'P1'), ('99999999', '2016-12-31', 'P1');";

        [DatabaseFact]
        public void PersonEntryAndCompanyHistoriesByPersonalNumber()
        {
            db.Sql(Persons + Histories);

            // Person 1 selects P1's rows; Single shows that P2's entry period is left out.
            JToken entry = Assert.Single(Json(Run(new PERSONController(), "GetEntrydateHistory", "personId=1")));
            Assert.Equal(new DateTime(2015, 12, 31), (DateTime)entry["Leaving"]);

            JToken company = Assert.Single(Json(Run(new PERSONController(), "GetCompanynumberHistory", "personId=1")));
            Assert.Equal("15027365", (string)company["CompanyNo"]);

            // An unknown person has no history.
            Assert.Empty(Json(Run(new PERSONController(), "GetEntrydateHistory", "personId=99")));
        }

        [DatabaseFact]
        public void PersonInsuranceHistoryNamesTheInsurerOrPrivate()
        {
            db.Sql(Insurers + Persons + Histories);

            JToken insurances = Json(Run(new PERSONController(), "GetHealthinsuranceHistory", "personId=1"));

            // The insurer listed in tblHEALTH_INSURANCE comes back with its short name and number.
            // The unlisted one is shown as "Privat versichert" with an empty number.
            Assert.Equal(new[] { "AOK BW", "Privat versichert" }, insurances.Select(i => (string)i["HealthInsuranceName"]));
            Assert.Equal(new[] { "67450665", "" }, insurances.Select(i => (string)i["Betriebsnummer"]));
        }

        // ---- health insurances

        [DatabaseFact]
        public void HealthInsurancePageShowsTheLastUpdate()
        {
            // Without a HealthInsuranceUpdate row, ViewBag.LastUpdate is the empty string.
            Assert.Equal("", (string)Run(new HealthInsuranceController(), "Index", ajax: false).ViewBag.LastUpdate);

            db.Sql("INSERT INTO tblCONFIGURATION (Key, TimestampValue) VALUES ('HealthInsuranceUpdate', '2024-03-05 06:07:08');");
            // The stored timestamp comes back day first with dots, as dd.MM.yyyy HH:mm:ss.
            Assert.Equal("05.03.2024 06:07:08", (string)Run(new HealthInsuranceController(), "Index", ajax: false).ViewBag.LastUpdate);
        }

        [DatabaseFact]
        public void HealthInsuranceGridBlanksSuccessorsThatAreNoBetriebsnummer()
        {
            db.Sql(Insurers);

            // Sorted by BN, the first row is the insurer whose successor "1234" the grid sends
            // blank.
            JToken page = Json(Run(new HealthInsuranceController(), "Get", "requireTotalCount=true&sort=" + Uri.EscapeDataString("[\"BN\"]")));

            Assert.Equal(2, (int)page["totalCount"]);
            Assert.Equal(new[] { "", "87654321" }, page["data"].Select(i => (string)i["NachfolgeBN"]));
            // The table still holds "1234", so the blanking happens only in the grid's output.
            Assert.Equal("1234", Scalar("SELECT NachfolgeBN FROM tblHEALTH_INSURANCE WHERE BN = '15027365';"));
        }

        [DatabaseFact]
        public void HealthInsuranceUpdateReportsTheMissingDakotaMasterData()
        {
            // No master data folder exists on the test machine, so AutoUpdate answers with the
            // message as a JSON string.
            string result = (string)Json(Run(new HealthInsuranceController(), "AutoUpdate"));

            Assert.StartsWith("Das Verzeichnis der Stammdaten von dakota wurde nicht gefunden", result);
        }

        // ---- eAU requests, responses, errors

        private const string Requests = @"INSERT INTO tblEAU_REQUEST_HEADER (Created, Absendernummer, Empfaengernummer, Datum_Erstellung, Dateifolgenummer) VALUES
    ('2024-06-01 10:00', '15451439', '15027365', '2024-06-01 10:00', '000007');
INSERT INTO tblEAU_REQUEST_BODY (Created, refREQUEST_HEADER, Absendernummer, Empfaengernummer, Datum_Erstellung, Aktenzeichen_Verursacher, MA_Familienname, MA_VSNR, MA_Geburtsdatum, AUAG) VALUES
    ('2024-06-01 10:00', 1, '15451439', '10101010', '2024-06-01 10:00', '15451439-000001', 'Neumann', '15070649N106', '1949-07-15', '2024-05-30'),
    ('2024-06-01 10:00', 1, '15451439', '10101010', '2024-06-01 10:00', '15451439-000002', 'Maier', NULL, '1970-03-08', '2024-05-31');";

        [DatabaseFact]
        public void RequestGridHasOneRowPerBodyWithItsHeader()
        {
            db.Sql(Requests);

            // One header with two bodies gives two rows, each body joined with its header.
            JToken page = Json(Run(new EAURequestController(), "Get", "requireTotalCount=true"));

            Assert.Equal(2, (int)page["totalCount"]);
            // Rows come in descending Id order.
            Assert.Equal(new[] { 2, 1 }, page["data"].Select(r => (int)r["Id"]));
            JToken first = page["data"][0];
            Assert.Equal("000007", (string)first["Dateifolgenummer"]);
            // BNAnnahmestelle is the header's Empfaengernummer, while BNKK on the next line is the
            // body's Empfaengernummer.
            Assert.Equal("15027365", (string)first["BNAnnahmestelle"]);
            Assert.Equal("10101010", (string)first["BNKK"]);
            Assert.Equal("Maier", (string)first["MANachname"]);
        }

        [DatabaseFact]
        public void ResponseGridNewestFirst()
        {
            db.Sql(@"INSERT INTO tblEAU_RESPONSE (Created, Datum_Erstellung, Dateifolgenummer, MA_Familienname, AU_ab_AG, AU_Kennzeichen) VALUES
    ('2024-06-02 10:00', '2024-06-02 09:00', '000031', 'Neumann', '2024-05-30', 4),
    ('2024-06-03 10:00', '2024-06-03 09:00', '000032', 'Maier', '2024-05-31', 1);");

            // The filter AU_Kennzeichen > 0 keeps both rows, and the later Created comes first.
            JToken page = Json(Run(new EAUResponseController(), "Get", "filter=" + Uri.EscapeDataString("[\"AU_Kennzeichen\",\">\",0]")));

            Assert.Equal(new[] { "000032", "000031" }, page["data"].Select(r => (string)r["Dateifolgenummer"]));
            Assert.Equal(4, (int)page["data"][1]["AU_Kennzeichen"]);
        }

        [DatabaseFact]
        public void ErrorGridNamesThePersonOfTheLinkedRequest()
        {
            // Only the first error is linked to a request, through lltblSICKLEAVE_REQUEST_ERRORLOG
            // and that request's personal number P1.
            db.Sql(Persons + @"
INSERT INTO tblSICKLEAVE (PersonalNoAlpha) VALUES ('P1');
INSERT INTO ltblSICKLEAVE_REQUEST (Begin, Created, refSickleave, PersonalNoAlpha) VALUES ('2024-05-30', '2024-06-01 10:00', 1, 'P1');
INSERT INTO tblERRORLOG (Description, ErrorDate) VALUES ('DXAU292 Geburtsort fehlt', '2024-06-01 10:00'), ('Datei nicht lesbar', '2024-06-02 10:00');
INSERT INTO lltblSICKLEAVE_REQUEST_ERRORLOG (refSICKLEAVE_REQUEST, refERRORLOG) VALUES (1, 1);");

            JToken page = Json(Run(new ErrorController(), "Get", ""));

            // The later error comes first and, having no linked request, shows "-"; the linked one
            // shows the first and last name of person P1.
            Assert.Equal(new[] { "-", "Anna Neumann" }, page["data"].Select(e => (string)e["Person"]));
            Assert.Equal("DXAU292 Geburtsort fehlt", (string)page["data"][1]["Description"]);
        }

        // ---- sick-leave requests

        private const string SickLeave = @"INSERT INTO tblSICKLEAVE (PersonalNoAlpha) VALUES ('P1');
INSERT INTO ltblSICKLEAVE_REQUEST (PersonalNo, Begin, Created, refSickleave, PersonalNoAlpha) VALUES (1, '2024-05-30', '2024-06-01 10:00', 1, 'P1');";

        [DatabaseFact]
        public void SickLeaveRequestGridShowsRequestAndLastResponseNumbers()
        {
            // Request 2 points to eAU request body 2, whose header supplies the file sequence
            // number and recipient, and it has one response. Request 1 has neither.
            db.Sql(Requests + SickLeave + @"
INSERT INTO ltblSICKLEAVE_REQUEST (Begin, Created, refSickleave, PersonalNoAlpha, refEAURequest) VALUES ('2024-05-31', '2024-06-01 10:00', 1, 'P1', 2);
INSERT INTO tblEAU_RESPONSE (Created, Datum_Erstellung, Dateifolgenummer, AU_ab_AG, refSickleave_Request) VALUES ('2024-06-02 10:00', '2024-06-02 09:00', '000031', '2024-05-31', 2);");

            JToken page = Json(Run(new SickleaveRequestController(), "GetSickleaveRequests", "sort=" + Uri.EscapeDataString("[\"Id\"]")));

            // The request number is the header's Dateifolgenummer and Empfaengernummer joined with
            // " / "; both numbers are null where no request or response is linked.
            Assert.Equal(new string[] { null, "000007 / 15027365" }, page["data"].Select(r => (string)r["RequestNo"]));
            Assert.Equal(new string[] { null, "000031" }, page["data"].Select(r => (string)r["LastResponseNo"]));
        }

        [DatabaseFact]
        public void SickLeaveRequestFormsShowTheRow()
        {
            db.Sql(SickLeave);

            // The three form actions read the same row, and each renders its own view with the
            // entity as its model.
            foreach (string action in new[] { "Details", "Edit", "Delete" })
            {
                Reply reply = Run(new SickleaveRequestController(), action, ajax: false, id: 1);
                Assert.Equal("SickleaveRequest/" + action, reply.View);
                Assert.Equal("P1", Assert.IsAssignableFrom<ltblSICKLEAVE_REQUEST>(reply.Model).PersonalNoAlpha);
            }
            // An unknown id gives 404 instead of a view.
            Assert.Equal(404, Run(new SickleaveRequestController(), "Details", ajax: false, id: 99).Status);
        }

        [DatabaseFact]
        public void SickLeaveRequestCreateEditDelete()
        {
            db.Sql(SickLeave);
            // refEAURequest and refStorno are sent empty.
            const string fields = "PersonalNo=4711&PersonalNoAlpha=P4711&Begin=2024-06-10&Created=2024-06-11T08:30:00&refSickleave=1&refEAURequest=&refStorno=";

            // After the truncate and the one seeded request, the created row gets Id 2.
            Reply created = Run(new SickleaveRequestController(), "Create", form: fields, ajax: false, antiForgery: false);
            Assert.Equal("/SickleaveRequest", created.Redirect);
            Assert.Equal(new[] { "2", "4711", "2024-06-10 00:00:00", "1" }, db.Sql("SELECT Id, PersonalNo, Begin, refSickleave FROM ltblSICKLEAVE_REQUEST WHERE PersonalNoAlpha = 'P4711';").Single());

            // Edit takes the row id both from the route and from the form.
            Reply edited = Run(new SickleaveRequestController(), "Edit", form: "Id=2&" + fields.Replace("Begin=2024-06-10", "Begin=2024-06-12"), ajax: false, id: 2, antiForgery: false);
            Assert.Equal("/SickleaveRequest", edited.Redirect);
            Assert.Equal(new[] { "2024-06-12 00:00:00", "P4711", "1" }, db.Sql("SELECT Begin, PersonalNoAlpha, refSickleave FROM ltblSICKLEAVE_REQUEST WHERE Id = 2;").Single());

            // The row is chosen by id: 2; the form field is not checked by the test.
            Reply deleted = Run(new SickleaveRequestController(), "Delete", form: "x=1", ajax: false, id: 2, antiForgery: false);
            Assert.Equal("/SickleaveRequest", deleted.Redirect);
            // Only the seeded request 1 remains.
            Assert.Equal("1", Scalar("SELECT string_agg(Id::text, ',') FROM ltblSICKLEAVE_REQUEST;"));
        }

        [DatabaseFact]
        public void SickLeaveRequestCreateWithoutItsSickLeaveShowsTheError()
        {
            // refSickleave=5 names no tblSICKLEAVE row. The action redirects to Home/Error with
            // the message in the query string, and nothing is inserted.
            Reply reply = Run(new SickleaveRequestController(), "Create", form: "PersonalNo=1&Begin=2024-06-10&Created=2024-06-11T08:30:00&refSickleave=5", ajax: false, antiForgery: false);

            Assert.StartsWith("/Home/Error?Error=", reply.Redirect);
            Assert.Equal("0", Scalar("SELECT count(*) FROM ltblSICKLEAVE_REQUEST;"));
        }

        // ---- settings

        [DatabaseFact]
        public void SettingsAreSeededOnceAndShown()
        {
            // On an empty table the first Get inserts the default settings row, with
            // MaxDaysBeforeToday 30 and the eAU_2_0 date.
            JToken first = Json(Run(new SETTINGSController(), "Get"));
            Assert.Equal(30, (int)first["MaxDaysBeforeToday"]);
            Assert.Equal(new DateTime(2025, 1, 1), (DateTime)first["eAU_2_0"]);
            // The second Get finds the row, so the count stays at one.
            Json(Run(new SETTINGSController(), "Get"));
            Assert.Equal("1", Scalar("SELECT count(*) FROM tblSETTINGS;"));

            var model = Assert.IsType<List<tblSETTING>>(Run(new SETTINGSController(), "Index", ajax: false).Model);
            Assert.Equal("eAU Einstellungen", (string)Run(new SETTINGSController(), "Index", ajax: false).ViewBag.PageName);
            Assert.Single(model);
        }

        /// <summary>
        /// A complete settings form for the company and its technical contact. FachGeschlecht is
        /// given without any other Fach field, which still passes.
        /// </summary>
        private const string Company = "BetriebsnrAbrechnung=15451439&BetriebName1=Muster+GmbH&BetriebPLZ=79098&BetriebOrt=Freiburg&BetriebStrasse=Hauptstr.&BetriebHausNr=1"
            + "&TechnGeschlecht=M&TechnName=Max+Admin&TechnTelefon=0761+1234&TechnEMail=it%40example.de&FachGeschlecht=X";

        [DatabaseFact]
        public void SettingsSaveAfterEveryCheck()
        {
            Json(Run(new SETTINGSController(), "Get"));

            // Set needs the row the Get above seeded.
            JToken result = Json(Run(new SETTINGSController(), "Set", form: Company));

            Assert.Equal(0, (int)result["Code"]);
            // Betriebsnummer is saved equal to BetriebsnrAbrechnung, though the form sends only
            // the latter. BetriebName2 and FachName, not sent, come back empty.
            Assert.Equal(new[] { "15451439", "15451439", "Muster GmbH", "", "it@example.de", "" },
                db.Sql("SELECT Betriebsnummer, BetriebsnrAbrechnung, BetriebName1, BetriebName2, TechnEMail, FachName FROM tblSETTINGS;").Single());
        }

        [DatabaseFact]
        public void SettingsRefuseWithTheCodeOfTheFirstFailedCheck()
        {
            db.Sql(Insurers);
            Json(Run(new SETTINGSController(), "Get"));
            int Code(string form) => (int)Json(Run(new SETTINGSController(), "Set", form: form))["Code"];

            // One field is broken at a time: an insurer's number, a number off in its last digit,
            // a missing postcode, a lower-case gender, and an e-mail without "@".
            Assert.Equal(16, Code(Company.Replace("BetriebsnrAbrechnung=15451439", "BetriebsnrAbrechnung=15027365")));
            Assert.Equal(21, Code(Company.Replace("BetriebsnrAbrechnung=15451439", "BetriebsnrAbrechnung=15451438")));
            Assert.Equal(11, Code(Company.Replace("&BetriebPLZ=79098", "")));
            Assert.Equal(30, Code(Company.Replace("TechnGeschlecht=M", "TechnGeschlecht=m")));
            Assert.Equal(43, Code(Company.Replace("it%40example.de", "it.example.de")));
            // A FachName alone gives one code; adding FachTelefon moves the refusal to the next
            // check, so the checks go field by field.
            Assert.Equal(51, Code(Company + "&FachName=Eva+Fach"));
            Assert.Equal(52, Code(Company + "&FachName=Eva+Fach&FachTelefon=0761"));

            // Concatenating with a null would print nothing, so "[]" shows that the seeded
            // Betriebsnummer is still the empty string after all the refusals.
            Assert.Equal("[]", Scalar("SELECT '[' || Betriebsnummer || ']' FROM tblSETTINGS;"));
        }

        // ---- file sequence numbers

        [DatabaseFact]
        public void FileSequenceNumbersListedShownAndSet()
        {
            db.Sql("INSERT INTO tblFILESEQUENCENUMBER (FilesequenceNumber, Acceptancepoint) VALUES (7, '15451439'), (3, '15027365');");

            // Acceptance points are listed in insert order.
            Assert.Equal(new[] { "15451439", "15027365" }, Json(Run(new FileSequenceController(), "GetFileSequence")).Select(f => (string)f["Acceptancepoint"]));
            Assert.Equal(7, (int)Json(Run(new FileSequenceController(), "GetDetails", "Id=1"))["FilesequenceNumber"]);
            // Unlike the person details, an unknown id here gives JSON null.
            Assert.Equal(JTokenType.Null, Json(Run(new FileSequenceController(), "GetDetails", "Id=9")).Type);

            // Update changes only the number. Acceptancepoint is sent as "ignored", and the stored
            // value stays.
            JToken set = Json(Run(new FileSequenceController(), "Update", form: "Id=2&FilesequenceNumber=42&Acceptancepoint=ignored"));
            Assert.Equal(new[] { 0, 2 }, new[] { (int)set["Code"], (int)set["Id"] });
            Assert.Equal(new[] { "42", "15027365" }, db.Sql("SELECT FilesequenceNumber, Acceptancepoint FROM tblFILESEQUENCENUMBER WHERE Id = 2;").Single());

            JToken missing = Json(Run(new FileSequenceController(), "Update", form: "Id=9&FilesequenceNumber=1"));
            // An unknown id is refused with the not-found code and Id 0.
            Assert.Equal(CodeNotFound, (int)missing["Code"]);
            Assert.Equal(0, (int)missing["Id"]);
        }

        /// <summary>
        /// Taken from the controller's error codes, so the test follows that constant.
        /// </summary>
        private const int CodeNotFound = eAU_Manager.CError.ResourceNotFound;

        // ---- test console

        [DatabaseFact]
        public void TestConsoleRunsTheRequestsAndTheReplies()
        {
            // Both console actions run against empty tables and answer with a fixed German message
            // as a JSON string.
            Assert.Equal("Die eAU Abfragen wurden erstellt", (string)Json(Run(new TestkonsoleController(), "GenerateRequest")));
            Assert.Equal("Die eAU Rückmeldungen wurden ausgewertet", (string)Json(Run(new TestkonsoleController(), "ReadResponse")));
        }
    }
}

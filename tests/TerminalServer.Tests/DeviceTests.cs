/*
 * Tests the TerminalServer's terminal endpoints through fixture.Post against the TIMECARD
 * database. When the database is available, each constructor resets it to TestData.Terminal. Tests
 * then add rows with TimecardDatabase.Sql, post a request carrying the fields from Auth(), and
 * check both the JSON answer and the rows stored. The "Registry" collection keeps these tests from
 * running in parallel with others in that collection. That matters because they share one
 * database, and the certificate test changes a process environment variable and the machine
 * certificate store.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Brabenia.TimeCard.TerminalServer.Controllers.Terminal;
using Microsoft.Web.Administration;
using Newtonsoft.Json.Linq;
using TerminalServer.Tests.Harness;
using Xunit;
using static TerminalServer.Tests.TerminalServerFixture;

namespace TerminalServer.Tests
{
    /// <summary>
    /// The paired terminal's own jobs against the tests' TIMECARD database: its heartbeat with the
    /// configuration and the queued commands, the signature every request carries, the door-access data,
    /// the access check of a card and the alarms it reports, the certificate it pins.
    /// </summary>
    [Collection("Registry")]
    public class DeviceTests
    {
        private readonly TerminalServerFixture fixture;

        public DeviceTests(TerminalServerFixture fixture)
        {
            this.fixture = fixture;
            // The reset happens only when the database can be had; otherwise the constructor
            // leaves it untouched.
            if (TimecardDatabase.Unavailable == null)
                TimecardDatabase.Reset(TestData.Terminal);
        }

        [DatabaseFact]
        public void IsOnline_SendsTheConfigurationAndHandsOverTheDueCommandsOnce()
        {
            // Adds a display line and two commands: one due a minute ago with the argument bytes
            // 0x0A 0x0B, one due only in an hour.
            TimecardDatabase.Sql(@"INSERT INTO tblDEVICE_DISPLAYLINE (refDevice, LineNo, TextLeft, TextRight) VALUES (1, 1, 'Willkommen', 'Firma');
INSERT INTO tblDEVICE_COMMAND (refDevice, ExecuteTime, Validation, Command, Arguments) VALUES
  (1, now() - interval '1 minute', '23:59:59', 2, '\x0a0b'),
  (1, now() + interval '1 hour', '23:59:59', -2, NULL);");

            JObject first = fixture.Post("IsOnline", "{" + Auth() + "}", appVersion: "2.0.0.0");
            // A second identical call shows whether the due command was handed over again.
            JObject second = fixture.Post("IsOnline", "{" + Auth() + "}", appVersion: "2.0.0.0");

            Assert.True(first.Value<bool>("Success"), first.ToString());
            JObject config = first.Value<JObject>("config");
            Assert.Equal("Willkommen", config.Value<string>("line1"));
            Assert.Equal("Firma", config.Value<string>("line2"));
            Assert.Equal("5000", config.Value<string>("pollingInterval"));
            Assert.Equal("03:30", config.Value<string>("restartTime"));
            // "comandos" is the key the server answers with; exactly one command is due.
            JToken command = first["comandos"].Single();
            Assert.Equal(2, command.Value<int>("Command"));
            // The argument bytes 0x0A 0x0B, Base64-encoded, give "Cgs=".
            Assert.Equal("Cgs=", command.Value<string>("Parameter"));
            // The command is handed over once; the one not yet due stays queued.
            Assert.Empty(second["comandos"]);
            // Only the command not yet due (-2) is left in the table.
            Assert.Equal("-2", TimecardDatabase.Scalar("SELECT string_agg(Command::text, ',') FROM tblDEVICE_COMMAND;"));
            // The firmware version of the header and the moment are stored.
            Assert.Equal("2.0.0.0|t", string.Join("|", TimecardDatabase.Sql("SELECT Version, LastOnlineTimeStamp > now() - interval '1 minute' FROM tblDEVICE;").Single()));
        }

        [DatabaseFact]
        public void Signature_IsRefusedForAnotherPinAnUnknownTerminalAndAnInactiveOne()
        {
            // The three refusals: a wrong PIN, an unknown serial number, and then the known
            // terminal after every device row was deactivated.
            JObject wrongPin = fixture.Post("IsOnline", "{" + Auth(pin: "0000") + "}");
            JObject unknown = fixture.Post("IsOnline", "{" + Auth("T3-9999") + "}");
            TimecardDatabase.Sql("UPDATE tblDEVICE SET Active = false;");
            JObject inactive = fixture.Post("IsOnline", "{" + Auth() + "}");

            Assert.False(wrongPin.Value<bool>("Success"));
            Assert.Equal("Das Terminal ist nicht mit dem Server gekoppelt.", wrongPin.Value<string>("ExceptionMessage"));
            Assert.False(unknown.Value<bool>("Success"));
            Assert.Equal("Das Terminal ist dem Server nicht bekannt.", unknown.Value<string>("ExceptionMessage"));
            Assert.False(inactive.Value<bool>("Success"));
            // The inactive terminal is refused without any message.
            Assert.Null(inactive.Value<string>("ExceptionMessage"));
        }

        [DatabaseFact]
        public void GetAccessData_SendsThePersonsKeysTheLockedKeysAndTheLockTimes()
        {
            // On top of the access point, adds a lock-time permission that forbids access from
            // 22:00 to 23:00 every weekday (mask 127), links it to access 1, and stores door
            // settings for device 1.
            TimecardDatabase.Sql(TestData.AccessPoint + @"
INSERT INTO tblAC_PERMISSION (Name, ""from"", ""to"", Allowed, Begin, Iteration, WeekDayMask, eTimeIntervalType) VALUES ('Betriebsruhe', '22:00', '23:00', false, '2024-01-01', 0, 127, 2);
INSERT INTO lltblAC_ACCESS_AC_PERMISSION (refAC_ACCESS, refAC_PERMISSION) VALUES (1, 2);
INSERT INTO tblDEVICE_AC_SETTINGS (refDevice, DoorSensorOpenTime, Relais1, Relais2, VCCGND) VALUES (1, 12, 3, 4, false);");

            JObject answer = fixture.Post("GetAccessData", "{" + Auth() + "}");

            Assert.True(answer.Value<bool>("Success"), answer.ToString());
            JObject data = answer.Value<JObject>("AccessData");
            JToken person = data["AccessPersons"].Single();
            Assert.Equal("4711", person.Value<string>("accesskey"));
            Assert.Equal("Muster", person.Value<string>("Surname"));
            Assert.Equal(127, person.Value<int>("WeekDayMask"));
            Assert.Equal(new[] { "4712" }, data["LockedKeys"].Values<string>());
            Assert.Equal("Betriebsruhe", data["Locktimes"].Single().Value<string>("Name"));
            // Relay times 3 and 4 and the open time 12 come from the tblDEVICE_AC_SETTINGS row
            // inserted above.
            Assert.Equal(new[] { 3, 4, 12, 1 }, new[] { data.Value<int>("R1Time"), data.Value<int>("R2Time"), data.Value<int>("OpenTime"), data.Value<int>("OpenTimeFlag") });
            // No valid licence: the data hold for 31 days.
            Assert.InRange(data.Value<DateTime>("MaxValidDate"), DateTime.Now.AddDays(30.9), DateTime.Now.AddDays(31.1));
        }

        [DatabaseFact]
        public void GetAccessData_AndIsAccessAllowed_NeedAnAccessPointOfTheTerminal()
        {
            // Without TestData.AccessPoint the terminal has no access point, and each endpoint
            // fails with its own message.
            JObject data = fixture.Post("GetAccessData", "{" + Auth() + "}");
            JObject access = fixture.Post("IsAccessAllowed", "{" + Auth() + ",\"CardID\":4711}");

            Assert.False(data.Value<bool>("Success"));
            Assert.Equal("No Access has been declared for this terminal", data.Value<string>("ExceptionMessage"));
            Assert.False(access.Value<bool>("Success"));
            Assert.Equal("No access for terminal configured", access.Value<string>("ExceptionMessage"));
        }

        [DatabaseFact]
        public void IsAccessAllowed_LetsAValidCardPassAndStoresEachAttempt()
        {
            TimecardDatabase.Sql(TestData.AccessPoint);

            JObject valid = fixture.Post("IsAccessAllowed", "{" + Auth() + ",\"CardID\":4711}");
            JObject locked = fixture.Post("IsAccessAllowed", "{" + Auth() + ",\"CardID\":4712}");
            JObject unknown = fixture.Post("IsAccessAllowed", "{" + Auth() + ",\"CardID\":4713}");

            // ErrorCode carries the card number in each answer; only 4711 passes, while the locked
            // 4712 and the unknown 4713 fail.
            Assert.Equal("True|4711", valid.Value<bool>("Success") + "|" + valid.Value<int>("ErrorCode"));
            Assert.Equal("False|4712", locked.Value<bool>("Success") + "|" + locked.Value<int>("ErrorCode"));
            Assert.Equal("False|4713", unknown.Value<bool>("Success") + "|" + unknown.Value<int>("ErrorCode"));
            // Each attempt is an access booking with its reason: 0 passed, 2 key locked, 3 unknown key.
            Assert.Equal("4711:0:2,4712:2:2,4713:3:-1", TimecardDatabase.Scalar("SELECT string_agg(AccessKey || ':' || eReason || ':' || refPerson, ',' ORDER BY Id) FROM tblAC_BOOKING;"));
        }

        [DatabaseFact]
        public void RequestAlertBooking_StoresTheAlertAndRaisesEachTypesAlarmButNoneForAnAllowedOne()
        {
            TimecardDatabase.Sql(TestData.AccessPoint);

            // allowed, allowed for the time being, internal alarm, shutter closed, user alarm
            JObject[] answers = new[] { "60,4711", "61,4711", "62,-1", "63,-1", "64,4711" }.Select(a => a.Split(','))
                .Select(a => fixture.Post("RequestAlertBooking", "{\"Alert\":" + a[0] + ",\"Authentication\":{" + Auth() + ",\"CardID\":" + a[1] + "}}")).ToArray();

            // Every alert is answered with success, whatever its type.
            Assert.All(answers, a => Assert.True(a.Value<bool>("Success"), a.ToString()));
            // Each alert is stored with its card, the alert number as reason and the person; the
            // two internal alerts use card -1 and have no person.
            Assert.Equal("4711:60:2,4711:61:2,-1:62:,-1:63:,4711:64:2", TimecardDatabase.Scalar("SELECT string_agg(AccessKey || ':' || eReason || ':' || coalesce(refPerson::text, ''), ',' ORDER BY Id) FROM tblAC_BOOKING;"));
            // Three alerts of one card are no refused attempts.
            Assert.Equal(new[] { "Zutrittskontrolle: Interner Alarm des Terminals|", "Zutrittskontrolle: Verschluss geschlossen|",
                                 "Zutrittskontrolle: Benutzeralarm: Zutritt verweigert|2" },
                TimecardDatabase.Sql("SELECT Subject, refStatePerson FROM tblAPPLICATIONMESSAGE ORDER BY Id;").Select(r => r[0] + "|" + r[1]));
        }

        [DatabaseFact]
        public void RequestAlertBooking_OfATerminalWithoutAccessPoint_StoresNothing()
        {
            // Without an access point the alert is still answered with success.
            JObject answer = fixture.Post("RequestAlertBooking", "{\"Alert\":64,\"Authentication\":{" + Auth() + ",\"CardID\":4711}}");

            Assert.True(answer.Value<bool>("Success"), answer.ToString());
            // Scalar returns the count as text, so it is compared with "0".
            Assert.Equal("0", TimecardDatabase.Scalar("SELECT count(*) FROM tblAC_BOOKING;"));
        }

        /// <summary>
        /// GetCertificate: the certificate of the https binding of the IIS site "TerminalServer" (through
        /// the IIS configuration stand-in), from the machine's store, with its thumbprint encrypted with
        /// the terminal's PIN; a terminal without PIN gets none.
        /// </summary>
        [DatabaseFact]
        public void GetCertificate_SendsTheSitesCertificateWithItsThumbprintEncryptedByThePin()
        {
            // The IIS configuration is read from this folder through IIS_CONFIG_DIR, so the site
            // below exists only for this test.
            string folder = Path.Combine(Path.GetTempPath(), "iis-" + Guid.NewGuid().ToString("N"));
            X509Certificate2 certificate = PairingRulesTests.SelfSigned();
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            // The certificate goes into the machine's personal store, from which the server looks
            // it up by the hash in the binding.
            store.Add(certificate);
            Environment.SetEnvironmentVariable("IIS_CONFIG_DIR", folder);
            try
            {
                using (var manager = new ServerManager())
                {
                    // Binds the site's https port to the certificate by its hash.
                    manager.Sites.Add("TerminalServer", "*:8443:", "/srv/TerminalServer", certificate.GetCertHash(), "My", SslFlags.None);
                    manager.CommitChanges();
                }
                // Adds a second terminal, T3-0003, that is not initialized and has no PIN, to test
                // the refusal.
                TimecardDatabase.Sql("INSERT INTO tblDEVICE (eType, eInterface, Name, MaxInterruptionTimeInSec, PoolingTimeInSec, Active, Deleted) VALUES (1, 4, 'Neu', 10, 3, true, false);" +
                                     "INSERT INTO tblDEVICE_TSERVER (refDevice, Initialized, Restart, SerialNumber) VALUES (2, false, '00:00', 'T3-0003');");

                JObject answer = fixture.Post("GetCertificate", "{\"DeviceId\":\"T3-0001\"}");
                JObject withoutPin = fixture.Post("GetCertificate", "{\"DeviceId\":\"T3-0003\"}", "T3-0003");

                Assert.True(answer.Value<bool>("Success"), answer.ToString());
                Assert.Equal(certificate.RawData, Convert.FromBase64String(answer.Value<string>("base64Cert")));
                // The encrypted signature is decrypted with the UTF-8 bytes of the paired
                // terminal's PIN.
                byte[] thumb = AES.BCDecryptsTATIC(Convert.FromBase64String(answer.Value<string>("certSignature")), Encoding.UTF8.GetBytes(TestData.Pin));
                // Only the first 20 bytes are compared, since GetCertHash is the 20-byte SHA-1
                // hash.
                Assert.Equal(certificate.GetCertHash(), thumb.Take(20));
                Assert.False(withoutPin.Value<bool>("Success"));
                Assert.Equal("Terminal not found or initialized", withoutPin.Value<string>("ExceptionMessage"));
            }
            finally
            {
                // Runs even when an assertion fails, so the environment variable, the store entry
                // and the folder do not leak into other tests.
                Environment.SetEnvironmentVariable("IIS_CONFIG_DIR", null);
                store.Remove(certificate);
                store.Close();
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}

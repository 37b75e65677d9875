using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using TerminalServer.Tests.Harness;
using Xunit;
using static TerminalServer.Tests.TerminalServerFixture;

namespace TerminalServer.Tests
{
    /// <summary>
    /// The jobs that take the terminal's address from the host, played against the site as the README
    /// starts it (HostedSite: the xsp4 stand-in, the tests' TIMECARD database): the site's start, the
    /// pairing of an unknown terminal (it asks for a challenge and is registered, the administrator sets
    /// its PIN in the web client, here in the database, the terminal answers the challenge encrypted with
    /// the PIN), and the firmware update's state, which is kept by the terminal's address.
    /// </summary>
    [Collection("Registry")]
    public class HostedSiteTests : IClassFixture<HostedSite>
    {
        private readonly HostedSite site;

        public HostedSiteTests(HostedSite site)
        {
            this.site = site;
            if (HostedSite.Unavailable == null)
                TimecardDatabase.Reset(TestData.Terminal);
        }

        private JObject Post(string action, string json, string terminalId = TestData.Serial, string userAgent = "Terminal3", string appVersion = "1.2.3.4") =>
            TerminalServerFixture.Post(site.Client, action, json, terminalId, userAgent, appVersion);

        [HostedFact]
        public void StartUp_WritesTheRunningStateAndTheSiteAnswersTheTerminal()
        {
            HttpResponseMessage version = site.Client.SendAsync(TerminalRequest(HttpMethod.Get, "Version")).Result;

            // Running, written at the start.
            Assert.Equal("true|true", site.RunningStateAtStart);
            Assert.Equal(HttpStatusCode.OK, version.StatusCode);
            Assert.Equal("\"" + TcCore.utils.Versioning.Version + "\"", version.Content.ReadAsStringAsync().Result);
            Assert.Equal("Terminal3", version.Headers.GetValues("UserAgent").Single());
        }

        private string Answer(string challenge, string pin) =>
            Convert.ToBase64String(PairingRulesTests.TerminalEncrypt(Convert.FromBase64String(challenge), pin));

        [HostedFact]
        public void Pairing_RegistersTheTerminalAndPairsItWithThePinTheAdministratorSets()
        {
            JObject challenge = Post("RequestChallenge", "{\"DeviceId\":\"T3-0002\"}", "T3-0002", appVersion: "1.0.0.7");
            string bytes = challenge.Value<string>("Challenge");
            JObject withoutPin = Post("InitializingRequest", $"{{\"DeviceId\":\"T3-0002\",\"ChallengeBytes\":\"{Answer(bytes, "2468")}\"}}", "T3-0002");
            TimecardDatabase.Sql("UPDATE tblDEVICE_TSERVER SET PIN = '2468' WHERE SerialNumber = 'T3-0002';");
            JObject otherPin = Post("InitializingRequest", $"{{\"DeviceId\":\"T3-0002\",\"ChallengeBytes\":\"{Answer(bytes, "1357")}\"}}", "T3-0002");
            JObject paired = Post("InitializingRequest", $"{{\"DeviceId\":\"T3-0002\",\"ChallengeBytes\":\"{Answer(bytes, "2468")}\"}}", "T3-0002");
            JObject again = Post("RequestChallenge", "{\"DeviceId\":\"T3-0002\"}", "T3-0002");
            JObject heartbeat = Post("IsOnline", "{" + Auth("T3-0002", "2468") + "}", "T3-0002", appVersion: "1.0.0.7");

            Assert.True(challenge.Value<bool>("Success"), challenge.ToString());
            Assert.Equal(16, Convert.FromBase64String(bytes).Length);
            // The unknown terminal is registered as a Terminal 3 with the firmware of its header.
            string[] device = TimecardDatabase.Sql(@"SELECT d.eType, d.Name, d.Version, d.Active, t.Bondingmaterial, t.Ip, t.Initialized
  FROM tblDEVICE d JOIN tblDEVICE_TSERVER t ON t.refDevice = d.Id WHERE t.SerialNumber = 'T3-0002';").Single();
            Assert.Equal(new[] { "1", "Terminal 3", "1.0.0.7", "t", bytes, "127.0.0.1", "t" }, device);
            Assert.Equal(200072, withoutPin.Value<int>("ErrorCode"));
            Assert.Equal(200073, otherPin.Value<int>("ErrorCode"));
            Assert.True(paired.Value<bool>("Success"), paired.ToString());
            string password = paired["ConfigData"].Value<string>("adminPassword");
            Assert.Equal(16, password.Length);
            Assert.Equal("Terminal 3", paired["ConfigData"].Value<string>("domainName"));
            Assert.Equal(password, TimecardDatabase.Scalar("SELECT Password FROM tblDEVICE_TSERVER WHERE SerialNumber = 'T3-0002';"));
            // A paired terminal gets no new challenge; it signs its requests with the PIN.
            Assert.Equal("200011|INITIALIZED", again.Value<int>("ErrorCode") + "|" + again.Value<string>("ExceptionMessage"));
            Assert.True(heartbeat.Value<bool>("Success"), heartbeat.ToString());
        }

        [HostedFact]
        public void TerminalApp_IsRegisteredWithoutDeviceLicence_AndItsBookingsAreRefused()
        {
            JObject challenge = Post("RequestChallenge", "{\"DeviceId\":\"APP-1\"}", "APP-1", "TerminalApp");
            TimecardDatabase.Sql("UPDATE tblDEVICE_TSERVER SET PIN = '2468', Initialized = true WHERE SerialNumber = 'APP-1';");
            JObject come = Post("RequestComeBooking", "{\"Authentication\":{" + Auth("APP-1", "2468") + ",\"CardID\":4711}}", "APP-1", "TerminalApp");

            Assert.True(challenge.Value<bool>("Success"), challenge.ToString());
            Assert.Equal("10|TerminalApp|f", string.Join("|", TimecardDatabase.Sql(@"SELECT d.eType, d.Name, l.Licensed FROM tblDEVICE d
  JOIN tblDEVICE_TSERVER t ON t.refDevice = d.Id JOIN tblDEVICE_LICENSING l ON l.refDevice = d.Id WHERE t.SerialNumber = 'APP-1';").Single()));
            Assert.False(come.Value<bool>("Success"));
            Assert.Equal("Für dieses Terminal wurde keine Lizenz hinterlegt. Bitte melden Sie sich bei Ihrem Administrator.", come.Value<string>("ExceptionMessage"));
            Assert.Equal("0|0", TimecardDatabase.Scalar("SELECT (SELECT count(*) FROM tblBOOKING) || '|' || (SELECT count(*) FROM tblSHADOW_BOOKING);"));
        }

        /// <summary>
        /// The firmware update of the terminal at this address (tblSCHEDULEDUPDATES by IP address): the states
        /// it reports, the download, and the heartbeat of the new firmware; the end states are access bookings
        /// of its access point (37 done, 38 failed).
        /// </summary>
        [HostedFact]
        public void UpdateState_FollowsTheTerminalAtItsAddress()
        {
            TimecardDatabase.Sql(TestData.AccessPoint + "INSERT INTO tblSCHEDULEDUPDATES (IPAddress, refDevice, StartedAt, eState) VALUES ('127.0.0.1', 1, now() - interval '1 hour', 0);");
            string State() => TimecardDatabase.Scalar("SELECT eState || '|' || coalesce(Errortext, '') FROM tblSCHEDULEDUPDATES;");

            site.Client.SendAsync(TerminalRequest(HttpMethod.Get, "DownloadUpdate")).Result.Dispose();
            string downloading = State();
            JObject install = Post("SetUpdateState", "{\"updateState\":2,\"errorMessage\":\"\"}");
            string installing = State();
            JObject failed = Post("SetUpdateState", "{\"updateState\":3,\"errorMessage\":\"Speicher voll\"}");
            string failure = State();
            JObject sameVersion = Post("IsOnline", "{" + Auth() + "}");
            string afterSameVersion = State();
            JObject newVersion = Post("IsOnline", "{" + Auth() + "}", appVersion: "1.2.4.0");

            Assert.Equal("6|", downloading);
            Assert.True(install.Value<bool>("Success"));
            Assert.Equal("2|", installing);
            Assert.True(failed.Value<bool>("Success"));
            Assert.Equal("3|Speicher voll", failure);
            Assert.Equal("-1:38", TimecardDatabase.Scalar("SELECT string_agg(AccessKey || ':' || eReason, ',') FROM tblAC_BOOKING;"));
            // The heartbeat completes the update only when the terminal comes back with a newer firmware.
            Assert.True(sameVersion.Value<bool>("Success"), sameVersion.ToString());
            Assert.Equal("3|Speicher voll", afterSameVersion);
            Assert.True(newVersion.Value<bool>("Success"), newVersion.ToString());
            Assert.Equal("5|", State());
            Assert.Equal("127.0.0.1|1.2.4.0", string.Join("|", TimecardDatabase.Sql("SELECT t.Ip, d.Version FROM tblDEVICE_TSERVER t JOIN tblDEVICE d ON d.Id = t.refDevice WHERE t.SerialNumber = 'T3-0001';").Single()));
        }
    }
}

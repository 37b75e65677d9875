/*
 * Drives the TerminalServer's HardwareTerminal actions through the shared fixture's HttpClient,
 * building most requests with TerminalServerFixture.TerminalRequest and checking status codes,
 * headers, JSON bodies and files on disk. The upload and download tests work in the fixture's
 * LogFolder, UpdateFolder and Folder, so they rely on the fixture's folders. The Registry
 * collection keeps xUnit from running these tests in parallel with other classes in that
 * collection. The offline-time test calls RequestData.GetDateTime directly with the controller's
 * dateFormatter and needs no HTTP at all.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Brabenia.TimeCard.TcTerminalServer.Data;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TerminalServer.Tests
{
    /// <summary>
    /// The actions of api/HardwareTerminal/{action} that do their job without the database: the
    /// version, the CORS preflight, the log upload, the firmware download, and the reading of the
    /// terminal's offline time.
    /// </summary>
    [Collection("Registry")]
    public class HardwareTerminalControllerTests
    {
        /// <summary>
        /// Injected by xUnit as the Registry collection's fixture; its Client and folders are the
        /// only state these tests touch.
        /// </summary>
        private readonly TerminalServerFixture fixture;

        public HardwareTerminalControllerTests(TerminalServerFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Blocks on Result so each test stays synchronous, and returns the response unchecked so a
        /// test can inspect failures as well as successes.
        /// </summary>
        private HttpResponseMessage Send(HttpRequestMessage request) => fixture.Client.SendAsync(request).Result;

        private static HttpContent Json(string json) => new StringContent(json, Encoding.UTF8, "application/json");

        [Fact]
        public void VersionAndIsReachable_AnswerAsJsonWithTheServerHeaders()
        {
            HttpResponseMessage version = Send(TerminalServerFixture.TerminalRequest(HttpMethod.Get, "Version"));
            Assert.Equal(HttpStatusCode.OK, version.StatusCode);
            Assert.Equal("application/json", version.Content.Headers.ContentType.MediaType);
            // The body is a JSON string, so parsing it as a token strips the quotes before the
            // comparison with Versioning.Version.
            Assert.Equal(TcCore.utils.Versioning.Version, JToken.Parse(version.Content.ReadAsStringAsync().Result).Value<string>());
            Assert.Equal("1.0.0.0", version.Headers.GetValues("ServerVersion").Single());
            Assert.Equal("Terminal3", version.Headers.GetValues("UserAgent").Single());
            // ParseExact throws a FormatException when ServerDateTime is not in day-first form
            // with milliseconds, and that exception fails the test without an Assert.
            DateTime.ParseExact(version.Headers.GetValues("ServerDateTime").Single(), "dd.MM.yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);

            HttpResponseMessage reachable = Send(TerminalServerFixture.TerminalRequest(HttpMethod.Get, "IsReachable"));
            // The expected text is compared exactly, trailing space included.
            Assert.Equal("TerminalServer is reachable ", JToken.Parse(reachable.Content.ReadAsStringAsync().Result).Value<string>());
        }

        [Fact]
        public void CorsPreflight_IsAnsweredForAnyOrigin()
        {
            // Built by hand rather than through TerminalRequest, so the request carries only the
            // preflight headers and an Origin.
            var request = new HttpRequestMessage(HttpMethod.Options, "api/HardwareTerminal/IsOnline");
            request.Headers.Add("Origin", "http://terminal.example");
            request.Headers.Add("Access-Control-Request-Method", "POST");
            request.Headers.Add("Access-Control-Request-Headers", "content-type,terminalid");

            HttpResponseMessage response = Send(request);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
            Assert.Equal("POST", response.Headers.GetValues("Access-Control-Allow-Methods").Single());
        }

        [Fact]
        public void SendLogFiles_StoresTheBodyInTheTerminalsFolder()
        {
            // Only the exact bytes matter: the stored file must match them byte for byte.
            byte[] zip = { 0x50, 0x4B, 0x03, 0x04, 1, 2, 3 };
            HttpResponseMessage response = Send(TerminalServerFixture.TerminalRequest(HttpMethod.Post, "SendLogFiles", "T3-LOGS", new ByteArrayContent(zip)));

            Assert.True(JObject.Parse(response.Content.ReadAsStringAsync().Result).Value<bool>("Success"));
            // The search is recursive because the file may sit in a subfolder below the terminal's
            // folder, and Assert.Single then demands exactly one copy.
            string[] stored = Directory.GetFiles(Path.Combine(fixture.LogFolder, "TerminalLogs", "T3-LOGS"), "currentLogs.zip", SearchOption.AllDirectories);
            Assert.Single(stored);
            Assert.Equal(zip, File.ReadAllBytes(stored[0]));
        }

        [Fact]
        public void SendLogFiles_RefusesATerminalIdThatLeavesTheLogFolder()
        {
            // A terminal id with parent segments: the answer must report failure, name the id, and
            // leave no folder at fixture.Folder/escaped.
            HttpResponseMessage response = Send(TerminalServerFixture.TerminalRequest(HttpMethod.Post, "SendLogFiles", "../../escaped", new ByteArrayContent(new byte[] { 1 })));

            JObject answer = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            Assert.False(answer.Value<bool>("Success"));
            Assert.Contains("../../escaped", answer.Value<string>("ExceptionMessage"));
            Assert.False(Directory.Exists(Path.Combine(fixture.Folder, "escaped")));
        }

        [Fact]
        public void DownloadUpdate_ServesTheTerminalPackageAsAttachment()
        {
            // The package has to exist at UpdateFolder/Terminal/appx.zip before the request, since
            // the action serves that file as the attachment.
            string folder = Path.Combine(fixture.UpdateFolder, "Terminal");
            Directory.CreateDirectory(folder);
            byte[] package = Encoding.ASCII.GetBytes("appx package");
            File.WriteAllBytes(Path.Combine(folder, "appx.zip"), package);

            HttpResponseMessage response = Send(TerminalServerFixture.TerminalRequest(HttpMethod.Get, "DownloadUpdate"));

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("appx.zip", response.Content.Headers.ContentDisposition.FileName);
            Assert.Equal("application/octet-stream", response.Content.Headers.ContentType.MediaType);
            Assert.Equal(package, response.Content.ReadAsByteArrayAsync().Result);
        }

        [Fact]
        public void OfflineTime_IsReadInTheTerminalsForms()
        {
            string format = Brabenia.TimeCard.TerminalServer.Controllers.Terminal.HardwareTerminalController.dateFormatter;
            var dotted = new RequestData { AlternativeTime = "24.12.2024 17:05:09.123" };
            var coloned = new RequestData { AlternativeTime = "24.12.2024 17:05:09:456" };

            // The dotted and the coloned millisecond forms must both parse, each through one of
            // the two formats passed in; for example, "24.12.2024 17:05:09:456" gives 456 ms.
            Assert.Equal(new DateTime(2024, 12, 24, 17, 5, 9, 123), dotted.GetDateTime(format, "dd.MM.yyyy HH:mm:ss:fff").Value.DateTime);
            Assert.Equal(new DateTime(2024, 12, 24, 17, 5, 9, 456), coloned.GetDateTime(format, "dd.MM.yyyy HH:mm:ss:fff").Value.DateTime);
            // With no AlternativeTime set, GetDateTime gives null instead of throwing.
            Assert.Null(new RequestData().GetDateTime(format, "dd.MM.yyyy HH:mm:ss:fff"));
            // Text that fits neither format throws a FormatException or a subtype of it, instead
            // of giving null.
            Assert.ThrowsAny<FormatException>(() => new RequestData { AlternativeTime = "gestern" }.GetDateTime(format, "dd.MM.yyyy HH:mm:ss:fff"));
        }
    }
}

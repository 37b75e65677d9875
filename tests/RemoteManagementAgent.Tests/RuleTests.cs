/*
 * Checks the rules the jobs depend on by calling the agent's classes directly. These are
 * HttpClientFactory's login and token renewal against the in-process backend, Persistence's
 * encrypted credential files, and Startup.CheckLicense on missing, unsigned and forged licences.
 * They also cover UpdateService's private download and update steps, reached by reflection. Each
 * test starts from a reset agent folder, while the backend and its data directory are shared by
 * the class, so login counts are compared with their value before the test.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Welrodex.Tc10RemoteManagementAgent;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using Welrodex.Tc10RemoteManagementAgent.Jobs;
using Xunit;

namespace RemoteManagementAgent.Tests
{
    /// <summary>
    /// The rules the jobs rest on: backend login and token renewal, the stored credentials, the
    /// licence check, and the update's digest and signature checks.
    /// </summary>
    public class RuleTests : IClassFixture<BackendFixture>
    {
        private readonly BackendFixture backend;

        public RuleTests(BackendFixture backend)
        {
            TestEnvironment.Reset();
            this.backend = backend;
        }

        [Fact]
        public async Task Authenticate_LogsInWithNonceThenRenewsWithRefreshTokenAndRefusesBadPassword()
        {
            // LoginCount reads the backend's logins.jsonl, one line per login, and is 0 before the
            // first login.
            var logins = Path.Combine(backend.Server.DataDir, "logins.jsonl");
            int LoginCount() => File.Exists(logins) ? File.ReadAllLines(logins).Length : 0;
            // The backend is shared across this class, so earlier tests' logins are counted first
            // and only the difference is checked.
            var before = LoginCount();
            using (var client = new HttpClient())
            {
                var creds = new StoredCredentials { SystemId = Persistence.SystemId, Username = "rma", Password = "secret" };

                creds = await HttpClientFactory.Authenticate(client, backend.Server.BaseUrl, creds);
                var first = creds.BearerToken;
                Assert.False(string.IsNullOrEmpty(first));
                Assert.False(string.IsNullOrEmpty(creds.RefreshToken));
                // A token with more than 5 minutes left is used as it is.
                Assert.Equal(first, (await HttpClientFactory.Authenticate(client, backend.Server.BaseUrl, creds)).BearerToken);

                // Moving the expiry to 4 minutes ahead puts it under the 5-minute limit, so the
                // next call must renew.
                creds.BearerTokenExpires = DateTime.UtcNow.AddMinutes(4).ToString("o");
                creds = await HttpClientFactory.Authenticate(client, backend.Server.BaseUrl, creds);
                Assert.NotEqual(first, creds.BearerToken);
                // Renewed with the refresh token, not by a second login.
                Assert.Equal(before + 1, LoginCount());

                // A fresh credentials object with no tokens forces a login, which the backend
                // refuses for the wrong password.
                var wrong = new StoredCredentials { SystemId = Persistence.SystemId, Username = "rma", Password = "wrong" };
                await Assert.ThrowsAsync<UnauthorizedException>(() => HttpClientFactory.Authenticate(client, backend.Server.BaseUrl, wrong));
            }
        }

        [Fact]
        public void Persistence_StoresSecretsEncryptedAndReadsThemBack()
        {
            // The customer id goes to the system credentials and comes back on the timecard set
            // read below.
            Persistence.InitCustomerId("customer-7");
            var creds = new StoredCredentials
            {
                Url = "https://localhost:8443",
                Username = "rmm-user",
                Password = "pa55-word",
                BearerToken = "bearer-123",
                BearerTokenExpires = "2030-01-01T00:00:00.0000000Z",
                RefreshToken = "refresh-456",
                Data = "{\"x\":1}"
            };
            // Stored under the name timecard, so the file is timecard.credentials in the agent's
            // folder.
            Persistence.StoreCredentials("timecard", creds);

            var file = File.ReadAllText(Path.Combine(TestEnvironment.AgentDir, "timecard.credentials"));
            // The last entry is Data as it would appear escaped inside a JSON string, so the raw
            // JSON must not show either; Url is not checked.
            foreach (var secret in new[] { "rmm-user", "pa55-word", "bearer-123", "refresh-456", "\\\"x\\\"" })
                Assert.DoesNotContain(secret, file);

            var read = Persistence.ReadCredentials("timecard");
            Assert.Equal(creds.Url, read.Url);
            Assert.Equal(creds.Username, read.Username);
            Assert.Equal(creds.Password, read.Password);
            Assert.Equal(creds.BearerToken, read.BearerToken);
            Assert.Equal(creds.BearerTokenExpires, read.BearerTokenExpires);
            Assert.Equal(creds.RefreshToken, read.RefreshToken);
            Assert.Equal(creds.Data, read.Data);
            // Neither SystemId nor CustomerId was set on the stored object, yet both come back on
            // read.
            Assert.Equal(Persistence.SystemId, read.SystemId);
            Assert.Equal("customer-7", read.CustomerId);
            Assert.Equal(32, Persistence.SystemId.Length);
            Assert.Equal("customer-7", Persistence.ReadCredentials("system").CustomerId);
        }

        /// <summary>
        /// Three cases: no file, a well-formed but unsigned licence, and one with a signature block
        /// whose values cannot verify.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("<License><Name>Test Organisation</Name><Module name=\"server\" valid-from=\"2020-01-01\" valid-to=\"2099-12-31\"><Setting key=\"api-key\" value=\"k\" /></Module></License>")]
        [InlineData("<License><Name>Test Organisation</Name><Module name=\"server\" valid-from=\"2020-01-01\" valid-to=\"2099-12-31\"><Setting key=\"api-key\" value=\"k\" /></Module>"
            + "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315\" />"
            + "<SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#rsa-sha1\" /><Reference URI=\"\"><Transforms><Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\" /></Transforms>"
            + "<DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\" /><DigestValue>AAAAAAAAAAAAAAAAAAAAAAAAAAA=</DigestValue></Reference></SignedInfo>"
            + "<SignatureValue>AAAA</SignatureValue></Signature></License>")]
        public void CheckLicense_RefusesMissingUnsignedAndForgedFiles(string licence)
        {
            // The name matches the license*.xml pattern, so the file is considered and must be
            // refused on its content.
            if (licence != null)
                File.WriteAllText(Path.Combine(TestEnvironment.AgentDir, "license_test.xml"), licence);

            var e = Assert.Throws<ApplicationException>(() => Startup.CheckLicense());

            Assert.StartsWith("No valid licence file", e.Message);
            Assert.Empty(Startup.LicenseFiles);
            // Without a verified licence there is no api key, so no client for the backend.
            Assert.Throws<InvalidOperationException>(() => HttpClientFactory.CreateClient(60));
        }

        [Fact]
        public async Task UpdateService_DownloadsArchiveAndRefusesItOnDigestMismatch()
        {
            // The backend serves this folder as the updates/rma drive listing read below.
            var channel = Path.Combine(backend.Server.DataDir, "drive", "updates", "rma");
            Directory.CreateDirectory(channel);
            // Four fixed bytes followed by a fresh GUID make the content unique, so the
            // temp-folder search below cannot match a leftover from another run.
            var content = new byte[] { 0x50, 0x4b, 0x05, 0x06 }.Concat(Guid.NewGuid().ToByteArray()).ToArray();
            File.WriteAllBytes(Path.Combine(channel, "agent-1.0.zip"), content);

            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                // Login is called directly to get a bearer token for the listing request.
                var creds = await HttpClientFactory.Login(client, backend.Server.BaseUrl,
                    new StoredCredentials { SystemId = Persistence.SystemId, Username = "rma", Password = "secret" });
                var url = backend.Server.BaseUrl + "/segubox/v1/api/drive/updates/rma";
                var listing = Newtonsoft.Json.Linq.JObject.Parse(await Get(client, creds, url));
                // The channel holds only this archive, so the listing has exactly one child, which
                // supplies the id and digest used below.
                var item = listing["children"].Single();
                // The item's address is the folder URL followed by a colon, the item id and a
                // trailing colon.
                var itemUrl = url + ":" + (string)item["id"] + ":";
                var loadUpdate = typeof(UpdateService).GetMethod("LoadUpdate", BindingFlags.Instance | BindingFlags.NonPublic);

                var e = await Assert.ThrowsAsync<ApplicationException>(() =>
                    (Task<string>)loadUpdate.Invoke(new UpdateService(), new object[] { client, creds, itemUrl, "sha256:" + new string('0', 64) }));
                Assert.Equal("Digest mismatch", e.Message);
                // The refused download is deleted.
                Assert.DoesNotContain(Directory.GetFiles(Path.GetTempPath(), "*.zip"),
                    x => new FileInfo(x).Length == content.Length && File.ReadAllBytes(x).SequenceEqual(content));

                // With the digest from the listing, the download is kept and its path returned.
                var fn = await (Task<string>)loadUpdate.Invoke(new UpdateService(), new object[] { client, creds, itemUrl, (string)item["digest"] });
                try
                {
                    Assert.Equal(content, File.ReadAllBytes(fn));
                }
                finally
                {
                    File.Delete(fn);
                }
            }
        }

        [Fact]
        public void UpdateService_RefusesUnsignedUpdateHelper()
        {
            // The helper is looked for next to the agent's assembly; the backend program's
            // executable copied there is unsigned.
            var dir = Path.GetDirectoryName(typeof(UpdateService).Assembly.Location);
            var helper = Path.Combine(dir, "Welrodex.Tc10RemoteManagementAgent.Updater.exe");
            File.Copy(typeof(RmaBackend.Program).Assembly.Location, helper, true);
            var runUpdate = typeof(UpdateService).GetMethod("RunUpdate", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                // Any exception counts, whether RunUpdate's own or the reflection wrapper around
                // it.
                var e = Record.Exception(() => runUpdate.Invoke(null, new object[] { Path.Combine(TestEnvironment.Root, "update.zip") }));

                Assert.NotNull(e);
                // Nothing was copied to be started.
                Assert.Empty(Directory.GetFiles(Path.GetTempPath(), "Welrodex.Tc10RemoteManagementAgent.Updater-*.exe"));
            }
            finally
            {
                // The copied helper is deleted so no later test finds it next to the assembly.
                File.Delete(helper);
            }
        }

        /// <summary>
        /// Sends a GET with the bearer token and returns the body; EnsureSuccessStatusCode throws
        /// on any non-success status.
        /// </summary>
        private static async Task<string> Get(HttpClient client, StoredCredentials creds, string url)
        {
            var req = new HttpRequestMessage(HttpMethod.Get, url);
            req.Headers.Add("authorization", "bearer " + creds.BearerToken);
            var res = await client.SendAsync(req);
            res.EnsureSuccessStatusCode();
            return await res.Content.ReadAsStringAsync();
        }
    }
}

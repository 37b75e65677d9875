/*
 * Runs each agent job once through Quartz via TestEnvironment.RunJob, against the in-process
 * backend from BackendFixture. Each test checks the exception the job ends with, the log, the
 * agent's stored files and what the backend received. The constructor resets the agent folder, log
 * and maintenance flag before each test, while the backend is shared by all tests of the class.
 * TimeCardSite is a small HTTP listener that records requests and can refuse a password change; it
 * serves CheckTimeCardConnectionJob, which is called directly rather than through Quartz.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Welrodex.Tc10RemoteManagementAgent;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using Welrodex.Tc10RemoteManagementAgent.Info;
using Welrodex.Tc10RemoteManagementAgent.Jobs;
using Xunit;

namespace RemoteManagementAgent.Tests
{
    /// <summary>
    /// One test per job, run by Quartz with the job data Startup gives it, against the backend
    /// stand-in. No licence file verifies here (the licence's public certificate is not in the
    /// repository), so every job that reports to the backend must stop before sending anything.
    /// </summary>
    public class JobTests : IClassFixture<BackendFixture>
    {
        private readonly BackendFixture backend;

        /// <summary>
        /// xUnit constructs the class for every test, so Reset runs before each one; the fixture is
        /// created once for the class, so its data directory is shared.
        /// </summary>
        public JobTests(BackendFixture backend)
        {
            TestEnvironment.Reset();
            this.backend = backend;
        }

        [Fact]
        public async Task HelloJob_LogsHello()
        {
            Assert.Null(await TestEnvironment.RunJob<HelloJob>(backend.Server.BaseUrl));
            Assert.Contains("Hello World!", TestEnvironment.LogText);
        }

        [Fact]
        public async Task MaintenanceJob_StaysInMaintenanceWithoutVerifiedLicence()
        {
            // Complete backend credentials and an (unsigned) licence file: only the licence is missing.
            TestEnvironment.StoreBackendCredentials();
            File.WriteAllText(Path.Combine(TestEnvironment.AgentDir, "license.xml"),
                "<License><Name>Test Organisation</Name><Module name=\"server\" valid-from=\"2020-01-01\" valid-to=\"2099-12-31\"><Setting key=\"api-key\" value=\"k\" /></Module></License>");
            // The job starts in maintenance mode, as the host does without a licence; the
            // assertions check that it stays there.
            Startup.Maintenance = true;

            var e = await TestEnvironment.RunJob<MaintenanceJob>(backend.Server.BaseUrl);

            Assert.IsType<ApplicationException>(e);
            Assert.StartsWith("No valid licence file", e.Message);
            Assert.True(Startup.Maintenance);
            Assert.Empty(Startup.LicenseFiles);
            Assert.DoesNotContain("Ending maintenance mode", TestEnvironment.LogText);
        }

        [Fact]
        public async Task SendStatus_ClearsTerminalWarningAndStoresNoUnsentOneWithoutLicence()
        {
            TestEnvironment.StoreBackendCredentials();
            WarningInfo.SaveStoredWarnings(new List<WarningInfo> { new WarningInfo { name = "Terminal", module = "Lager", warning = "device_not_online", val = 30 } });
            // Eingang was last online 40 minutes ago, beyond the 15-minute premium limit, so it
            // gets a new warning; Lager's 5 minutes is within the limit, so its stored warning is
            // cleared.
            DeviceInfo.SaveStoredDevices(new List<DeviceInfo> { Device("Eingang", DateTime.Now.AddMinutes(-40)), Device("Lager", DateTime.Now.AddMinutes(-5)) });

            var e = await TestEnvironment.RunJob<SendStatus>(backend.Server.BaseUrl, "premium");

            // Premium: Lager is back within 15 minutes, so its warning is cleared before sending;
            // Eingang's new warning is stored only once sent, and without a licence nothing is sent.
            Assert.IsType<InvalidOperationException>(e);
            // Holds only if Lager's warning was removed and Eingang's new one was not stored.
            Assert.DoesNotContain(WarningInfo.ReadStoredWarnings(), x => x.warning == "device_not_online");
            // Received ignores the backend's drive folder, so an empty result means no login, data
            // or upload reached it.
            Assert.Empty(backend.Received());
        }

        [Fact]
        public async Task SendDevices_TriesAgainAfterAFailedSend()
        {
            TestEnvironment.StoreBackendCredentials();
            DeviceInfo.SaveStoredDevices(new List<DeviceInfo> { Device("Eingang", DateTime.Now) });
            // Without a licence the send fails.
            Assert.IsType<InvalidOperationException>(await TestEnvironment.RunJob<SendDevices>(backend.Server.BaseUrl));

            var e = await TestEnvironment.RunJob<SendDevices>(backend.Server.BaseUrl);

            // The unchanged devices were never sent, so the second run tries again.
            Assert.IsType<InvalidOperationException>(e);
            Assert.DoesNotContain("Devices did not change", TestEnvironment.LogText);
            Assert.False(File.Exists(Path.Combine(TestEnvironment.AgentDir, "devices.state")));
        }

        [Fact]
        public async Task SendLicences_WithNoLicencesOnThisMachineReportsNothing()
        {
            TestEnvironment.StoreBackendCredentials();

            // With no licence files the job ends without an exception, unlike the jobs that have
            // something to send.
            Assert.Null(await TestEnvironment.RunJob<SendLicences>(backend.Server.BaseUrl));

            Assert.Contains("No licenses to report", TestEnvironment.LogText);
            Assert.False(File.Exists(Path.Combine(TestEnvironment.AgentDir, "licence.state")));
            Assert.Empty(backend.Received());
        }

        [Fact]
        public async Task BackupJob_WarnsOfFailedTimeCardBackupAndReleasesGate()
        {
            // No timeCard login: its backup folders cannot be asked for.
            TestEnvironment.StoreBackendCredentials();

            var e = await TestEnvironment.RunJob<BackupJob>(backend.Server.BaseUrl);

            // Exactly one warning is stored, with the name and kind asserted below, even though it
            // could not be sent.
            var warning = Assert.Single(WarningInfo.ReadStoredWarnings());
            Assert.Equal("timeCard 10", warning.name);
            Assert.Equal("backup_failed", warning.warning);
            // Sending the warning needs the licence's api key.
            Assert.IsType<InvalidOperationException>(e);
            // A count of 1 means the exclusive gate was released although the job failed.
            Assert.Equal(1, Startup.ExclusiveExecution.CurrentCount);
            Assert.Empty(backend.Received());
        }

        [Fact]
        public async Task UpdateService_SkipsWhileGateIsTakenAndReleasesItAfterRefusal()
        {
            TestEnvironment.StoreBackendCredentials();

            // WaitAsync(0) takes the gate without waiting and returns true only if it was free, so
            // the job below finds it taken.
            Assert.True(await Startup.ExclusiveExecution.WaitAsync(0));
            try
            {
                // While the gate is held, the job logs and returns without an exception.
                Assert.Null(await TestEnvironment.RunJob<UpdateService>(backend.Server.BaseUrl));
                Assert.Contains("Another job is currently running", TestEnvironment.LogText);
            }
            finally
            {
                // Released in finally so a failed assertion cannot leave the shared static gate
                // taken for later tests.
                Startup.ExclusiveExecution.Release();
            }

            // With the gate free, the job proceeds, fails without a licence, and must give the
            // gate back.
            var e = await TestEnvironment.RunJob<UpdateService>(backend.Server.BaseUrl);
            Assert.IsType<InvalidOperationException>(e);
            Assert.Equal(1, Startup.ExclusiveExecution.CurrentCount);
            Assert.Empty(backend.Received());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task CheckTimeCardConnectionJob_ReplacesDefaultPasswordOnlyWhenTimeCardTakesIt(bool accepted)
        {
            using (var site = new TimeCardSite(accepted))
            {
                // The default username and password are the case the job is expected to replace.
                Persistence.StoreCredentials("timecard", new StoredCredentials
                {
                    Username = Startup.DefUsernameTimeCard,
                    Password = Startup.DefPasswordTimeCard,
                    Url = site.Url
                });

                // Execute is called directly, not through Quartz, and any exception is captured
                // instead of failing the test.
                var e = await Record.ExceptionAsync(() => CheckTimeCardConnectionJob.Execute());

                Assert.True(e == null || e.Message == "SetPassword failed", e?.ToString());
                var stored = Persistence.ReadCredentials("timecard");
                // The logout comes third in both cases, so the job logs out even when SetPassword
                // answers 500.
                Assert.Equal(new[] { "POST /Home/Login", "POST /Home/SetPassword", "GET /Home/Logout" }, site.Requests.Select(x => x.Key));
                // The login body is form-encoded with the default credentials, which these
                // assertions pin as rmm-test and rmm-test-default.
                Assert.Equal("Username=rmm-test&Password=rmm-test-default", site.Requests[0].Value);
                // The new password travels as JSON in the SetPassword body.
                var newPassword = (string)JObject.Parse(site.Requests[1].Value)["password"];
                Assert.Equal(40, newPassword.Length);
                if (accepted)
                {
                    Assert.Null(e);
                    Assert.Equal(newPassword, stored.Password);
                }
                else
                {
                    Assert.Equal("SetPassword failed", e.Message);
                    Assert.Equal("rmm-test-default", stored.Password);
                }
            }
        }

        /// <summary>
        /// deviceId is the name's length, for example 7 for Eingang and 5 for Lager, so the two
        /// devices differ; lastOnline is local time in sortable form, and ts is UTC in round-trip
        /// form.
        /// </summary>
        private static DeviceInfo Device(string name, DateTime lastOnline)
        {
            return new DeviceInfo
            {
                meta = new DeviceInfoMeta { deviceId = name.Length, deviceName = name, model = "Terminal 3" },
                lastOnline = lastOnline.ToString("s"),
                status = "aktiv",
                ts = DateTime.UtcNow.ToString("o")
            };
        }

        /// <summary>
        /// The timeCard web site as far as the job uses it: records each request; SetPassword answers
        /// 200 or 500.
        /// </summary>
        private sealed class TimeCardSite : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// Each entry pairs "METHOD path" with the request body, in arrival order; writes take
            /// a lock because they come from the listener task.
            /// </summary>
            public readonly List<KeyValuePair<string, string>> Requests = new List<KeyValuePair<string, string>>();
            public string Url { get; }

            public TimeCardSite(bool acceptPassword)
            {
                // Binding to port 0 lets the system pick a free port, which is released and then
                // used for the HttpListener prefix.
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                listener.Prefixes.Add(Url + "/");
                listener.Start();
                // Requests are served one at a time on a background task until the listener
                // closes.
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext ctx;
                        // GetContext throws once Dispose has closed the listener, which ends the
                        // loop.
                        try { ctx = listener.GetContext(); } catch (Exception) { return; }
                        string body;
                        using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                            body = reader.ReadToEnd();
                        lock (Requests)
                            Requests.Add(new KeyValuePair<string, string>(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath, body));
                        // Only SetPassword can fail, with 500, and only when acceptPassword is
                        // false; every other path answers 200 with an empty body.
                        ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath == "/Home/SetPassword" && !acceptPassword ? 500 : 200;
                        ctx.Response.Close();
                    }
                });
            }

            public void Dispose()
            {
                listener.Close();
            }
        }
    }
}

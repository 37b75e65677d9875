using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Security.Principal;
using System.Threading;
using System.Xml.Linq;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.Core.Rmi;
using Xunit;

namespace Brabenia.TimeCard.Agent.Tests
{
    /// <summary>
    /// The Agent as the service it is: started by mono-service from its build output (as the README
    /// starts it), it logs its start, answers a remoting client, seeds its system tasks into the
    /// run's database and polls them.
    /// </summary>
    [Collection("Registry")]
    public class ServiceTests
    {
        private readonly AgentFixture fixture;

        public ServiceTests(AgentFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void TheServiceStartsUnderMonoServiceLogsItsStartAndAnswersARemotingClient()
        {
            int port = AgentFixture.FreePort();
            string logDir = Path.Combine(fixture.DataDir, "service-log");
            string lockFile = Path.Combine(fixture.DataDir, "agent.lock");
            // The service as built (src/Agent), the way the README starts it.
            string exe = Path.Combine(AgentFixture.RepoRoot, "src", "Agent", "bin", "Debug", "net48", "Brabenia.TimeCard.Agent.exe");

            // The service gets a registry of its own (MONO_REGISTRY_PATH): the test's settings with
            // its own remoting port and log folder.
            string registry = Path.Combine(fixture.DataDir, "registry");
            string keyDir = Path.Combine(registry, "LocalMachine", "software", "northwind systems", "timecard");
            Directory.CreateDirectory(keyDir);
            var config = fixture.Agent.Config;
            var values = new[] { Settings.InstallPath, Settings.WorkingPath, Settings.WorkingDataPath, Settings.BackupPath, Settings.LogLevel, Settings.RemoteType, Settings.SQLHost, Settings.SQLServer, Settings.SQLDatabase }
                .ToDictionary(k => k.ToString(), k => config.Get(k));
            values[Settings.RemotePort.ToString()] = port.ToString();
            values[Settings.WorkingLogPath.ToString()] = logDir;
            values[SecretSettings.timecard_agent_database_password.ToString()] = CryptoUtils.EncryptString(fixture.Sql.AgentPassword);
            new XElement("values", values.Select(v => new XElement("value", new XAttribute("name", v.Key), new XAttribute("type", "string"), v.Value)))
                .Save(Path.Combine(keyDir, "values.xml"));
            try
            {
                var start = new ProcessStartInfo("mono-service", string.Format("-l:\"{0}\" -d:\"{1}\" -m:timeCardAgentTest \"{2}\"", lockFile, Path.GetDirectoryName(exe), exe)) { UseShellExecute = false };
                start.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
                start.RedirectStandardError = true;
                start.RedirectStandardOutput = true;
                string output;
                using (Process launcher = Process.Start(start))
                {
                    output = launcher.StandardOutput.ReadToEnd() + launcher.StandardError.ReadToEnd();
                    launcher.WaitForExit();
                }

                string log = Path.Combine(logDir, "Agent.Agent." + DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
                Assert.True(WaitUntil(() => File.Exists(log) && File.ReadAllText(log).Contains("OnStart..."), TimeSpan.FromSeconds(60)), "no start in the log: " + output);

                CallContext.SetData(Application.CallContextKey,
                    new LogicalCallContextData(new GenericPrincipal(new GenericIdentity("Launcher"), new string[0]), typeof(ServiceTests).Assembly.GetName(), 0));
                var system = (ISystemMgr)Activator.GetObject(typeof(ISystemMgr), "tcp://127.0.0.1:" + port + "/ISystemMgr");
                SystemInfo info = system.GetAgentInfo();
                Assert.Equal("Brabenia.TimeCard.Agent", info.Name);
                Assert.Equal(TcCore.utils.Versioning.GetVersion(), info.Version);

                if (global::TimeCard.Tests.Shared.TimeCardSqlServer.Unavailable == null && fixture.Sql.Failure == null)
                {
                    // The scheduler seeds its sixteen system tasks, each row linked to its type...
                    Assert.True(WaitUntil(() => Convert.ToInt64(fixture.DbScalar("SELECT count(*) FROM tblSCHEDULED_SYS_TASK s JOIN tblSCHEDULED_TASK t ON t.Id = s.refSCHEDULED_TASK WHERE s.Task LIKE 'Brabenia.TimeCard.Agent.%, Brabenia.TimeCard.Agent, %'")) == 16, TimeSpan.FromSeconds(30)));
                    // ...and its polling runs the due ones: the terminals' online check every 7 s.
                    DateTime seeded = (DateTime)fixture.DbScalar("SELECT LastExecution FROM tblSCHEDULED_TASK WHERE Name = 'Onlinestatusprüfung für Terminal 3'");
                    Assert.True(WaitUntil(() => (DateTime)fixture.DbScalar("SELECT LastExecution FROM tblSCHEDULED_TASK WHERE Name = 'Onlinestatusprüfung für Terminal 3'") > seeded, TimeSpan.FromSeconds(40)));
                }

                // (The stop on SIGTERM is not tried here: a process that the test host starts
                // inherits signals it does not get; the README's start and stop show it.)
            }
            finally
            {
                if (File.Exists(lockFile) && int.TryParse(File.ReadAllText(lockFile).Trim(), out int left))
                    try { Process.GetProcessById(left).Kill(); } catch (ArgumentException) { } catch (InvalidOperationException) { }
            }
        }

        private static bool WaitUntil(Func<bool> condition, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                try { if (condition()) return true; } catch (IOException) { }
                Thread.Sleep(200);
            }
            return false;
        }
    }
}

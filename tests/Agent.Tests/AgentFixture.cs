using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Brabenia.TimeCard.Core;
using TimeCard.Tests.Shared;
using Microsoft.Web.Administration;
using StandIns.Https;
using Xunit;

namespace Brabenia.TimeCard.Agent.Tests
{
    /// <summary>
    /// One Agent for the tests, as the service builds it: the run's databases behind the SQL
    /// Server stand-in, the web terminal's hub, the settings in a registry of the run's own
    /// (MONO_REGISTRY_PATH, set before this process first reads the registry: a data folder of
    /// its own, a free remoting port, the SQL settings pointing at the stand-in), then the Agent's
    /// constructor (configuration, logging, connection, remoting objects).
    /// </summary>
    public sealed class AgentFixture : IDisposable
    {
        public string DataDir { get; }
        public int RemotePort { get; }
        public Agent Agent { get; }

        private readonly TcpListener noDatabase;

        /// <summary>The run's databases behind the SQL Server stand-in (see tests/Shared).</summary>
        public TimeCardSqlServer Sql { get; }

        /// <summary>
        /// The web terminal's SignalR hub (its stand-in, in this process), bound as the IIS site
        /// WebTerminal of the run's IIS configuration: the Agent connects to it once per process,
        /// at its first change notification.
        /// </summary>
        private readonly HttpsServer hubServer;
        private readonly List<string> hubCalls = new List<string>();

        /// <summary>The hub's calls received so far ("invoke TimeCardHub.Send [...]").</summary>
        public string[] HubCalls { get { lock (hubCalls) return hubCalls.ToArray(); } }

        /// <summary>The run's IIS configuration folder (IIS_CONFIG_DIR).</summary>
        public string IisConfigDir => Path.Combine(DataDir, "iis");

        public AgentFixture()
        {
            DataDir = Path.Combine(Path.GetTempPath(), "agent-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(DataDir, "registry"));
            RemotePort = FreePort();

            // The databases of this run, made from the scripts. Where they can't be had, the SQL
            // settings point at a port that closes every connection at once, so the database
            // calls fail fast and the database tests are skipped (DatabaseFact).
            string sqlPort;
            Sql = new TimeCardSqlServer();
            if (TimeCardSqlServer.Unavailable == null && Sql.Failure == null)
            {
                sqlPort = Sql.Port.ToString();
            }
            else
            {
                noDatabase = new TcpListener(IPAddress.Loopback, 0);
                noDatabase.Start();
                sqlPort = ((IPEndPoint)noDatabase.LocalEndpoint).Port.ToString();
                new Thread(() =>
                {
                    try { while (true) noDatabase.AcceptTcpClient().Close(); }
                    catch (SocketException) { }
                    catch (ObjectDisposedException) { }
                }) { IsBackground = true }.Start();
            }

            var values = new Dictionary<string, string>
            {
                [Settings.InstallPath.ToString()] = Path.Combine(DataDir, "install"),
                [Settings.WorkingPath.ToString()] = Path.Combine(DataDir, "work"),
                [Settings.WorkingDataPath.ToString()] = Path.Combine(DataDir, "work", "Data"),
                [Settings.WorkingLogPath.ToString()] = Path.Combine(DataDir, "work", "Log"),
                [Settings.BackupPath.ToString()] = Path.Combine(DataDir, "work", "Backup"),
                [Settings.LogLevel.ToString()] = "Debug",
                [Settings.RemoteHost.ToString()] = "127.0.0.1",
                [Settings.RemotePort.ToString()] = RemotePort.ToString(),
                [Settings.RemoteType.ToString()] = "tcp",
                [Settings.SQLHost.ToString()] = "127.0.0.1," + sqlPort,
                [Settings.SQLPort.ToString()] = sqlPort,
                [Settings.SQLServer.ToString()] = "SQLTIMECARD",
                [Settings.SQLDatabase.ToString()] = "TIMECARD",
                [Settings.EAUDatabase.ToString()] = "eAU_TIMECARD",
                // The SQL Server as the installer writes it for the update and licence scripts.
                [Settings.Hostname.ToString()] = "127.0.0.1",
                [Settings.Instance.ToString()] = "SQLTIMECARD," + sqlPort,
                [Settings.Database.ToString()] = "TIMECARD",
                [Settings.Username.ToString()] = "sa",
            };
            foreach (var v in values)
                RegistryUtils.WriteString(v.Key, v.Value);
            // The folders that the set-up makes (src/Agent/setup-registry.sh).
            foreach (string folder in new[] { "install/Agent", "install/Terminal", "work/Data", "work/Log", "work/Backup", "work/Terminal/BookingImage" })
                Directory.CreateDirectory(Path.Combine(DataDir, folder));
            new ApplicationProperties().Add(SecretSettings.timecard_agent_database_password, Sql.AgentPassword);
            new ApplicationProperties().Add(SecretSettings.AppId, Sql.SaPassword);
            new ApplicationProperties().Add(SecretSettings.Password, Sql.SaPassword);

            // The access-control key pair (2048 bits, as the terminals take it) that the device manager hands out.
            if (Sql.Failure == null && TimeCardSqlServer.Unavailable == null)
                using (var rsa = new System.Security.Cryptography.RSACryptoServiceProvider(2048))
                    Db("INSERT INTO tblSETTINGS (Key, StringValue) VALUES ('timecard.zuko.privatekey', @x), ('timecard.zuko.publickey', @y)", ("x", rsa.ToXmlString(true)), ("y", rsa.ToXmlString(false)));

            var hub = new TimeCardHubStandIn.Hub { Print = line => { if (line.StartsWith("invoke ")) lock (hubCalls) hubCalls.Add(line); } };
            var certificate = HttpsServer.LoadOrCreateCertificate(null, "pw");
            hubServer = new HttpsServer(0, certificate, hub.Handle);
            hubServer.Start();
            Directory.CreateDirectory(IisConfigDir);
            Environment.SetEnvironmentVariable("IIS_CONFIG_DIR", IisConfigDir);
            using (var manager = new ServerManager())
            {
                manager.Sites.Add("WebTerminal", "*:" + hubServer.Port + ":", IisConfigDir, certificate.GetCertHash(), "My", SslFlags.None);
                manager.CommitChanges();
            }

            Agent = new Agent();
        }

        /// <summary>Writes (or, with null, deletes) one setting for a test.</summary>
        public void Set(Settings key, string value)
        {
            if (value == null) RegistryUtils.DeleteKey(key.ToString());
            else RegistryUtils.WriteString(key.ToString(), value);
            Agent.Config = new ApplicationProperties();
        }

        public void Dispose()
        {
            Agent.OnStop();
            noDatabase?.Stop();
            hubServer.Dispose();
            Sql.Dispose();
            if (Environment.GetEnvironmentVariable("AGENT_TESTS_KEEP") == null)
                try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }

        public static int FreePort() => TimeCardSqlServer.FreePort();

        /// <summary>Runs SQL on the run's TIMECARD database (PostgreSQL, as its superuser).</summary>
        public System.Collections.Generic.List<object[]> Db(string sql, params (string, object)[] parameters) => Sql.Query("timecard", sql, parameters);

        public object DbScalar(string sql, params (string, object)[] parameters) => Sql.Scalar("timecard", sql, parameters);

        /// <summary>
        /// The seeded system task of that row name, created from its stored type name and run as
        /// the scheduler runs it (TimeCardScheduler.Execute).
        /// </summary>
        public static void RunTask(string name)
        {
            var seed = TimeCardScheduler.timecardSystemTasks.Single(s => s.Task.Name == name);
            var task = (TcCore.TaskScheduler.TimeCardScheduledTask)Activator.CreateInstance(Type.GetType(seed.SystemTask.Task));
            task.OldLastExecution = seed.Task.LastExecution;
            // On a thread-pool task, as Execute starts it: an async task's remainder goes on
            // there, not on the test's synchronization context (which would wait for it).
            System.Threading.Tasks.Task.Run(() => task.ExecuteTask()).Wait();
        }

        /// <summary>Waits until the condition holds (true) or the time is up (false).</summary>
        public static bool WaitUntil(Func<bool> condition, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (true)
            {
                try { if (condition()) return true; } catch (IOException) { }
                if (DateTime.UtcNow >= end) return false;
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// A person of the demo region (with an employee row, unlicensed as the demo seed's, and
        /// a Wiegand card, as the ZET-BBa terminals read them, when one is given); returns its id.
        /// </summary>
        public int Person(string surname, string card = null)
        {
            int person = Convert.ToInt32(DbScalar("INSERT INTO tblPERSON (Firstname, Surname, Deleted, Hidden, refRegion) SELECT 'Test', @n, false, false, min(Id) FROM tblREGION RETURNING Id", ("n", surname)));
            Db("INSERT INTO tblEMPLOYEE (refPerson, RecordingBegin, DateOfEntry) VALUES (@p, date_trunc('month', now()) - interval '2 months', date_trunc('month', now()) - interval '2 months')", ("p", person));
            if (card != null)
                Db("INSERT INTO tblACCESS_KEY (refPerson, eType, AccessKey, State, ValidFrom, Deleted) VALUES (@p, @t, @c, 0, now() - interval '1 year', false)", ("p", person), ("t", (int)EntityFramework.AccessKeyType.Wiegand), ("c", card));
            return person;
        }

        /// <summary>Makes sure the run's databases are there (fails the test when they could not be made).</summary>
        public void RequireDatabase() => Sql.Check();

        /// <summary>The repository's root (where timeCard.sln stands).</summary>
        public static string RepoRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (dir != null && !File.Exists(Path.Combine(dir, "timeCard.sln")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        /// <summary>
        /// Starts a stand-in of stubs/ (its build output) with mono and waits for its first line.
        /// </summary>
        public static StandInProcess StartStandIn(string name, string arguments)
        {
            string exe = Path.Combine(RepoRoot, "stubs", name, "bin", "Debug", "net48", name + ".exe");
            return new StandInProcess(exe, arguments);
        }
    }

    /// <summary>A stand-in running as a process; its output lines are collected.</summary>
    public sealed class StandInProcess : IDisposable
    {
        private readonly Process process;
        private readonly List<string> lines = new List<string>();

        public StandInProcess(string exe, string arguments)
        {
            process = new Process
            {
                StartInfo = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    RedirectStandardInput = true,
                },
            };
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) { lines.Add(e.Data); Monitor.PulseAll(lines); } };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (lines) { lines.Add("stderr: " + e.Data); Monitor.PulseAll(lines); } };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            Assert.True(WaitFor(l => true, TimeSpan.FromSeconds(30)) != null, exe + " did not start");
        }

        /// <summary>The lines printed so far (stderr's marked so).</summary>
        public string Output { get { lock (lines) return string.Join("\n", lines); } }

        public string WaitFor(Func<string, bool> match, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            lock (lines)
            {
                while (true)
                {
                    foreach (string line in lines)
                        if (match(line)) return line;
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || process.HasExited) return null;
                    Monitor.Wait(lines, left);
                }
            }
        }

        public void Dispose()
        {
            try { if (!process.HasExited) process.Kill(); } catch (InvalidOperationException) { }
            process.Dispose();
        }
    }

    /// <summary>A fact that needs the run's databases; skipped with the reason when they can't be had.</summary>
    public sealed class DatabaseFactAttribute : FactAttribute
    {
        public DatabaseFactAttribute()
        {
            if (TimeCardSqlServer.Unavailable != null)
                Skip = TimeCardSqlServer.Unavailable;
        }
    }

    [CollectionDefinition("Registry")]
    public class RegistryCollection : ICollectionFixture<AgentFixture>
    {
    }
}

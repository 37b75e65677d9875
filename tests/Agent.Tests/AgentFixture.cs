using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Brabenia.TimeCard.Core;
using Xunit;

namespace Brabenia.TimeCard.Agent.Tests
{
    /// <summary>
    /// One Agent for the tests, as the service builds it: its settings in the registry (a data
    /// folder of its own, a free remoting port, the SQL settings pointing at 127.0.0.1), then the
    /// Agent's constructor (configuration, logging, connection, remoting objects). The settings
    /// touched are put back afterwards.
    /// </summary>
    public sealed class AgentFixture : IDisposable
    {
        private readonly Dictionary<string, string> saved = new Dictionary<string, string>();

        public string DataDir { get; }
        public int RemotePort { get; }
        public Agent Agent { get; }

        private readonly TcpListener noDatabase;

        public AgentFixture()
        {
            // Without the SQL Server stand-in (SQLSTANDIN_PORT), the SQL settings point at a port
            // that closes every connection at once, so the database calls fail fast instead of
            // waiting out the connection timeout.
            string sqlPort = Environment.GetEnvironmentVariable("SQLSTANDIN_PORT");
            if (string.IsNullOrEmpty(sqlPort))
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

            DataDir = Path.Combine(Path.GetTempPath(), "agent-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            RemotePort = FreePort();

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
                [Settings.SQLServer.ToString()] = "SQLTIMECARD",
                [Settings.SQLDatabase.ToString()] = "TIMECARD",
                [Settings.LicenceServerUrl.ToString()] = null,
                [Settings.IntegrationTest.ToString()] = null,
            };
            foreach (var v in values)
            {
                saved[v.Key] = RegistryUtils.ReadString(v.Key);
                if (v.Value == null) RegistryUtils.DeleteKey(v.Key);
                else RegistryUtils.WriteString(v.Key, v.Value);
            }
            saved[SecretSettings.User_3.ToString()] = RegistryUtils.ReadString(SecretSettings.User_3.ToString());
            new ApplicationProperties().Add(SecretSettings.User_3, Environment.GetEnvironmentVariable("TIMECARD_AGENT_DB_PASSWORD") ?? "Agent#Test1");

            Agent = new Agent();
        }

        /// <summary>Writes one setting for a test; Dispose puts it back.</summary>
        public void Set(Settings key, string value)
        {
            if (!saved.ContainsKey(key.ToString()))
                saved[key.ToString()] = RegistryUtils.ReadString(key.ToString());
            if (value == null) RegistryUtils.DeleteKey(key.ToString());
            else RegistryUtils.WriteString(key.ToString(), value);
            Agent.Config = new ApplicationProperties();
        }

        public void Dispose()
        {
            Agent.OnStop();
            noDatabase?.Stop();
            foreach (var s in saved)
            {
                if (s.Value == null) RegistryUtils.DeleteKey(s.Key);
                else RegistryUtils.WriteString(s.Key, s.Value);
            }
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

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
            process.Start();
            process.BeginOutputReadLine();
            Assert.True(WaitFor(l => true, TimeSpan.FromSeconds(30)) != null, exe + " did not start");
        }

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

    [CollectionDefinition("Registry")]
    public class RegistryCollection : ICollectionFixture<AgentFixture>
    {
    }
}

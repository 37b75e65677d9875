using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using TimeCard.Tests.Shared;

namespace TerminalServer.Tests.Harness
{
    /// <summary>
    /// The TerminalServer site as the README starts it: src/TerminalServer (Global.asax, Web.config, bin/)
    /// under the xsp4 stand-in (stubs/Xsp4) on a free port of 127.0.0.1, reading the settings that
    /// TerminalServerFixture put into the registry, so the jobs that take the terminal's address from the
    /// host (HttpContext) and the start-up of the site can be played. The first request starts the site;
    /// the running state it wrote to tblSYSTEM_STATE at its start is kept in RunningStateAtStart.
    /// </summary>
    public sealed class HostedSite : IDisposable
    {
        private static readonly string Xsp4 = Path.Combine(TimeCardSqlServer.Repo, "stubs", "Xsp4", "bin", "Debug", "net48");
        private readonly Process server;

        /// <summary>Why the site can't be started here, or null.</summary>
        public static readonly string Unavailable = TimecardDatabase.Unavailable
            ?? (File.Exists(Path.Combine(Xsp4, "Xsp4.exe")) ? null : "the xsp4 stand-in is not built (dotnet build stubs/Xsp4/Xsp4.csproj)");

        public HttpClient Client { get; }

        /// <summary>tblSYSTEM_STATE's running state after the start: BoolValue|DateValue within the last minute.</summary>
        public string RunningStateAtStart { get; }

        public HostedSite()
        {
            if (Unavailable != null)
                return;
            int port = TimeCardSqlServer.FreePort();
            // Without --nonstop the server runs until its standard input ends: when this process ends too.
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(Xsp4, "Xsp4.exe")}\" --root \"{Path.Combine(TimeCardSqlServer.Repo, "src", "TerminalServer")}\" --port {port} --address 127.0.0.1")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["MONO_PATH"] = Xsp4;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            server = Process.Start(start);
            server.ErrorDataReceived += (s, e) => { };
            server.BeginErrorReadLine();
            string line;
            while ((line = server.StandardOutput.ReadLine()) != null && !line.StartsWith("Listening on port"))
            {
            }
            if (line == null)
            {
                Dispose();
                throw new InvalidOperationException("The xsp4 stand-in did not start.");
            }
            new System.Threading.Thread(() => { while (server.StandardOutput.ReadLine() != null) { } }) { IsBackground = true }.Start();
            Client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/"), Timeout = TimeSpan.FromMinutes(2) };
            HttpResponseMessage version = Client.GetAsync("api/HardwareTerminal/Version").Result;
            if (!version.IsSuccessStatusCode)
            {
                string error = System.Text.RegularExpressions.Regex.Replace(version.Content.ReadAsStringAsync().Result, "<[^>]*>|\\s+", " ");
                Dispose();
                throw new InvalidOperationException("The TerminalServer did not start: " + error);
            }
            RunningStateAtStart = TimecardDatabase.Scalar(@"SELECT BoolValue || '|' || (DateValue > now() - interval '1 minute') FROM tblSYSTEM_STATE WHERE KeyValue = 'ServerIsRuningTimeStamp';");
        }

        public void Dispose()
        {
            Client?.Dispose();
            if (server != null && !server.HasExited)
            {
                server.StandardInput.Close();
                if (!server.WaitForExit(5000))
                    server.Kill();
            }
        }
    }

    /// <summary>A fact that needs the hosted site; skipped with the reason when it can't be had.</summary>
    public sealed class HostedFactAttribute : Xunit.FactAttribute
    {
        public HostedFactAttribute()
        {
            if (HostedSite.Unavailable != null)
                Skip = HostedSite.Unavailable;
        }
    }
}

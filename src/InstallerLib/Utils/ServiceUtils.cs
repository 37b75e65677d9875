using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;

namespace TcCore.utils
{
    /// <summary>
    /// Starts and stops Windows services through the service control program (sc.exe, found on
    /// the PATH), as the installer does for the SQL Server instance and the timeCard services. sc
    /// reports a failure as "FAILED &lt;code&gt;" and a service's state as "STATE : &lt;n&gt; &lt;NAME&gt;".
    /// </summary>
    public static class ServiceUtils
    {
        private static readonly NLog.ILogger Log = NLog.LogManager.GetCurrentClassLogger();

        public const string ServiceControlProgram = "sc.exe";

        private const int ErrorServiceAlreadyRunning = 1056;
        private const int ErrorServiceDoesNotExist = 1060;
        private const int ErrorServiceNotActive = 1062;

        /// <summary>How long Start/StopService wait for the service to reach the new state.</summary>
        public static TimeSpan StateTimeout = TimeSpan.FromSeconds(120);

        public static bool ServiceExists(string serviceName)
        {
            return Run("query", serviceName, out _) != ErrorServiceDoesNotExist;
        }

        /// <summary>
        /// Starts the service (a running one stays so) and waits until it runs; throws when it
        /// cannot be started.
        /// </summary>
        public static void StartService(string serviceName)
        {
            int error = Run("start", serviceName, out string output);
            if (error != 0 && error != ErrorServiceAlreadyRunning)
                throw new InvalidOperationException(string.Format("Der Dienst {0} kann nicht gestartet werden ({1}): {2}", serviceName, error, output));
            WaitForState(serviceName, "RUNNING");
        }

        /// <summary>
        /// Stops the service and waits until it has stopped; a service that is not running or not
        /// installed is left as it is. Throws when it cannot be stopped.
        /// </summary>
        public static void StopService(string serviceName)
        {
            int error = Run("stop", serviceName, out string output);
            if (error == ErrorServiceDoesNotExist || error == ErrorServiceNotActive)
                return;
            if (error != 0)
                throw new InvalidOperationException(string.Format("Der Dienst {0} kann nicht beendet werden ({1}): {2}", serviceName, error, output));
            WaitForState(serviceName, "STOPPED");
        }

        private static void WaitForState(string serviceName, string state)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (true)
            {
                Run("query", serviceName, out string output);
                Match match = Regex.Match(output, @"STATE\s*:\s*\d+\s+(\w+)");
                if (match.Success && match.Groups[1].Value == state)
                    return;
                if (watch.Elapsed > StateTimeout)
                    throw new TimeoutException(string.Format("Der Dienst {0} hat den Zustand {1} nicht erreicht: {2}", serviceName, state, output));
                Thread.Sleep(500);
            }
        }

        /// <summary>Runs sc with the command and the service's name; returns the error it reports (0: none).</summary>
        private static int Run(string command, string serviceName, out string output)
        {
            var startInfo = new ProcessStartInfo(ServiceControlProgram, command + " \"" + serviceName + "\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process process = Process.Start(startInfo))
            {
                var error = process.StandardError.ReadToEndAsync();
                output = process.StandardOutput.ReadToEnd() + error.Result;
                process.WaitForExit();
                Log.Trace("{0} {1}: {2}", ServiceControlProgram, startInfo.Arguments, output);
                Match failed = Regex.Match(output, @"FAILED\s+(\d+)");
                if (failed.Success)
                    return int.Parse(failed.Groups[1].Value);
                return process.ExitCode;
            }
        }
    }
}

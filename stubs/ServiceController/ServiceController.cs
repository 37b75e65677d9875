// Stand-in for System.ServiceProcess.ServiceController, whose members Mono leaves unimplemented outside
// Windows (each throws NotImplementedException). A program that controls a service compiles this file
// (Compile Include): a type of its own source wins over the framework's of the same name (warning CS0436),
// and the rest of System.ServiceProcess (ServiceBase, ServiceControllerStatus ...) stays the framework's.
// It asks Windows' service control program sc.exe, found on the PATH: on this machine the stand-in
// stubs/InstallerHosts/sc.exe, which keeps each service's state in $INSTALLER_HOSTS_STATE/services.
// Only the members that the programs call.
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.ServiceProcess
{
    internal sealed class ServiceController : IDisposable
    {
        private readonly string serviceName;

        public ServiceController(string name)
        {
            serviceName = name;
        }

        public ServiceControllerStatus Status => Query();

        public void Stop()
        {
            Run("stop", "Cannot stop {0} service on computer '.'.");
        }

        public void Start()
        {
            Run("start", "Cannot start service {0} on computer '.'.");
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (Query() != desiredStatus)
            {
                if (watch.Elapsed > timeout)
                    throw new System.ServiceProcess.TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
            }
        }

        public void Dispose()
        {
        }

        private ServiceControllerStatus Query()
        {
            Match state = Regex.Match(Run("query", "Cannot open {0} service on computer '.'."), @"STATE\s*:\s*(\d+)");
            return (ServiceControllerStatus)int.Parse(state.Groups[1].Value);
        }

        /// <summary>Runs sc; a reported failure ("FAILED &lt;code&gt;:") becomes the InvalidOperationException the framework throws.</summary>
        private string Run(string command, string failure)
        {
            var startInfo = new ProcessStartInfo("sc.exe", command + " \"" + serviceName + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (Process process = Process.Start(startInfo))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0 || output.Contains("FAILED"))
                    throw new InvalidOperationException(string.Format(failure, serviceName), new ComponentModel.Win32Exception(output.Trim()));
                return output;
            }
        }
    }
}

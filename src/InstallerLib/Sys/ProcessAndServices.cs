using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Brabenia.TimeCard.InstallerLib.Installation.IIS;
using NLog;
using TcCore.utils;

namespace Brabenia.TimeCard.InstallerLib.Sys
{
    /// <summary>
    /// The programs around the installation: the timeCard services and web sites, which must not
    /// run while their files or databases change, and the host programs (SQL Server setup, dism,
    /// PowerShell scripts) that the installer runs by path.
    /// </summary>
    public static class ProcessAndServices
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>The Windows services of timeCard.</summary>
        public static readonly string[] TimeCardServices = { "timeCard 10 Agent", "timeCard eAU Agent" };

        public const string PowerShellProgram = "powershell.exe";

        /// <summary>
        /// Stops the timeCard services and web sites; true when all of them are stopped.
        /// </summary>
        public static Task<bool> KillAllTimeCardProcessesAndIISHosts()
        {
            return Task.Run(() =>
            {
                bool stopped = true;
                foreach (string service in TimeCardServices)
                {
                    try
                    {
                        ServiceUtils.StopService(service);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "Dienst {0} kann nicht beendet werden", service);
                        stopped = false;
                    }
                }
                try
                {
                    IISInstaller.StopSites();
                }
                catch (Exception e)
                {
                    Log.Error(e, "Die timeCard-Webseiten können nicht beendet werden");
                    stopped = false;
                }
                return stopped;
            });
        }

        /// <summary>
        /// Starts the installed timeCard services and the web sites; true when all of them run.
        /// </summary>
        public static bool StartAllTimeCardProcessesAndIISHosts()
        {
            bool started = true;
            foreach (string service in TimeCardServices)
            {
                try
                {
                    if (ServiceUtils.ServiceExists(service))
                        ServiceUtils.StartService(service);
                    else
                        Log.Info("Dienst {0} ist nicht installiert", service);
                }
                catch (Exception e)
                {
                    Log.Error(e, "Dienst {0} kann nicht gestartet werden", service);
                    started = false;
                }
            }
            try
            {
                IISInstaller.StartSites();
            }
            catch (Exception e)
            {
                Log.Error(e, "Die timeCard-Webseiten können nicht gestartet werden");
                started = false;
            }
            return started;
        }

        /// <summary>
        /// Runs a PowerShell script with the arguments; true when it ends with exit code 0.
        /// </summary>
        public static bool PerformPowerShellFromPath(out string output, string path, string args)
        {
            if (!File.Exists(path))
            {
                output = "Das Skript " + path + " fehlt.";
                return false;
            }
            return RunHost(PowerShellProgram, "-NoProfile -ExecutionPolicy Bypass -File \"" + path + "\" " + args, out output) == 0;
        }

        /// <summary>
        /// Runs a program with the arguments; true when it ends with exit code 0.
        /// </summary>
        public static bool PerformApplicationFromPath(out string output, string path, string args)
        {
            if (!File.Exists(path))
            {
                output = "Das Programm " + path + " fehlt.";
                return false;
            }
            return RunHost(path, args, out output) == 0;
        }

        /// <summary>
        /// Runs a host program (a path, or a name found on the PATH) and waits for it; returns its
        /// exit code, with its output and error output in output. -1: it could not be started.
        /// </summary>
        internal static int RunHost(string program, string args, out string output)
        {
            var startInfo = new ProcessStartInfo(program, args)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    var error = process.StandardError.ReadToEndAsync();
                    output = process.StandardOutput.ReadToEnd() + error.Result;
                    process.WaitForExit();
                    // The arguments are not logged: the SQL Server setup gets the sa password in them.
                    Log.Debug("{0} -> {1}\n{2}", program, process.ExitCode, output);
                    return process.ExitCode;
                }
            }
            catch (Win32Exception e)
            {
                output = program + ": " + e.Message;
                Log.Error(output);
                return -1;
            }
        }
    }
}

using System;
using System.IO;
using System.Management;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace Welrodex.Tc10RemoteManagementAgent.Jobs
{
    /// <summary>
    /// The gate and the state shared by the agent's remote actions (service restarts, updates), and
    /// the restart of the agent itself.
    /// </summary>
    public class CheckActions
    {
        public static readonly ILog Logger = LogManager.GetLogger(typeof(CheckActions));

        /// <summary>
        /// One action at a time.
        /// </summary>
        public static readonly SemaphoreSlim ExclusiveExecution = new SemaphoreSlim(1, 1);

        /// <summary>
        /// True while an update is being installed: no service is (re)started then.
        /// </summary>
        public static bool Updating { get; set; }

        /// <summary>
        /// Restarts the agent through its update helper ("...Updater.exe restart", started detached
        /// like the host's RestartMe), so that it comes up again with the current configuration. A
        /// missing helper is only logged.
        /// </summary>
        public static async Task RestartMe()
        {
            await Task.Run(() =>
            {
                string location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string filePath = Path.Combine(location, "Welrodex.Tc10RemoteManagementAgent.Updater.exe");
                if (!File.Exists(filePath))
                {
                    Logger.WarnFormat("Update helper not found: {0}", filePath);
                    return;
                }

                Logger.Info("Restarting Remote Management Agent ...");
                using (ManagementClass processClass = new ManagementClass("Win32_Process"))
                using (ManagementClass startupClass = new ManagementClass("Win32_ProcessStartup"))
                {
                    startupClass.Properties["CreateFlags"].Value = 0x00000008;
                    ManagementBaseObject inParams = processClass.GetMethodParameters("Create");
                    inParams["CommandLine"] = filePath + " restart";
                    inParams["ProcessStartupInformation"] = startupClass;

                    ManagementBaseObject result = processClass.InvokeMethod("Create", inParams, null);
                    if (result == null || (UInt32)result.Properties["ReturnValue"].Value != 0)
                        Logger.Warn("Restart failed");
                }
            });
        }
    }
}

using System;
using System.ServiceProcess;

namespace Welrodex.Tc10RemoteManagementAgent.Info
{
    /// <summary>
    /// Windows service state and control for the Info classes.
    /// </summary>
    public class ServiceHelper
    {
        public static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(ServiceHelper));

        /// <summary>
        /// Time that StopService and StartService wait for the new state when asked to.
        /// </summary>
        private static readonly TimeSpan StatusTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// "disabled", "running", "stopped", "paused", "stopping", "starting" or "status changing";
        /// "not installed" when the service cannot be queried.
        /// </summary>
        public static string GetServiceStatus(string serviceName)
        {
            try
            {
                if (GetStartMode(serviceName) == ServiceStartMode.Disabled)
                    return "disabled";
                using (var service = new ServiceController(serviceName))
                {

                    switch (service.Status)
                    {
                        case ServiceControllerStatus.Running:
                            return "running";
                        case ServiceControllerStatus.Stopped:
                            return "stopped";
                        case ServiceControllerStatus.Paused:
                            return "paused";
                        case ServiceControllerStatus.StopPending:
                            return "stopping";
                        case ServiceControllerStatus.StartPending:
                            return "starting";
                        default:
                            return "status changing";
                    }
                }
            }
            catch (Exception)
            {
                return "not installed";
            }
        }

        /// <summary>
        /// The start mode as the service's registry key holds it ("Start": 2 automatic, 3 manual, 4
        /// disabled ...); Manual when it cannot be read. (ServiceController.StartType is missing on
        /// Mono.)
        /// </summary>
        public static ServiceStartMode GetStartMode(string serviceName)
        {
            var start = Helpers.GetRegistryValue(@"SYSTEM\CurrentControlSet\Services\" + serviceName, "Start");
            return start is int mode && Enum.IsDefined(typeof(ServiceStartMode), mode) ? (ServiceStartMode)mode : ServiceStartMode.Manual;
        }

        /// <summary>
        /// Stops a running service; with waitForStatus it waits until it has stopped and throws if it
        /// has not.
        /// </summary>
        public static void StopService(string serviceName, bool waitForStatus)
        {
            using (var service = new ServiceController(serviceName))
            {
                if (service.Status != ServiceControllerStatus.Stopped && service.Status != ServiceControllerStatus.StopPending)
                {
                    Logger.InfoFormat("Stopping service {0} ...", serviceName);
                    service.Stop();
                }
                if (waitForStatus)
                {
                    service.WaitForStatus(ServiceControllerStatus.Stopped, StatusTimeout);
                    if (service.Status != ServiceControllerStatus.Stopped)
                        throw new ApplicationException(string.Format("Could not stop service {0}", serviceName));
                }
            }
        }

        /// <summary>
        /// Starts a stopped service; with waitForStatus it waits until it runs and throws if it does
        /// not.
        /// </summary>
        public static void StartService(string serviceName, bool waitForStatus)
        {
            using (var service = new ServiceController(serviceName))
            {
                if (service.Status == ServiceControllerStatus.Stopped)
                {
                    Logger.InfoFormat("Starting service {0} ...", serviceName);
                    service.Start();
                }
                if (waitForStatus)
                {
                    service.WaitForStatus(ServiceControllerStatus.Running, StatusTimeout);
                    if (service.Status != ServiceControllerStatus.Running)
                        throw new ApplicationException(string.Format("Could not start service {0}", serviceName));
                }
            }
        }
    }
}

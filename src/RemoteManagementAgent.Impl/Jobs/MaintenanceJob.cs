/*
 * Runs periodic housekeeping: it checks the time-card connection, logging any failure, rechecks
 * the license and, while the agent is in maintenance mode, tries to leave it. Maintenance ends
 * once backend credentials with a customer ID, username and password can be read. The agent then
 * restarts itself through CheckActions.RestartMe.
 */
using System;
using System.Threading.Tasks;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using log4net;
using Quartz;

namespace Welrodex.Tc10RemoteManagementAgent.Jobs
{
    public class MaintenanceJob : IJob
    {
        public static readonly ILog Logger = LogManager.GetLogger(typeof(MaintenanceJob));

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                await CheckTimeCardConnectionJob.Execute();
            }
            catch (Exception e)
            {
                Logger.WarnFormat("Failed to check timeCard connection: {0}", e.Message);
            }

            Startup.CheckLicense();

            // Outside maintenance mode nothing further runs.
            if (!Startup.Maintenance)
                return;

            // Try initial configuration...
            Persistence.InitCustomerId();
            // Any failure here, such as a read error or a missing value, keeps maintenance mode on
            // for the next run.
            try
            {
                var creds = Persistence.ReadCredentials("backend");
                if (String.IsNullOrEmpty(creds.CustomerId))
                    throw new ApplicationException("Need valid CustomerId");
                if (String.IsNullOrEmpty(creds.Username) || String.IsNullOrEmpty(creds.Password))
                    throw new ApplicationException("Need valid username/password for backend access");
                Logger.InfoFormat("CustomerId: {0}", creds.CustomerId);
                Logger.InfoFormat("SystemId: {0}", creds.SystemId);
                Logger.Info("Ending maintenance mode");
                Startup.Maintenance = false;
            }
            catch (Exception)
            {
                Startup.Maintenance = true;
            }

            // A restart happens only when this run cleared maintenance mode.
            if (!Startup.Maintenance)
                await CheckActions.RestartMe();
        }
    }
}

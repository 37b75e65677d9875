/*
 * Restarts the SQL Server service MSSQL$SQLTIMECARD while the IIS sites WebTerminal and
 * TerminalServer are stopped. ExecuteTask stops both sites through ServerManager, ignoring any
 * error, and restarts the service with a 20-second budget. It then starts the sites again and logs
 * each site that fails to start. RestartService shares one timeout between stopping and starting
 * the service.
 */
using Microsoft.Web.Administration;
using System;
using System.Linq;
using System.ServiceProcess;

namespace Brabenia.TimeCard.Agent.Task
{
    class RestartSQLServerTask : TcCore.TaskScheduler.TimeCardScheduledTask
    {
        public RestartSQLServerTask()
        {
            this.name = "SQL Server Bereinigung";
        }

        public override void ExecuteTask()
        {
            Agent.App.log.Fatal("Restart SQL Server");
            try
            {
                using (ServerManager manager = new ServerManager())
                {
                    foreach (var site in manager.Sites.Where(s => s.Name == "WebTerminal" || s.Name == "TerminalServer"))
                    {
                        // Stop errors are swallowed per site, so one failing site neither keeps
                        // the other from stopping nor blocks the restart.
                        try { site.Stop(); } catch { }
                    }
                }
            }
            catch { }

            Agent.App.log.Fatal("Kill all Processes connected to database");
            // RestartService logs and swallows its own errors, so the sites are started again even
            // if the restart failed.
            RestartService("MSSQL$SQLTIMECARD", 20 * 1000); // 20 seconds

            using (ServerManager manager = new ServerManager())
            {
                foreach (var site in manager.Sites.Where(s => s.Name == "WebTerminal" || s.Name == "TerminalServer"))
                {
                    try { site.Start(); } catch (Exception ex) { Agent.App.log.Error("Start der Site " + site.Name + " fehlgeschlagen: " + ex.ToString()); }
                }
            }
            Agent.App.log.Fatal("Restarted Processes ");
        }

        public static void RestartService(string serviceName, int timeoutMilliseconds)
        {
            ServiceController service = new ServiceController(serviceName);
            try
            {
                int millisec1 = Environment.TickCount;
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                // A service that is already stopped (after a crash, say) cannot be stopped; it is
                // only started.
                try
                {
                    service.Stop();
                }
                catch (InvalidOperationException) when (service.Status == ServiceControllerStatus.Stopped)
                {
                }
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                // count the rest of the timeout
                int millisec2 = Environment.TickCount;
                // The start gets whatever the stop left of the budget. With 20000 ms and a stop
                // that took 6000 ms, the start waits at most 14000 ms. If the stop wait runs out,
                // WaitForStatus throws and the start is not attempted.
                timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds - (millisec2 - millisec1));

                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch(Exception ex) 
            {
                Agent.App.log.Error("Restart SQL Server failed" + ex.ToString());
            }
        }
    }
}

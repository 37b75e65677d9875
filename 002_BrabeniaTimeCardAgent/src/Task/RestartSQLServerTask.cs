/*
 * Holds a scheduled task that sets its display name and a static helper that restarts a Windows
 * service by name within one time budget. The stop and the start share that budget, so the start
 * only gets what the stop left over. Any failure, including a timeout, is logged as an error and
 * never rethrown.
 */
using TcCore.TaskScheduler;
using Microsoft.Web.Administration;
using System;
using System.Data.SqlClient;
using System.ServiceProcess;
using WebTerminal.Models;
using System.Data.Common;
using Brabenia.TimeCard.DbMgr;
using System.Runtime.CompilerServices;

namespace Brabenia.TimeCard.Agent.Task
{
    class RestartSQLServerTask : TimeCardScheduledTask
    {
        public RestartSQLServerTask()
        {
            this.name = "SQL Server Bereinigung";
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
                // WaitForStatus throws a timeout exception if the service is not stopped in time,
                // and the catch below handles it.
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                // count the rest of the timeout
                int millisec2 = Environment.TickCount;
                // With a budget of 30000 ms and a stop that took 12000 ms, the start gets 18000
                // ms.
                timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds - (millisec2 - millisec1));

                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch (Exception ex)
            {
                App.log.Error("Restart SQL Server failed" + ex.ToString());
            }            
        }
    }
}

/*
 * Runs the licence check in two awaited steps: ExecuteWrapLics on a thread-pool thread, then
 * LicenceCheck.Check with five new contexts, an EAU context and the alllics flag. Because
 * ExecuteTask is async void, it returns to the scheduler at the first await and the rest runs
 * later. Errors there are logged as Fatal, not rethrown.
 */
using System;
using System.Threading.Tasks;
using NLog;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DatabaseUpdate;
using Brabenia.TimeCard.DbMgr;
using TcCore.Licence.Task;
using TcCore.TaskScheduler;

namespace Brabenia.TimeCard.Agent.TcTask
{
    /// <summary>
    /// Checks the licence status with the server
    /// </summary>
    public class TcLicenceCheckTask : TimeCardScheduledTask
    {
        public TcLicenceCheckTask()
        {
            this.name = "Lizenzprüfung";
        }

        public override async void ExecuteTask()
        {
            // alllics becomes true only when the WithRandomWaitForLicenseTask setting is read and
            // is anything other than "true" (case-insensitive); if reading it throws, withWait
            // stays true and alllics stays false.
            bool alllics = false;

            try
            {
                bool withWait = true;
                var appProps = new ApplicationProperties();
                try
                {
                    withWait = appProps.Get(Settings.WithRandomWaitForLicenseTask).Equals("true", StringComparison.InvariantCultureIgnoreCase);
                }
                catch (Exception ex)
                {
                    Log.Fatal(Newtonsoft.Json.JsonConvert.SerializeObject(ex));
                }
                if (!withWait)
                    alllics = true;
            }
            catch (Exception ex)
            {
                Log.Fatal(Newtonsoft.Json.JsonConvert.SerializeObject(ex));
            }

            try
            {
                Agent.App.log.Debug("Begin Check");

                await System.Threading.Tasks.Task.Run(() =>
                        {
                            TCGenerateUpdateSkripts.Instance().ExecuteWrapLics();
                        }
                    );

                await LicenceCheck.Check(Agent.App.CreateCtx(), Agent.App.CreateCtx(), Agent.App.CreateCtx(), Agent.App.CreateCtx()
                                                , alllics, new eAU_DbMgr.ContextEAU(Agent.App.InitConnectionEAU()), Agent.App.CreateCtx()
                                                );

                Agent.App.log.Fatal("LicenseTask finished.");
            }
            catch (Exception ex)
            {
                Log.Fatal("Error perfoming licencecheck in task: " + Newtonsoft.Json.JsonConvert.SerializeObject(ex));
            }
        }
    }
}

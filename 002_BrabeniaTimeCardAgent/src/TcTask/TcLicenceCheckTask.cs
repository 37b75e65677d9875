/*
 * Reads the random-wait setting, then runs the licence wrapping of the update-script generator on
 * a thread-pool thread, and finally awaits the licence check. The check gets several newly created
 * contexts plus one built on the InitConnectionEAU connection. The alllics flag passed to the
 * check is true only when the setting reads "true", ignoring case. Each stage catches its own
 * errors and logs them as fatal JSON. A failure in the wrapping step therefore skips the check,
 * but no exception leaves the task.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Web.Administration;
using Brabenia.TimeCard.Core;
using Newtonsoft.Json;
using NLog;
using TcCore.Licence.Task;
using Brabenia.TimeCard.DatabaseUpdate;
using CommonDBMgr;

namespace Brabenia.TimeCard.Agent.TcTask
{
    public class TcLicenceCheckTask : TcCore.TaskScheduler.TimeCardScheduledTask
    {
        public TcLicenceCheckTask() : base()
        {
            this.name = "Lizenzprüfung";
        }

        public async override void ExecuteTask()
        {
            bool alllics = false;

            try
            {
                var wait = true;
                Core.ApplicationProperties p = new Core.ApplicationProperties();
                try
                {
                    // wait starts as true, so if reading the setting throws (for example on a null
                    // value, where Equals cannot be called), alllics stays false.
                    wait = p.Get(Core.Settings.WithRandomWaitForLicenseTask).Equals("true", StringComparison.InvariantCultureIgnoreCase);
                }
                catch (Exception ex)
                {
                    Log.Fatal(JsonConvert.SerializeObject(ex));
                }

                if (!wait)
                {
                    alllics = true;
                }
            }
            catch (Exception ex)
            {
                Log.Fatal(JsonConvert.SerializeObject(ex));
            }

            try
            {
                Agent.App.log.Debug("Begin Check");
                // Awaiting the Task.Run call brings exceptions from the wrapping step into the
                // catch below, which also skips the licence check.
                await Task.Run(() =>
                {
                    Brabenia.TimeCard.DatabaseUpdate.TCGenerateUpdateSkripts.Instance().ExecuteWrapLics(null, null);
                });

                await LicenceCheck.Check(Agent.App.CreateCtx(), Agent.App.CreateCtx(), Agent.App.CreateCtx(), alllics, new eAU_DbMgr.ContextEAU(Agent.App.InitConnectionEAU()), Agent.App.CreateCtx());
                Agent.App.log.Fatal("LicenseTask finished.");
            }
            catch (Exception ex)
            {
                Log.Fatal("Error perfoming licencecheck in task: " + JsonConvert.SerializeObject(ex));
            }
        }
    }
}

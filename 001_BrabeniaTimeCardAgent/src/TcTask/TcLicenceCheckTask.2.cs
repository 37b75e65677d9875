/*
 * Scheduled task that decides from an application setting whether the licence check should run
 * immediately, then runs the check. The check gets three separate database contexts plus an EAU
 * context. Errors while reading the setting are logged as fatal, and the check still runs with the
 * default flag.
 */
using Newtonsoft.Json;
using Brabenia.TimeCard.Core;
using System;
using TcCore.Licence.Task;
using TcCore.TaskScheduler;

namespace Brabenia.TimeCard.Agent.TcTask
{
    public class TcLicenceCheckTask : TimeCardScheduledTask
    {
        public TcLicenceCheckTask()
        {
            name = "Lizenzprüfung";
        }

        public override async void ExecuteTask()
        {
            // Default is no immediate run; only a successfully read setting that is not "true"
            // changes it.
            bool sofortigerTasklauf = false;

            try
            {
                var ran = true;
                var setting = new ApplicationProperties();
                try
                {
                    // The comparison ignores case, so "TRUE" or "True" keep the random wait; any
                    // other value turns it off.
                    ran = setting.Get(Settings.WithRandomWaitForLicenseTask).Equals("true", StringComparison.InvariantCultureIgnoreCase);
                }
                catch (Exception e)
                {
                    Log.Fatal($"{JsonConvert.SerializeObject(e)}");
                }

                // Trace: a value of "false" gives ran=false and sofortigerTasklauf=true. If the
                // read throws, ran stays true and the flag stays false.
                if (!ran) sofortigerTasklauf = true;
            }
            catch (Exception e)
            {
                Log.Fatal($"{JsonConvert.SerializeObject(e)}");
            }
            App.log.Debug("Begin Check");
            await LicenceCheck.Check
                                (App.CreateCtx(), 
                                App.CreateCtx(),
                                App.CreateCtx(),
                                sofortigerTasklauf, 
                                new eAU_DbMgr.ContextEAU(App.InitConnectionEAU()));

            App.log.Fatal("LicenseTask finished.");
        }
    }
}

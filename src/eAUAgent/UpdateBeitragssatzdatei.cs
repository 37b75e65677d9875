/*
 * Scheduled task that calls HealthInsuranceV2.Update with a fresh, disposed context and writes the
 * text it returns to the Debug log. Exceptions are logged and not rethrown.
 */
using static eAU_Agent.eAU_Agent_Service;
using eAU_Entity.EntityFramework;
using eAU_Manager;
using NLog;
using System;

namespace eAU_Agent
{
    public class UpdateBeitragssatzdatei : EAUScheduledTask
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();

        public UpdateBeitragssatzdatei()
        {
            name = "Update Beitragssatzdatei";
        }
     
        public override void ExecuteTask()
        {
            try
            {
                log.Debug("Aktualisiere Stammdatendatei");
                using (eAU_TIMECARDEntities ctx = new eAU_TIMECARDEntities(App.ConnectionString))
                {
                    string log_ = HealthInsuranceV2.Update(ctx);
                    // A null or empty result from Update means nothing is logged.
                    if (!String.IsNullOrEmpty(log_)) {
                        log.Debug(log_); 
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the outer message, its stack trace and the first inner message reach the
                // log.
                log.Debug("Fehler beim Aktualisieren der Stammdatendatei " + ex.Message);
                log.Debug("StackTrace: " + ex.StackTrace);
                if (ex.InnerException != null && !String.IsNullOrEmpty(ex.InnerException.Message))
                {
                    log.Debug("Inner exception " + ex.InnerException.Message);
                }
            }
        }
    }
}

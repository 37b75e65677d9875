/*
 * Scheduled task that builds new request files, hands them to Dakota.ProcessData for transfer, and
 * fetches and checks responses only when that transfer call returns 0. Each of the three helpers
 * opens and disposes its own eAU_TIMECARDEntities context from App.ConnectionString, so the steps
 * share no tracked entities. Any exception from the chain is caught and written to the Debug log,
 * so the scheduler never sees a failure.
 */
using static eAU_Agent.eAU_Agent_Service;
using eAU_Entity.EntityFramework;
using eAU_Manager.core;
using NLog;
using System;

namespace eAU_Agent
{
    public class GenerateNeweAURequest : EAUScheduledTask
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();

        public GenerateNeweAURequest()
        {
            // Sets the name field that this class inherits from EAUScheduledTask.
            name = "Generiere neue eAU Abbfragen";
        }

        public override void ExecuteTask()
        {
            try
            {
                // When CreateXMLRequestFile returns false, this run transfers nothing and reads no
                // responses.
                if (CreateEAURequests())
                {
                    log.Debug("Übertrage Daten mittels dakota");
                    // Any non-zero result from ProcessData skips ReadResponse for this run.
                    if (ProcessRequests() == 0)
                    {
                        log.Debug("Keine neuen Anfragen, hole nun neue eAU Antworten");
                        ReadResponse();
                    }
                    log.Debug("Übertragen der Daten mittels dakota beendet");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown. Only the outer message, its stack trace and the
                // first inner message are logged.
                log.Debug("Fehler beim Generieren der neuen eAU Anfragen und Auswerten der Rückmeldungen " + ex.Message);
                log.Debug("StackTrace: " + ex.StackTrace);
                if (ex.InnerException != null && !String.IsNullOrEmpty(ex.InnerException.Message))
                {
                    log.Debug("Inner exception " + ex.InnerException.Message);
                }
            }
        }


        private Boolean CreateEAURequests()
        {
            Boolean ret = false;
            using (eAU_TIMECARDEntities ctx = new eAU_TIMECARDEntities(App.ConnectionString))
            {
                ret = EAURequestGen.CreateXMLRequestFile(ctx, false);
            }
            return ret;
        }

        private int ProcessRequests()
        {
            int ret = 0;
            using (eAU_TIMECARDEntities ctx = new eAU_TIMECARDEntities(App.ConnectionString))
            {
                ret = Dakota.ProcessData(ctx);
            }
            return ret;
        }

        private void ReadResponse()
        {
            using (eAU_TIMECARDEntities ctx = new eAU_TIMECARDEntities(App.ConnectionString))
            {
                int whichResponse = 0;
                // whichResponse starts at 0, which matches none of the codes below.
                Boolean isAvailable = Dakota.CheckStatus(ctx, out whichResponse);
                if (isAvailable) {
                    // Codes 100, 101, 300 and 301 run Stammdatenupdate, while 200 and 201 run
                    // Datensicherung. Any available code, including others, still queues a status
                    // request and calls ProcessData again.
                    if (whichResponse == 100 || whichResponse == 101 || whichResponse == 300 || whichResponse == 301) {
                        Dakota.Stammdatenupdate(ctx);
                    }
                    if (whichResponse == 200 || whichResponse == 201) {
                        Dakota.Datensicherung(ctx);
                    }
                    Dakota.InsertStatusRequest();
                    Dakota.ProcessData(ctx);
                }
                // This runs whether or not CheckStatus reported anything available.
                EAUResponseReader.ReadResponse(ctx);
                EAUResponseReader.CheckErrors(ctx);
            }
        }

    }

}

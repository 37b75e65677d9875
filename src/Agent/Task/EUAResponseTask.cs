/*
 * Transfers eAU responses from the eAU database into the TimeCard database on each scheduled run.
 */
using eAU_DbMgr;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.WebServer.EAU;
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace Brabenia.TimeCard.Agent.Task
{
    internal class EUAResponseTask : TcCore.TaskScheduler.TimeCardScheduledTask
    {
        public EUAResponseTask()
        {
            name = "Auswertung eAU der Antworten";
        }

        public override void ExecuteTask()
        {
            try
            {
                Agent.App.log.Debug("eAU Antworten werden ausgewertet ...");

                using (CtxTcPublic Context = Agent.App.CreatePublicCtx())
                {
                    // The eAU context is disposed before SaveChanges runs on the public context,
                    // so what gets written is what TransferEAUtoTimecardDB left tracked there.
                    using (ContextEAU Context2 = new ContextEAU(Agent.App.InitConnectionEAU()))
                    {
                        EAUResponse.TransferEAUtoTimecardDB(Context, Context2);
                    }
                    Context.SaveChanges();
                }
            }
            catch (Exception e)
            {
                // Failures are logged at Debug level and the run ends without saving.
                Agent.App.log.Debug("Auswertung der eAU Antworten gescheitert..." + e?.ToString());
            }
        }
    }
}

/*
 * Runs one scheduled pass that reads eAU responses from their own database, transfers them into
 * the time-card database and then commits the time-card changes. Any exception is logged at debug
 * level and swallowed, so the scheduler keeps running.
 */
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Threading.Tasks;
using TcCore.TaskScheduler;
using NLog;
using Brabenia.TimeCard.DbMgr;


namespace Brabenia.TimeCard.Agent.Task
{
    class EUAResponseTask : TimeCardScheduledTask
    {
        public EUAResponseTask()
        {
            this.name = "Auswertung eAU der Antworten";
        }

        public override void ExecuteTask()
        {
            try
            {
                App.log.Debug("eAU Antworten werden ausgewertet ...");

                using (var cTc = App.CreatePublicCtx())
                {
                    using (var eau = new eAU_DbMgr.ContextEAU(App.InitConnectionEAU()))
                    {
                        WebServer.EAU.EAUResponse.TransferEAUtoTimecardDB(cTc, eau);
                    }

                    // Saving happens only after the transfer has returned and the eAU context is
                    // disposed, so a failed transfer leaves the time-card context unsaved.
                    cTc.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                App.log.Debug("Auswertung der eAU Antworten gescheitert..." + ex);
            }
        }        
    }
}

/*
 * Sends mail through a Sendmail instance on a public context that stays open until the awaited
 * send finishes. Errors are logged at debug level with their message and stack trace.
 */
using Brabenia.TimeCard.Core;
using System;
using System.Threading.Tasks;

namespace Brabenia.TimeCard.Agent.TcTask
{
    class SendmailTask : TcCore.TaskScheduler.TimeCardScheduledTask
    {
        public SendmailTask() : base()
        {
            this.name = "Mails verschicken";
        }

        /// <summary>
        /// Because the method is async void, the scheduler gets control back at the first
        /// incomplete await, while the using block keeps the context alive until the send
        /// completes.
        /// </summary>
        public async override void ExecuteTask()
        {
            using (var ctx = Agent.App.CreatePublicCtx())
            {
                try
                {
                    var m = new Sendmail();
                    await m.Send(ctx);
                }
                catch (Exception ex)
                {
                    Agent.App.log.Debug("Fehler beim E-Mail Versand: " + ex.Message + " " + ex.StackTrace);
                }
            }
        }
    }
}

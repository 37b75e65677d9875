using System;
using System.Net.Mail;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using TcCore;
using TcCore.TaskScheduler;

namespace Brabenia.TimeCard.Agent.TcTask
{
    internal class SendmailTask : TimeCardScheduledTask
    {
        public SendmailTask()
        {
            this.name = "Mails verschicken";
        }

        // use async method to send mail - a task
        public override async void ExecuteTask()
        {
            // Because ExecuteTask is async void, it returns to the scheduler at the first await.
            // The context is disposed only after Send completes, and errors from creating the
            // context and from Send are caught here.
            try
            {
                using (var db = Agent.App.CreatePublicCtx())
                {
                    var sendMail = new Sendmail();
                    await sendMail.Send(db);
                }
            }
            catch (Exception ex)
            {
                Agent.App.log.Debug("Fehler beim E-Mail Versand: " + ex.Message + " " + ex.StackTrace);
            }
        }
    }
}

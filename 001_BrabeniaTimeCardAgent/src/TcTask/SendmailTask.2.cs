/*
 * Scheduled task that opens a public database context, passes it to a new mail sender and waits
 * for sending to finish; failures are logged with message and stack trace, and the context is
 * disposed either way.
 */
using System;
using Brabenia.TimeCard.Core;
using TcCore.TaskScheduler;

namespace Brabenia.TimeCard.Agent.TcTask {
    class SendmailTask : TimeCardScheduledTask {
        public SendmailTask() {
            name = "Mails verschicken";
        }

        public override void ExecuteTask() {
            using( var dbTc = App.CreatePublicCtx() ) {
                try {
                    var mailer = new Sendmail();
                    // Blocking on the awaiter keeps ExecuteTask from returning before sending
                    // ends, and it rethrows the original exception rather than an
                    // AggregateException, so the catch below sees it directly.
                    mailer.Send( dbTc ).GetAwaiter().GetResult();

                }
                catch ( Exception e ) {
                    App.log.Debug( "Fehler beim E-Mail Versand: " + e.Message + " " + e.StackTrace );
                }
            }           
        }

    }
}

/*
 * Scheduled task that starts the daily recalculation of balances through DataBaseFunctions with
 * the agent's application object, logging the start and any immediate failure at Debug level.
 */
using System;
using System.Net.Mail;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using TcCore;
using TcCore.Calculations;
using TcCore.Mail;
using TcCore.TaskScheduler;

namespace Brabenia.TimeCard.Agent.TcTask
{
    internal class RecalculateBallanceTask : TimeCardScheduledTask
    {
        public RecalculateBallanceTask()
        {
            this.name = "Tägliche Saldenberechnung";
        }

        public override void ExecuteTask()
        {
            try
            {
                Agent.App.log.Debug("Salden werden neu berechnet...");
                // The call is not awaited, so this catch only sees errors raised before it
                // returns.
                DataBaseFunctions.RecalculateDailyBalancesAsync(Agent.App, true);
            }
            catch (Exception ex)
            {
                // The whole exception text, stack trace included, goes to the log only at Debug
                // level, so it is not recorded when that level is off.
                Agent.App.log.Debug("Saldenberechnung gescheitert..." + ex?.ToString());
            }
        }
    }
}

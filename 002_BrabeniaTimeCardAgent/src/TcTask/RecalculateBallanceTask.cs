/*
 * Starts the daily balance recalculation through the shared calculation helper for the agent
 * application, passing true as its flag. Any exception thrown by the call is caught and logged at
 * debug level together with the full exception text.
 */
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using System;

namespace Brabenia.TimeCard.Agent.TcTask
{
    class RecalculateBallanceTask : TcCore.TaskScheduler.TimeCardScheduledTask
    {
        public RecalculateBallanceTask() : base()
        {
            this.name = "Tägliche Saldenberechnung";
        }

        public override void ExecuteTask()
        {
            try
            {
                Agent.App.log.Debug("Salden werden neu berechnet...");
                TcCore.Calculations.DataBaseFunctions.RecalculateDailyBalancesAsync(Agent.App, true);
            }
            catch (Exception ex)
            {
                Agent.App.log.Debug("Saldenberechnung gescheitert..." + ex);
            }
        }
    }
}

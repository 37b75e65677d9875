/*
 * Scheduled task that starts the daily balance recalculation through the shared database
 * functions, logging when it begins and logging any exception raised while starting the call.
 */
using Brabenia.TimeCard.Core;
using TcCore.Calculations;
using TcCore.TaskScheduler;

namespace Brabenia.TimeCard.Agent.TcTask {
    class RecalculateBallanceTask : TimeCardScheduledTask {
        public RecalculateBallanceTask() {
            name = "Tägliche Saldenberechnung";
        }

        public override void ExecuteTask() {
            try {
                App.log.Debug("Salden werden neu berechnet...");

                DataBaseFunctions.RecalculateDailyBalancesAsync(App , true);
            }
            catch ( System.Exception ex ) {
                App.log.Debug( "Saldenberechnung gescheitert..." + ex );
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using NLog;

namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// Retry policy for SQL Server commands. Only the error numbers listed below count as
    /// temporary, and every other failure is passed straight to the caller.
    /// </summary>
    public class TcExecutionRetryStrategy : DbExecutionStrategy
    {
        Logger Log { get; set; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Error numbers that are retried. A number added here is retried by every context that
        /// uses this strategy.
        /// </summary>
        readonly List<int> _errorCodesToRetry = new List<int>
        {
            121,   // TCP-Zeitüberschreitung  
            1204,  //  * SqlException 1204:  "A lock could not be acquired because of memory pressure. Wait a while and try again. If the problem persists, reduce memory pressure or increase available memory."
            1205,  //  * SqlException 1205:  "Transaction (Process ID %ld) was deadlocked on resources with another process and has been chosen as the deadlock victim. Rerun the transaction."
            10054, //  * SqlException 10054: "Der Remotehost hat eine bestehende Verbindung erzwungen."
            10060  //  * SqlException 10060: "A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond.", 
        };

        public TcExecutionRetryStrategy(int maxRetryCount, TimeSpan maxDelay) : base(maxRetryCount, maxDelay)
        {
        }

        /// <summary>
        /// Returns true as soon as any one error in the exception is in the retry list. The first
        /// match is logged at Fatal level, once per attempt.
        /// </summary>
        protected override bool ShouldRetryOn(Exception exception)
        {
            if (exception is SqlException ex)
            {
                foreach (SqlError err in ex.Errors)
                {
                    if (_errorCodesToRetry.Contains(err.Number))
                    {
                        Log.Fatal("SQL execution failed due to temporary error(s): " + err
                                      + " - Execution will be retried.");

                        return true;
                    }
                }
            }

            // Non-SQL exceptions, and SQL errors whose numbers are all outside the list, are never
            // retried.
            return false;
        }
    }
}

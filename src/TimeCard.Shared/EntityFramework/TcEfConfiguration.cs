/*
 * DbConfiguration subclass that sets the SQL Server execution strategy to
 * TcExecutionRetryStrategy.
 */
using System;
using System.Data.Entity;
using NLog;

namespace Brabenia.TimeCard.EntityFramework
{
    public class TcEfConfiguration : DbConfiguration
    {
        Logger Log { get; set; } = LogManager.GetCurrentClassLogger();

        private int maxRetryCount = 3;
        TimeSpan maxDelay = TimeSpan.FromSeconds(10);

        public TcEfConfiguration()
        {
            // The factory reads maxRetryCount and maxDelay when it runs, giving 3 retries and at
            // most 10 seconds between them.
            SetExecutionStrategy(
                "System.Data.SqlClient",
                () => new TcExecutionRetryStrategy(maxRetryCount, maxDelay));
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using Brabenia.TimeCard.Core;
using eAU_Agent;
using TimeCard.Tests.Shared;
using Xunit;

namespace eAU.Tests
{
    /// <summary>
    /// The eAU Agent as the service builds it, over the run's eAU_TIMECARD database (made from the
    /// scripts, behind the SQL Server stand-in in the test process: tests/Shared): its settings in
    /// the tests' registry (the stand-in on 127.0.0.1, the login sa, a log folder of its own), then
    /// its constructor (configuration, logging, connection string). Its jobs run as the scheduler
    /// runs them.
    /// </summary>
    public sealed class EauAgent : IDisposable
    {
        public TimeCardSqlServer Sql { get; }

        public EauAgent()
        {
            TestMachine.Use();
            Sql = new TimeCardSqlServer(demo: false);
            if (TimeCardSqlServer.Unavailable != null || Sql.Failure != null)
                return;

            var config = new ApplicationProperties();
            config.Add(Settings.DATASOURCE, "127.0.0.1");
            config.Add(Settings.DATABASE_PORT, Sql.Port.ToString());
            config.Add(Settings.DATABASE_USER, "sa");
            config.Add(SecretSettings.DATABASEPASSWD, Sql.SaPassword);
            config.Add(Settings.WorkingLogPath, Path.Combine(TestMachine.Root, "log"));
            config.Add(Settings.LogLevel, "Debug");
            new eAU_Agent_Service();
        }

        /// <summary>One run of the job "Generiere neue eAU Abbfragen".</summary>
        public void GenerateNeweAURequest()
        {
            Sql.Check();
            new GenerateNeweAURequest().ExecuteTask();
        }

        /// <summary>PostgreSQL SQL on the eAU database (as its superuser), with @name parameters.</summary>
        public List<object[]> Query(string sql, params (string Name, object Value)[] parameters) => Sql.Query("eau_timecard", sql, parameters);

        public void Dispose()
        {
            Sql.Dispose();
        }
    }

    /// <summary>A fact that needs the run's databases; skipped with the reason when they can't be had.</summary>
    public sealed class DatabaseFactAttribute : FactAttribute
    {
        public DatabaseFactAttribute()
        {
            if (TimeCardSqlServer.Unavailable != null)
                Skip = TimeCardSqlServer.Unavailable;
        }
    }
}

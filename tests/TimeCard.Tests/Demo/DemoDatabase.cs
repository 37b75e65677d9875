using System;
using TcCore.DbConnectionString;
using TimeCard.Tests.Shared;

namespace Brabenia.TimeCard.Tests.Demo
{
    /// <summary>
    /// The demo data test's TIMECARD database: timecard of a SQL Server of its own with the demo seed that
    /// create.sh fills with TIMECARD_DEMO=1 (tests/Shared/TimeCardSqlServer.cs: a PostgreSQL cluster, the
    /// stand-in in this process), reached as sa.
    /// </summary>
    public sealed class DemoDatabase : IDisposable
    {
        private readonly TimeCardSqlServer sql = new TimeCardSqlServer(demo: true);

        /// <summary>The TIMECARD model's connection string to the database through the stand-in.</summary>
        public string Connection => ConnectionStringFactory.CreateConnection("sa", sql.SaPassword, "127.0.0.1," + sql.Port, null, "TIMECARD");

        /// <summary>Runs SQL on the database; the output rows, fields split at '|'.</summary>
        public string[][] Sql(string script) => sql.Psql("timecard", script);

        public void Dispose() => sql.Dispose();
    }
}

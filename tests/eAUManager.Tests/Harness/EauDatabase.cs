using System;
using eAU_DbMgr.Database;
using TcCore.DbConnectionString;
using TimeCard.Tests.Shared;
using Xunit;

namespace eAUManager.Tests.Harness
{
    /// <summary>
    /// The tests' eAU database: eAU_TIMECARD of a SQL Server of their own (tests/Shared/TimeCardSqlServer.cs:
    /// a PostgreSQL cluster laid out by create.sh, the stand-in in this process), reached as the eAU Manager
    /// is set up to reach it (the login sa).
    /// </summary>
    public sealed class EauDatabase : IDisposable
    {
        private readonly TimeCardSqlServer sql = new TimeCardSqlServer(demo: false);

        /// <summary>The session object of a signed-in browser: the eAU database through the stand-in.</summary>
        public eAUWebclient Client() =>
            new eAUWebclient(ConnectionStringFactory.CreateEAUConnection("127.0.0.1", sql.SaPassword, true, sql.Port.ToString(), "sa", "eAU_TIMECARD"));

        /// <summary>Runs SQL on the eAU database and gives back the output rows, fields split at '|'.</summary>
        public string[][] Sql(string script) => sql.Psql("eau_timecard", script);

        public void Dispose() => sql.Dispose();
    }

    [CollectionDefinition("eAU database")]
    public sealed class EauDatabaseCollection : ICollectionFixture<EauDatabase>
    {
    }

    /// <summary>A fact that needs the eAU database; skipped with the reason when it can't be had.</summary>
    public sealed class DatabaseFactAttribute : FactAttribute
    {
        public DatabaseFactAttribute()
        {
            if (TimeCardSqlServer.Unavailable != null)
                Skip = TimeCardSqlServer.Unavailable;
        }
    }
}

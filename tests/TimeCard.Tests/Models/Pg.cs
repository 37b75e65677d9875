using System;
using TimeCard.Tests.Shared;
using Xunit;

namespace Brabenia.TimeCard.Tests.Models
{
    /// <summary>
    /// psql against the PostgreSQL databases that stand for the SQL Server databases, as
    /// stubs/SqlServer/databases/create.sh makes them (without the demo seed), in a cluster of the tests' own
    /// (tests/Shared/TimeCardSqlServer.cs).
    /// </summary>
    public sealed class Pg : IDisposable
    {
        private readonly TimeCardSqlServer sql = new TimeCardSqlServer(demo: false);

        /// <summary>Runs a script in one transaction that is rolled back; returns its result rows (fields split at '|').</summary>
        public string[][] Query(string db, string script) => sql.Psql(db, "BEGIN;\n" + script + "\nROLLBACK;\n");

        public void Dispose() => sql.Dispose();
    }

    /// <summary>A fact that needs PostgreSQL: skipped only when PostgreSQL's server programs are missing.</summary>
    public sealed class PostgresFactAttribute : FactAttribute
    {
        public PostgresFactAttribute()
        {
            Skip = TimeCardSqlServer.Unavailable;
        }
    }
}

using System;
using TimeCard.Tests.Shared;
using Xunit;

namespace Brabenia.TimeCard.Tests.Models
{
    /// <summary>
    /// The databases as stubs/SqlServer/databases/create.sh makes them (without the demo seed), behind the
    /// SQL Server stand-in, in a cluster of the tests' own (tests/Shared/TimeCardSqlServer.cs).
    /// </summary>
    public sealed class Pg : IDisposable
    {
        public readonly TimeCardSqlServer Sql = new TimeCardSqlServer(demo: false);

        public void Dispose() => Sql.Dispose();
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

using System;
using System.IO;
using System.Linq;
using TimeCard.Tests.Shared;

namespace TerminalServer.Tests.Harness
{
    /// <summary>
    /// The tests' TIMECARD database: timecard of a SQL Server of their own (tests/Shared/TimeCardSqlServer.cs:
    /// a PostgreSQL cluster laid out by create.sh, the stand-in in this process), reached as the TerminalServer
    /// is set up to reach it (the login BrabeniaAgent). TerminalServerFixture holds the one of the run; the
    /// tests and the hosted site reach it through the static members.
    /// </summary>
    public sealed class TimecardDatabase : IDisposable
    {
        public const string Database = "TIMECARD";
        public const string Login = "BrabeniaAgent";

        private static TimeCardSqlServer sql;

        /// <summary>Why the database tests can't run, or null.</summary>
        public static string Unavailable => TimeCardSqlServer.Unavailable;

        public int Port => sql.Port;
        public string Password => sql?.AgentPassword ?? "";

        public TimecardDatabase()
        {
            if (Unavailable == null)
                sql = new TimeCardSqlServer(demo: false);
        }

        /// <summary>
        /// Empties the tables (each table with rows, those that others refer to after them) and starts the used
        /// identities again at 1, fills in the default records and the demo seed (stubs/SqlServer/databases/
        /// timecard.defaults.sql: settings, region, the absences, the person TcAdmin; seed.sql: the group "Firma",
        /// TcAdmin in it without licence), then the given SQL.
        /// </summary>
        public static void Reset(string script = "")
        {
            sql.Psql("timecard", $@"DO $$ DECLARE r record; used boolean; refused integer; passes integer := 0; BEGIN
    LOOP
        refused := 0;
        FOR r IN SELECT c.relname FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace WHERE n.nspname = 'dbo' AND c.relkind = 'r' LOOP
            EXECUTE format('SELECT EXISTS (SELECT 1 FROM dbo.%I)', r.relname) INTO used;
            IF used THEN
                BEGIN
                    EXECUTE format('DELETE FROM dbo.%I', r.relname);
                EXCEPTION WHEN foreign_key_violation THEN
                    refused := refused + 1;
                END;
            END IF;
        END LOOP;
        passes := passes + 1;
        EXIT WHEN refused = 0 OR passes > 10;
    END LOOP;
    FOR r IN SELECT sequencename FROM pg_sequences WHERE schemaname = 'dbo' AND last_value IS NOT NULL LOOP
        EXECUTE format('ALTER SEQUENCE dbo.%I RESTART', r.sequencename);
    END LOOP;
END $$;
\i {Path.Combine(TimeCardSqlServer.Repo, "stubs", "SqlServer", "databases", "timecard.defaults.sql")}
\i {Path.Combine(TimeCardSqlServer.Repo, "stubs", "SqlServer", "databases", "seed.sql")}
" + script);
        }

        /// <summary>Runs SQL on the tests' database and gives back the output rows, fields split at '|'.</summary>
        public static string[][] Sql(string script) => sql.Psql("timecard", script);

        /// <summary>The one line that the SQL selects, as it is.</summary>
        public static string Scalar(string script) => string.Join("\n", Sql(script).Select(row => string.Join("|", row)));

        public void Dispose() => sql?.Dispose();
    }

    /// <summary>A fact that needs the TIMECARD database; skipped with the reason when it can't be had.</summary>
    public sealed class DatabaseFactAttribute : Xunit.FactAttribute
    {
        public DatabaseFactAttribute()
        {
            if (TimecardDatabase.Unavailable != null)
                Skip = TimecardDatabase.Unavailable;
        }
    }

    /// <summary>A theory that needs the TIMECARD database; skipped with the reason when it can't be had.</summary>
    public sealed class DatabaseTheoryAttribute : Xunit.TheoryAttribute
    {
        public DatabaseTheoryAttribute()
        {
            if (TimecardDatabase.Unavailable != null)
                Skip = TimecardDatabase.Unavailable;
        }
    }
}

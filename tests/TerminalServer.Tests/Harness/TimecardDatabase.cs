using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TerminalServer.Tests.Harness
{
    /// <summary>
    /// A TIMECARD database of the tests' own, as tests/eAUManager.Tests' EauDatabase makes its eAU one:
    /// the database terminalserver_test in the PostgreSQL that stubs/SqlServer/start-postgres.sh starts,
    /// laid out anew from the stand-in's scripts (stubs/SqlServer/databases/timecard*.sql), reached as SQL
    /// Server through the stand-in (stubs/SqlServer), which this starts on a free port. PostgreSQL is
    /// administered as create.sh does: PGHOST/PGPORT/PGUSER/PGPASSWORD when PGUSER is set, else the local
    /// cluster's postgres user (as root).
    /// </summary>
    public sealed class TimecardDatabase : IDisposable
    {
        public const string Database = "terminalserver_test";
        public const string Login = "terminalserver_test";
        public const string Password = "TerminalServer#Test1";

        public static readonly string Repo = FindRepo();
        private static readonly string Scripts = Path.Combine(Repo, "stubs", "SqlServer", "databases");
        private Process server;

        /// <summary>Why the database tests can't run, or null.</summary>
        public static readonly string Unavailable = Probe();

        public int Port { get; private set; }

        public TimecardDatabase()
        {
            if (Unavailable != null)
                return;
            Psql("postgres", $@"SELECT NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = '{Login}') AS create_role,
       NOT EXISTS (SELECT 1 FROM pg_database WHERE datname = '{Database}') AS create_db \gset
\if :create_role
CREATE ROLE {Login} LOGIN PASSWORD '{Password}';
\endif
\if :create_db
CREATE DATABASE {Database} OWNER {Login};
\endif
ALTER DATABASE {Database} SET search_path = dbo, public;");
            Psql(Database, $@"SET ROLE {Login};
DROP SCHEMA IF EXISTS dbo CASCADE;
CREATE SCHEMA dbo;
CREATE DOMAIN dbo.tinyint AS smallint CHECK (VALUE BETWEEN 0 AND 255);
CREATE DOMAIN dbo.datetime AS timestamp(3);
\i {Path.Combine(Scripts, "timecard.tables.sql")}
\i {Path.Combine(Scripts, "timecard.sql")}");

            Port = FreePort();
            string exe = Path.Combine(Repo, "stubs", "SqlServer", "bin", "Debug", "net48", "SqlServer.exe");
            server = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" --port {Port} --pg-port {PgPort}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            server.ErrorDataReceived += (s, e) => { };
            server.BeginErrorReadLine();
            string line = server.StandardOutput.ReadLine();
            if (line == null || !line.Contains("listening"))
            {
                Dispose();
                throw new InvalidOperationException("The SQL Server stand-in did not start: " + line);
            }
            new Thread(() => { while (server.StandardOutput.ReadLine() != null) { } }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Empties the tables (each table with rows, those that others refer to after them) and starts the used
        /// identities again at 1, fills in the demo seed (stubs/SqlServer/databases/seed.sql: settings, region,
        /// the group "Firma", the absences, the person TcAdmin without licence), then the given SQL.
        /// </summary>
        public static void Reset(string sql = "")
        {
            Psql(Database, $@"SET ROLE {Login};
SET search_path = dbo, public;
DO $$ DECLARE r record; used boolean; refused integer; passes integer := 0; BEGIN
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
\set tcadmin_pw ''
\i {Path.Combine(Scripts, "seed.sql")}
" + sql);
        }

        /// <summary>Runs SQL on the tests' database (as its owner) and gives back the output rows, fields split at '|'.</summary>
        public static string[][] Sql(string sql)
        {
            string output = Psql(Database, $"SET ROLE {Login};\nSET search_path = dbo, public;\n" + sql);
            return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split('|')).ToArray();
        }

        /// <summary>The one line that the SQL selects, as it is.</summary>
        public static string Scalar(string sql) => Psql(Database, $"SET ROLE {Login};\nSET search_path = dbo, public;\n" + sql).TrimEnd('\n');

        public void Dispose()
        {
            if (server != null && !server.HasExited)
            {
                server.Kill();
                server.WaitForExit(5000);
            }
        }

        private static int PgPort => int.TryParse(Environment.GetEnvironmentVariable("PGPORT"), out int p) ? p : 5432;

        private static string Probe()
        {
            if (!File.Exists(Path.Combine(Repo, "stubs", "SqlServer", "bin", "Debug", "net48", "SqlServer.exe")))
                return "the SQL Server stand-in is not built (dotnet build stubs/SqlServer/SqlServer.csproj)";
            try
            {
                Psql("postgres", "SELECT 1;");
                return null;
            }
            catch (Exception e)
            {
                return "PostgreSQL can't be reached (stubs/SqlServer/start-postgres.sh starts it): " + e.Message;
            }
        }

        private static string Psql(string database, string script)
        {
            bool admin = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PGUSER"));
            string args = "-X -q -A -t -v ON_ERROR_STOP=1 -p " + PgPort + " -d " + database + (admin ? " -h " + (Environment.GetEnvironmentVariable("PGHOST") ?? "127.0.0.1") : "");
            var start = new ProcessStartInfo(admin ? "psql" : "runuser", admin ? args : "-u postgres -- psql " + args)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["PGOPTIONS"] = "-c client_min_messages=warning";
            using (Process p = Process.Start(start))
            {
                p.StandardInput.Write(script);
                p.StandardInput.Close();
                var error = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new InvalidOperationException("psql: " + error.Result.Trim());
                return output;
            }
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string FindRepo()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (dir != null && !File.Exists(Path.Combine(dir, "Directory.Build.props")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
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

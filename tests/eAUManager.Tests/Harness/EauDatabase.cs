using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using eAU_DbMgr.Database;
using TcCore.DbConnectionString;
using Xunit;

namespace eAUManager.Tests.Harness
{
    /// <summary>
    /// An eAU database of the tests' own: the database eaumanager_test in the PostgreSQL that
    /// stubs/SqlServer/start-postgres.sh starts, laid out anew from the stand-in's scripts of
    /// eAU_TIMECARD (stubs/SqlServer/databases/eau_timecard*.sql), reached as SQL Server through the
    /// stand-in (stubs/SqlServer), which this starts on a free port. PostgreSQL is administered as
    /// stubs/SqlServer/databases/create.sh does: PGHOST/PGPORT/PGUSER/PGPASSWORD when PGUSER is set,
    /// else the local cluster's postgres user (as root).
    /// </summary>
    public sealed class EauDatabase : IDisposable
    {
        public const string Database = "eaumanager_test";
        public const string Login = "eaumanager_test";
        public const string Password = "EauManager#Test1";

        private static readonly string Repo = FindRepo();
        private Process server;

        /// <summary>Why the database tests can't run, or null.</summary>
        public static readonly string Unavailable = Probe();

        public int Port { get; private set; }

        public EauDatabase()
        {
            if (Unavailable != null)
                return;
            string scripts = Path.Combine(Repo, "stubs", "SqlServer", "databases");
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
\i {Path.Combine(scripts, "eau_timecard.tables.sql")}
\i {Path.Combine(scripts, "eau_timecard.sql")}");

            Port = FreePort();
            string exe = Path.Combine(Repo, "stubs", "SqlServer", "bin", "Debug", "net48", "SqlServer.exe");
            var start = new ProcessStartInfo("mono", $"\"{exe}\" --port {Port} --pg-port {PgPort}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            server = Process.Start(start);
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

        /// <summary>The session object of a signed-in browser: the eAU database through the stand-in.</summary>
        public eAUWebclient Client() =>
            new eAUWebclient(ConnectionStringFactory.CreateEAUConnection("127.0.0.1", Password, true, Port.ToString(), Login, Database));

        /// <summary>Runs SQL on the tests' database (as its owner) and gives back the output rows, fields split at '|'.</summary>
        public static string[][] Sql(string sql)
        {
            string output = Psql(Database, $"SET ROLE {Login};\nSET search_path = dbo, public;\n" + sql);
            return Array.ConvertAll(output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries), l => l.Split('|'));
        }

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

        private static int FreePort()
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

    [CollectionDefinition("eAU database")]
    public sealed class EauDatabaseCollection : ICollectionFixture<EauDatabase>
    {
    }

    /// <summary>A fact that needs the eAU database; skipped with the reason when it can't be had.</summary>
    public sealed class DatabaseFactAttribute : FactAttribute
    {
        public DatabaseFactAttribute()
        {
            if (EauDatabase.Unavailable != null)
                Skip = EauDatabase.Unavailable;
        }
    }
}

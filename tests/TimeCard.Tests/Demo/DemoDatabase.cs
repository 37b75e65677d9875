using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TcCore.DbConnectionString;

namespace Brabenia.TimeCard.Tests.Demo
{
    /// <summary>
    /// A TIMECARD database of the demo data tests' own: the PostgreSQL database timecard_demo_test, laid out anew
    /// from the SQL Server stand-in's scripts (stubs/SqlServer/databases: timecard.tables.sql, timecard.sql and the
    /// seed.sql that create.sh runs with TIMECARD_DEMO=1), reached as SQL Server through the stand-in
    /// (stubs/SqlServer, built with the solution), which this starts on a free port. PostgreSQL is administered
    /// as create.sh does: PGHOST/PGPORT/PGUSER/PGPASSWORD when PGUSER is set, else the local cluster's postgres
    /// user (as root).
    /// </summary>
    public sealed class DemoDatabase : IDisposable
    {
        public const string Database = "timecard_demo_test";
        public const string Login = "timecard_demo_test";
        public const string Password = "DemoDb#Test1";

        private static readonly string Repo = FindRepo();
        private readonly Process server;

        /// <summary>Why the database can't be had (PostgreSQL unreachable), or null.</summary>
        public static readonly string Unavailable = Probe();

        /// <summary>The TIMECARD model's connection string to the database through the stand-in.</summary>
        public string Connection { get; }

        public DemoDatabase()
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
\i {Path.Combine(scripts, "timecard.tables.sql")}
\i {Path.Combine(scripts, "timecard.sql")}
\set tcadmin_pw ''
\i {Path.Combine(scripts, "seed.sql")}");

            string exe = Path.Combine(Repo, "stubs", "SqlServer", "bin", "Debug", "net48", "SqlServer.exe");
            if (!File.Exists(exe))
                throw new InvalidOperationException("The SQL Server stand-in is not built: dotnet build stubs/SqlServer/SqlServer.csproj");
            int port = FreePort();
            server = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" --port {port} --pg-port {PgPort}")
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
            Connection = ConnectionStringFactory.CreateConnection(Login, Password, "127.0.0.1," + port, null, Database);
        }

        /// <summary>Runs SQL on the database (as its owner); the output rows, fields split at '|'.</summary>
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
}

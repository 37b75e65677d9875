using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Npgsql;

namespace TimeCard.Tests.Shared
{
    /// <summary>
    /// The SQL Server of a test run, with the product's databases as the scripts make them: a
    /// PostgreSQL cluster of the run's own (initdb in a temporary folder, on a free port of
    /// 127.0.0.1, so the databases keep the names the programs use: timecard, eau_timecard,
    /// timecoll), laid out by stubs/SqlServer/databases/create.sh with the logins sa and
    /// BrabeniaAgent and passwords of this run (and the demo seed when asked), and the SQL Server
    /// stand-in (stubs/SqlServer) running in the test process on a free port. A test project
    /// compiles this file (Compile Include="../Shared/TimeCardSqlServer.cs") and references
    /// stubs/SqlServer/SqlServer.csproj.
    /// </summary>
    public sealed class TimeCardSqlServer : IDisposable
    {
        /// <summary>The repository's folder (the one that holds Directory.Build.props).</summary>
        public static readonly string Repo = FindRepo();
        private static readonly string PgBin = FindPgBin();

        /// <summary>Why the databases can't be had here, or null.</summary>
        public static readonly string Unavailable = Probe();

        private readonly string folder = Path.Combine(Path.GetTempPath(), "tc-sql-" + Guid.NewGuid().ToString("N"));
        private readonly bool root = Environment.UserName == "root";

        public int PgPort { get; private set; }
        /// <summary>The stand-in's port on 127.0.0.1 ("127.0.0.1,&lt;Port&gt;" is the SQL host).</summary>
        public int Port { get; private set; }
        /// <summary>The folder that a drive letter of a BACKUP/RESTORE path stands for.</summary>
        public string DriveRoot => Path.Combine(folder, "drive");
        public string SaPassword { get; } = "Sa#" + Guid.NewGuid().ToString("N").Substring(0, 12);
        public string AgentPassword { get; } = "Agent#" + Guid.NewGuid().ToString("N").Substring(0, 12);

        /// <summary>Why this instance could not be started, or null.</summary>
        public Exception Failure { get; }

        public TimeCardSqlServer(bool demo = true)
        {
            if (Unavailable != null)
                return;
            try
            {
                Start(demo);
            }
            catch (Exception e)
            {
                Failure = e;
                Dispose();
            }
        }

        private void Start(bool demo)
        {
            Directory.CreateDirectory(DriveRoot);
            if (root)
                Run("chown", "postgres \"" + folder + "\"");
            PgPort = FreePort();
            Run(Path.Combine(PgBin, "initdb"), $"-D \"{folder}/data\" -A trust -U postgres --no-sync", asPostgres: true);
            Run(Path.Combine(PgBin, "pg_ctl"), $"-D \"{folder}/data\" -l \"{folder}/log\" -w -o \"-p {PgPort} -k {folder} -c listen_addresses=127.0.0.1 -c fsync=off\" start", asPostgres: true);
            // The catalog of a login that names none, as stubs/SqlServer/start-postgres.sh makes it.
            Sql("postgres", "CREATE DATABASE master");
            Sql("master", "CREATE SCHEMA dbo; GRANT USAGE ON SCHEMA dbo TO PUBLIC;");
            Run("bash", "\"" + Path.Combine(Repo, "stubs", "SqlServer", "databases", "create.sh") + "\"", start =>
            {
                start.EnvironmentVariables["PGHOST"] = "127.0.0.1";
                start.EnvironmentVariables["PGPORT"] = PgPort.ToString();
                start.EnvironmentVariables["PGUSER"] = "postgres";
                start.EnvironmentVariables["TIMECARD_SA_PASSWORD"] = SaPassword;
                start.EnvironmentVariables["TIMECARD_AGENT_PASSWORD"] = AgentPassword;
                if (demo)
                {
                    start.EnvironmentVariables["TIMECARD_DEMO"] = "1";
                    start.EnvironmentVariables["TIMECARD_TCADMIN_PASSWORD"] = "TcAdmin#" + PgPort;
                }
            });

            // The stand-in in this process, through its own entry point.
            Port = FreePort();
            Assembly standIn = Assembly.Load("SqlServer");
            string[] args = { "--port", Port.ToString(), "--pg-port", PgPort.ToString(), "--drive-root", DriveRoot, "--pg-bin", PgBin };
            new Thread(() => standIn.EntryPoint.Invoke(null, new object[] { args })) { IsBackground = true, Name = "sql-stand-in" }.Start();
            DateTime end = DateTime.UtcNow.AddSeconds(20);
            while (true)
            {
                try
                {
                    using (var probe = new TcpClient("127.0.0.1", Port))
                        break;
                }
                catch (SocketException) when (DateTime.UtcNow < end)
                {
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>Throws why the databases could not be made.</summary>
        public void Check()
        {
            if (Failure != null)
                throw new InvalidOperationException("The test databases could not be made", Failure);
        }

        /// <summary>
        /// Runs PostgreSQL SQL on a database of this cluster as its superuser (search path dbo),
        /// with @name parameters, and gives back the rows of the last result.
        /// </summary>
        public List<object[]> Query(string database, string sql, params (string Name, object Value)[] parameters)
        {
            using (var connection = new NpgsqlConnection($"Host=127.0.0.1;Port={PgPort};Username=postgres;Database={database};Pooling=false;Search Path=dbo,public"))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                {
                    foreach (var p in parameters)
                        command.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
                    var rows = new List<object[]>();
                    using (var reader = command.ExecuteReader())
                    {
                        do
                        {
                            rows.Clear();
                            while (reader.Read())
                            {
                                var row = new object[reader.FieldCount];
                                reader.GetValues(row);
                                rows.Add(row.Select(v => v == DBNull.Value ? null : v).ToArray());
                            }
                        } while (reader.NextResult());
                    }
                    return rows;
                }
            }
        }

        /// <summary>The first column of the first row of Query, or null.</summary>
        public object Scalar(string database, string sql, params (string Name, object Value)[] parameters) =>
            Query(database, sql, parameters).FirstOrDefault()?[0];

        /// <summary>
        /// Runs a psql script (meta-commands such as \gset and \i too) on a database of this cluster as its
        /// superuser (search path dbo) and gives back its output rows as psql prints them, fields split at '|'.
        /// </summary>
        public string[][] Psql(string database, string script)
        {
            Check();
            string output = Run("psql", $"-X -q -A -t -v ON_ERROR_STOP=1 -h 127.0.0.1 -p {PgPort} -U postgres -d {database}",
                input: "SET search_path = dbo, public;\n" + script);
            return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split('|')).ToArray();
        }

        public void Dispose()
        {
            if (Directory.Exists(Path.Combine(folder, "data")))
                Run(Path.Combine(PgBin, "pg_ctl"), $"-D \"{folder}/data\" -m immediate stop", asPostgres: true, check: false);
            try
            {
                Directory.Delete(folder, true);
            }
            catch (Exception)
            {
            }
        }

        private void Sql(string database, string sql) =>
            Run("psql", $"-X -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p {PgPort} -U postgres -d {database} -c \"{sql}\"");

        private string Run(string program, string arguments, Action<ProcessStartInfo> environment = null, bool asPostgres = false, bool check = true, string input = null)
        {
            bool runuser = asPostgres && root;
            var start = new ProcessStartInfo(runuser ? "runuser" : program, runuser ? "-u postgres -- \"" + program + "\" " + arguments : arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = input != null,
            };
            start.EnvironmentVariables["PGOPTIONS"] = "-c client_min_messages=warning";
            environment?.Invoke(start);
            using (Process p = Process.Start(start))
            {
                var error = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEndAsync();
                if (input != null)
                {
                    p.StandardInput.Write(input);
                    p.StandardInput.Close();
                }
                p.WaitForExit();
                if (check && p.ExitCode != 0)
                    throw new InvalidOperationException(Path.GetFileName(program) + ": " + error.Result.Trim());
                return output.Result;
            }
        }

        private static string Probe()
        {
            if (PgBin == null)
                return "PostgreSQL's server programs (initdb, pg_ctl) are not installed";
            if (!File.Exists(Path.Combine(Repo, "stubs", "SqlServer", "databases", "create.sh")))
                return "stubs/SqlServer/databases/create.sh is missing";
            return null;
        }

        /// <summary>Debian's /usr/lib/postgresql/&lt;version&gt;/bin of the newest version, as start-postgres.sh takes it.</summary>
        private static string FindPgBin()
        {
            const string lib = "/usr/lib/postgresql";
            if (!Directory.Exists(lib))
                return null;
            return Directory.GetDirectories(lib)
                .Select(d => Path.Combine(d, "bin"))
                .Where(d => File.Exists(Path.Combine(d, "initdb")))
                .OrderByDescending(d => int.TryParse(Path.GetFileName(Path.GetDirectoryName(d)), out int v) ? v : 0)
                .FirstOrDefault();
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
}

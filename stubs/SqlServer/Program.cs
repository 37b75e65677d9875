// Stand-in for SQL Server (stubs/SqlServer): a TDS 7.4 server on 127.0.0.1 that Mono's SqlClient (and so
// EF6's SQL Server provider) talks to; it hands each statement on to PostgreSQL after translating it.
//
//   mono SqlServer.exe [--port 1433] [--listen 127.0.0.1] [--pg-host 127.0.0.1] [--pg-port 5432] [--drive-root /] [--pg-bin DIR] [--log]
//
// Environment: SQLSTANDIN_PORT, SQLSTANDIN_LISTEN, SQLSTANDIN_PG_HOST, SQLSTANDIN_PG_PORT, SQLSTANDIN_DRIVE_ROOT
// (the directory that a drive letter of a BACKUP/RESTORE file stands for), SQLSTANDIN_PG_BIN (where pg_dump and
// pg_restore are; else the PATH's), SQLSTANDIN_LOG=1.
using System;
using System.Globalization;
using System.Net;
using System.Threading;

namespace SqlServerStandIn
{
    sealed class ServerOptions
    {
        public int Port = 1433;
        public string Listen = "127.0.0.1";
        public string PgHost = "127.0.0.1";
        public int PgPort = 5432;
        public string DefaultDatabase = "master";
        public string ServerName = Environment.MachineName;
        /// <summary>PostgreSQL session time zone; null keeps the server's (the machine's) zone.</summary>
        public string TimeZone = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TZ")) ? null : Environment.GetEnvironmentVariable("TZ");
        public bool Log;
        /// <summary>The server's error log (sp_readerrorlog), which every session of the server writes.</summary>
        public readonly Engine.ErrorLog ErrorLog = new Engine.ErrorLog();
        /// <summary>The directory that a drive letter ("C:") of a backup file's path stands for.</summary>
        public string DriveRoot = "/";
        /// <summary>Directory of pg_dump and pg_restore; null: found on the PATH.</summary>
        public string PgBin;

        public static ServerOptions FromEnvironmentAndArgs(string[] args)
        {
            var o = new ServerOptions();
            string Env(string name) => Environment.GetEnvironmentVariable(name);
            if (int.TryParse(Env("SQLSTANDIN_PORT"), NumberStyles.None, CultureInfo.InvariantCulture, out int port)) o.Port = port;
            if (!string.IsNullOrEmpty(Env("SQLSTANDIN_LISTEN"))) o.Listen = Env("SQLSTANDIN_LISTEN");
            if (!string.IsNullOrEmpty(Env("SQLSTANDIN_PG_HOST"))) o.PgHost = Env("SQLSTANDIN_PG_HOST");
            if (int.TryParse(Env("SQLSTANDIN_PG_PORT"), NumberStyles.None, CultureInfo.InvariantCulture, out int pgPort)) o.PgPort = pgPort;
            o.Log = Env("SQLSTANDIN_LOG") == "1";
            if (!string.IsNullOrEmpty(Env("SQLSTANDIN_DRIVE_ROOT"))) o.DriveRoot = Env("SQLSTANDIN_DRIVE_ROOT");
            if (!string.IsNullOrEmpty(Env("SQLSTANDIN_PG_BIN"))) o.PgBin = Env("SQLSTANDIN_PG_BIN");
            for (int i = 0; i < args.Length; i++)
            {
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value for " + args[i]);
                switch (args[i])
                {
                    case "--port": o.Port = int.Parse(Next(), CultureInfo.InvariantCulture); break;
                    case "--listen": o.Listen = Next(); break;
                    case "--pg-host": o.PgHost = Next(); break;
                    case "--pg-port": o.PgPort = int.Parse(Next(), CultureInfo.InvariantCulture); break;
                    case "--log": o.Log = true; break;
                    case "--drive-root": o.DriveRoot = Next(); break;
                    case "--pg-bin": o.PgBin = Next(); break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            return o;
        }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            ServerOptions options;
            try
            {
                options = ServerOptions.FromEnvironmentAndArgs(args);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: mono SqlServer.exe [--port 1433] [--listen 127.0.0.1] [--pg-host 127.0.0.1] [--pg-port 5432] [--drive-root /] [--pg-bin DIR] [--log]");
                return 2;
            }
            var server = new TdsServer(options);
            server.Start();
            Console.WriteLine($"SQL Server stand-in listening on {options.Listen}:{server.Port}, PostgreSQL at {options.PgHost}:{options.PgPort}");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}

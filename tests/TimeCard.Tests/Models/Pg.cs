using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Brabenia.TimeCard.Tests.Models
{
    /// <summary>
    /// psql against the PostgreSQL databases that stand for the SQL Server databases
    /// (stubs/SqlServer/databases/create.sh makes them). As an administrator: PGHOST/PGPORT/PGUSER/PGPASSWORD
    /// when PGUSER is set, else the local cluster's postgres user (runuser, as root).
    /// </summary>
    static class Pg
    {
        static readonly Lazy<string> Unreachable = new Lazy<string>(() =>
        {
            try
            {
                var r = Run("postgres", "SELECT 1;");
                if (r.Code == 0) return null;
                string e = r.Error;
                return e.Contains("could not connect") || e.Contains("Connection refused") || e.Contains("No such file") || e.Contains("is the server running")
                    ? "PostgreSQL is not reachable: " + e.Trim() : null;
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                return "psql is not installed: " + e.Message;
            }
        });

        /// <summary>Why the database tests cannot run (null when PostgreSQL answers).</summary>
        public static string Skip => Unreachable.Value;

        sealed class Result { public int Code; public string Output, Error; }

        static Result Run(string db, string sql)
        {
            bool asAdminUser = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PGUSER"));
            bool root = !asAdminUser && Environment.UserName == "root";
            string psqlArgs = "-X -q -A -t -F \"|\" -v ON_ERROR_STOP=1 -d " + db +
                              (asAdminUser ? " -h " + (Environment.GetEnvironmentVariable("PGHOST") ?? "127.0.0.1") : "");
            var psi = new ProcessStartInfo(root ? "runuser" : "psql", root ? "-u postgres -- psql " + psqlArgs : psqlArgs)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            psi.EnvironmentVariables["PGOPTIONS"] = "-c client_min_messages=warning";
            using (var p = Process.Start(psi))
            {
                p.StandardInput.Write(sql);
                p.StandardInput.Close();
                var err = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return new Result { Code = p.ExitCode, Output = output, Error = err.Result };
            }
        }

        /// <summary>Runs a script in one transaction that is rolled back; returns its result rows (fields split at '|').</summary>
        public static string[][] Query(string db, string script)
        {
            var r = Run(db, "SET search_path = dbo, public;\nBEGIN;\n" + script + "\nROLLBACK;\n");
            Assert.True(r.Code == 0, "psql failed (did stubs/SqlServer/databases/create.sh run?): " + r.Error);
            return r.Output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split('|')).ToArray();
        }
    }

    /// <summary>A fact that needs PostgreSQL: skipped only when PostgreSQL is not reachable.</summary>
    public sealed class PostgresFactAttribute : FactAttribute
    {
        public PostgresFactAttribute()
        {
            Skip = Pg.Skip;
        }
    }
}

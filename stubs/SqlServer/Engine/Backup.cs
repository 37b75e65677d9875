// Stand-in for SQL Server (stubs/SqlServer): BACKUP DATABASE, RESTORE FILELISTONLY / DATABASE and
// ALTER DATABASE ... SET OFFLINE / ONLINE / SINGLE_USER / MULTI_USER, as the product's backup, restore and
// database removal send them.
// - BACKUP DATABASE x TO DISK = 'file' WITH FORMAT (or INIT) writes pg_dump's custom archive of the
//   catalog's PostgreSQL database to the file, as the session's login. The file name is a path of this
//   machine: backslashes are slashes, a drive letter ("C:") stands for the drive root setting
//   (--drive-root, SQLSTANDIN_DRIVE_ROOT; "/" by default), as MONO_IOMAP maps them for the product's own
//   file access. A backup set is not appended to an existing file (no WITH FORMAT / INIT): refused.
// - RESTORE FILELISTONLY lists the backup's two logical files: the backed-up database's name (data, D) and
//   that name with _log (log, L).
// - RESTORE DATABASE x FROM DISK = 'file' WITH REPLACE, MOVE 'logical' TO 'physical' ... replaces the
//   database with the archive's content: the PostgreSQL database is dropped (nobody may be connected to
//   it), created anew from template0, given the archive's database settings and filled by pg_restore in
//   one transaction. MOVE names must be the backup's logical names; their targets mean nothing here
//   (PostgreSQL keeps a database in its own data directory).
// - ALTER DATABASE x SET OFFLINE [WITH ROLLBACK IMMEDIATE] makes the database refuse connections and, with
//   ROLLBACK IMMEDIATE, ends the other connections to it; SET ONLINE lets connections in again.
// - ALTER DATABASE x SET SINGLE_USER [WITH ROLLBACK IMMEDIATE] lets one connection at a time in (PostgreSQL's
//   connection limit 1, which the database's owner is held to) and, with ROLLBACK IMMEDIATE, ends the other
//   connections to it and waits until they are gone; without it, other connections make it fail (5070)
//   where SQL Server would wait for them. SET MULTI_USER lifts the limit.
// Errors come as SQL Server reports them: the cause, then "... is terminating abnormally." (3013) or
// "ALTER DATABASE statement failed." (5069).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Npgsql;
using SqlServerStandIn.Tds;
using SqlServerStandIn.TSql;

namespace SqlServerStandIn.Engine
{
    sealed partial class Session
    {
        /// <summary>The file of this machine that a backup device path names.</summary>
        public static string HostPath(string path, string driveRoot)
        {
            string p = path.Replace('\\', '/');
            if (p.Length >= 2 && char.IsLetter(p[0]) && p[1] == ':')
                p = (driveRoot ?? "/").TrimEnd('/') + "/" + p.Substring(2).TrimStart('/');
            return p;
        }

        /// <summary>The cause, then SQL Server's closing error of the statement.</summary>
        static SqlServerError Terminating(TdsResponse resp, string statement, SqlServerError cause)
        {
            resp.Error(cause);
            return new SqlServerError(3013, 16, statement + " is terminating abnormally.");
        }

        static SqlServerError CannotOpen(string device, bool forReading) =>
            new SqlServerError(3201, 16, $"Cannot open backup device '{device}'. Operating system error " +
                                         (forReading ? "2(The system cannot find the file specified.)." : "3(The system cannot find the path specified.)."));

        /// <summary>A database name or a value (@variable, 'string') at t[k].</summary>
        string NameOrValue(List<Token> t, ref int k)
        {
            if (k >= t.Count) throw SqlServerError.Syntax(t[t.Count - 1].Text);
            var x = t[k++];
            if (x.Kind == TokKind.Var || x.Kind == TokKind.Str)
            {
                var v = Evaluate(t, k - 1, k);
                if (v == null || v is DBNull) throw new SqlServerError(3225, 16, "Use of WITH options and values of NULL is not allowed.");
                return TdsType.StringOf(v);
            }
            if (!x.IsName) throw SqlServerError.Syntax(x.Text);
            return x.Text;
        }

        void Expect(List<Token> t, ref int k, string word)
        {
            if (k < t.Count && (t[k].IsWord(word) || t[k].IsOp(word))) { k++; return; }
            throw SqlServerError.Syntax(k < t.Count ? t[k].Text : word);
        }

        /// <summary>WITH a, b = value, MOVE 'x' TO 'y', ...: the options in upper case with their values.</summary>
        List<(string name, string value, string target)> Options(List<Token> t, int k)
        {
            var list = new List<(string, string, string)>();
            if (k >= t.Count) return list;
            Expect(t, ref k, "WITH");
            while (k < t.Count)
            {
                if (!t[k].IsName) throw SqlServerError.Syntax(t[k].Text);
                string name = t[k++].Text.ToUpperInvariant();
                string value = null, target = null;
                if (name == "MOVE")
                {
                    value = NameOrValue(t, ref k);
                    Expect(t, ref k, "TO");
                    target = NameOrValue(t, ref k);
                }
                else if (k < t.Count && t[k].IsOp("="))
                {
                    k++;
                    value = k < t.Count && t[k].Kind == TokKind.Num ? t[k++].Text : NameOrValue(t, ref k);
                }
                list.Add((name, value, target));
                if (k < t.Count) Expect(t, ref k, ",");
            }
            return list;
        }

        /// <summary>
        /// These options are accepted and have no effect here. STATS gives none of SQL Server's
        /// "percent processed" messages, and CHECKSUM, COMPRESSION and the media options neither
        /// verify, compress nor label anything; the file is always what pg_dump writes.
        /// </summary>
        static readonly HashSet<string> IgnoredMediaOptions = new HashSet<string>
        {
            "STATS", "NAME", "DESCRIPTION", "COPY_ONLY", "COMPRESSION", "NO_COMPRESSION", "CHECKSUM", "NO_CHECKSUM",
            "SKIP", "NOSKIP", "REWIND", "NOREWIND", "UNLOAD", "NOUNLOAD", "CONTINUE_AFTER_ERROR", "STOP_ON_ERROR", "BUFFERCOUNT",
            "MAXTRANSFERSIZE", "BLOCKSIZE", "MEDIANAME", "MEDIADESCRIPTION"
        };

        string PgTool(string name) =>
            string.IsNullOrEmpty(_options.PgBin) ? name : Path.Combine(_options.PgBin, name);

        /// <summary>Runs pg_dump or pg_restore as the session's login; the exit code, and what it wrote to stdout and stderr.</summary>
        int RunTool(string tool, string database, IEnumerable<string> args, out string stdout, out string stderr)
        {
            var psi = new ProcessStartInfo(PgTool(tool))
            {
                Arguments = string.Join(" ", args.Select(a => "\"" + a.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"")),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            psi.EnvironmentVariables["PGHOST"] = _options.PgHost;
            psi.EnvironmentVariables["PGPORT"] = _options.PgPort.ToString(CultureInfo.InvariantCulture);
            psi.EnvironmentVariables["PGUSER"] = _pgRole;
            psi.EnvironmentVariables["PGPASSWORD"] = _password ?? "";
            psi.EnvironmentVariables["PGAPPNAME"] = SystemViews.ApplicationName(Spid) + " " + tool;
            if (database != null) psi.EnvironmentVariables["PGDATABASE"] = database;
            else psi.EnvironmentVariables.Remove("PGDATABASE");
            if (_options.Log) Console.Error.WriteLine($"[{Spid}] {tool} {psi.Arguments}");
            using (var p = new Process { StartInfo = psi })
            {
                try { p.Start(); }
                catch (System.ComponentModel.Win32Exception e)
                {
                    throw new SqlServerError(50000, 16, $"The SQL Server stand-in could not run {tool} ({e.Message}); install postgresql-client or set SQLSTANDIN_PG_BIN.");
                }
                var err = p.StandardError.ReadToEndAsync();
                stdout = p.StandardOutput.ReadToEnd();
                stderr = err.Result;
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        static string ToolMessage(string stderr) =>
            string.Join(" ", stderr.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).Where(l => l.Length > 0).Take(3));

        /// <summary>The PostgreSQL database of a catalog: its name, or null when there is none.</summary>
        string ExistingDatabase(string catalog)
        {
            using (var cmd = new NpgsqlCommand("SELECT datname::text FROM pg_database WHERE datname = @n AND NOT datistemplate", _pg))
            {
                cmd.Parameters.AddWithValue("n", PgDatabaseName(catalog));
                return cmd.ExecuteScalar() as string;
            }
        }

        static string Pages(long bytes) => ((bytes + 8191) / 8192).ToString(CultureInfo.InvariantCulture);

        static void Processed(TdsResponse resp, string statement, string catalog, string logical, long bytes, Stopwatch watch)
        {
            double seconds = Math.Max(0.001, watch.Elapsed.TotalSeconds);
            resp.Info(4035, $"Processed {Pages(bytes)} pages for database '{catalog}', file '{logical}' on file 1.");
            resp.Info(3014, string.Format(CultureInfo.InvariantCulture, "{0} successfully processed {1} pages in {2:0.000} seconds ({3:0.000} MB/sec).",
                                          statement, Pages(bytes), seconds, bytes / 1048576.0 / seconds));
        }

        // ================================================================ BACKUP

        void RunBackup(List<Token> t, TdsResponse resp)
        {
            const string statement = "BACKUP DATABASE";
            int k = 1;
            if (k >= t.Count || !t[k].IsWord("DATABASE"))
                throw SqlServerError.NotSupported("BACKUP " + (k < t.Count ? t[k].Text : "") + " (the stand-in takes full database backups)");
            k++;
            string catalog = NameOrValue(t, ref k);
            Expect(t, ref k, "TO");
            if (k >= t.Count || !t[k].IsWord("DISK")) throw SqlServerError.NotSupported("BACKUP to other than DISK");
            k++;
            Expect(t, ref k, "=");
            string device = NameOrValue(t, ref k);
            if (k < t.Count && t[k].IsOp(",")) throw SqlServerError.NotSupported("BACKUP to several devices");
            bool overwrite = false;
            foreach (var o in Options(t, k))
            {
                if (o.name == "FORMAT" || o.name == "INIT") overwrite = true;
                else if (o.name != "NOFORMAT" && o.name != "NOINIT" && !IgnoredMediaOptions.Contains(o.name))
                    throw SqlServerError.NotSupported("The BACKUP option " + o.name);
            }
            if (InTransaction)
                throw Terminating(resp, statement, new SqlServerError(3021, 16, "Cannot perform a backup or restore operation within a transaction."));
            string database = ExistingDatabase(catalog);
            if (database == null)
                throw Terminating(resp, statement, new SqlServerError(911, 16, $"Database '{catalog}' does not exist. Make sure that the name is entered correctly."));
            string file = HostPath(device, _options.DriveRoot);
            string dir = Path.GetDirectoryName(file);
            if (!Path.IsPathRooted(file) || string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
                throw Terminating(resp, statement, CannotOpen(device, false));
            if (File.Exists(file) && !overwrite)
                throw SqlServerError.NotSupported($"Appending a backup set to the existing backup file '{device}' (BACKUP without WITH FORMAT or INIT)");

            var watch = Stopwatch.StartNew();
            string temp = file + ".standin-" + Spid + ".tmp";
            int rc = RunTool("pg_dump", database, new[] { "--format=custom", "--no-password", "--file=" + temp }, out _, out string err);
            if (rc != 0)
            {
                try { File.Delete(temp); } catch (IOException) { } catch (UnauthorizedAccessException) { }
                var cause = err.Contains("permission denied")
                    ? new SqlServerError(262, 14, $"BACKUP DATABASE permission denied in database '{catalog}'. ({ToolMessage(err)})")
                    : err.Contains("could not open output file")
                        ? CannotOpen(device, false)
                        : new SqlServerError(3041, 16, $"BACKUP failed to complete the command BACKUP DATABASE {catalog}: {ToolMessage(err)}");
                throw Terminating(resp, statement, cause);
            }
            try
            {
                if (File.Exists(file)) File.Delete(file);
                File.Move(temp, file);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                try { File.Delete(temp); } catch (IOException) { } catch (UnauthorizedAccessException) { }
                throw Terminating(resp, statement, CannotOpen(device, false));
            }
            // This gives only one 4035 message, for the data file, and its pages are the archive's
            // size in 8 KB pages rounded up (10000 bytes gives 2). SQL Server reports the pages it
            // read from the data file and, in a second 4035, those from the log file.
            Processed(resp, statement, catalog, catalog, new FileInfo(file).Length, watch);
            resp.Done(DoneStatus.Final, CurCmd.None, 0);
        }

        // ================================================================ RESTORE

        /// <summary>The name of the database that a backup file holds; throws SQL Server's errors for a missing or foreign file.</summary>
        string BackupDatabaseName(TdsResponse resp, string statement, string device, string file)
        {
            if (!File.Exists(file)) throw Terminating(resp, statement, CannotOpen(device, true));
            int rc = RunTool("pg_restore", null, new[] { "--list", file }, out string list, out string err);
            string name = null;
            if (rc == 0)
            {
                foreach (var line in list.Split('\n'))
                {
                    var l = line.Trim();
                    if (l.StartsWith(";") && l.TrimStart(';', ' ', '\t').StartsWith("dbname:", StringComparison.Ordinal))
                    {
                        name = l.Substring(l.IndexOf(':') + 1).Trim();
                        break;
                    }
                }
            }
            if (name == null)
                throw Terminating(resp, statement, new SqlServerError(3241, 16,
                    $"The media family on device '{device}' is incorrectly formed. SQL Server cannot process this media family."));
            return name;
        }

        void RunRestore(List<Token> t, TdsResponse resp)
        {
            int k = 1;
            string what = k < t.Count ? t[k].Upper : "";
            if (what == "FILELISTONLY" || what == "DATABASE") k++;
            else throw SqlServerError.NotSupported("RESTORE " + what);
            string catalog = what == "DATABASE" ? NameOrValue(t, ref k) : null;
            Expect(t, ref k, "FROM");
            if (k >= t.Count || !t[k].IsWord("DISK")) throw SqlServerError.NotSupported("RESTORE from other than DISK");
            k++;
            Expect(t, ref k, "=");
            string device = NameOrValue(t, ref k);
            if (k < t.Count && t[k].IsOp(",")) throw SqlServerError.NotSupported("RESTORE from several devices");
            var options = Options(t, k);
            bool replace = false;
            var moves = new List<string>();
            foreach (var o in options)
            {
                if (o.name == "REPLACE") replace = true;
                else if (o.name == "MOVE") moves.Add(o.value);
                else if (o.name == "FILE" && o.value != "1") throw SqlServerError.NotSupported("RESTORE of another backup set than FILE = 1");
                else if (o.name != "RECOVERY" && o.name != "FILE" && !IgnoredMediaOptions.Contains(o.name))
                    throw SqlServerError.NotSupported("The RESTORE option " + o.name);
            }
            string file = HostPath(device, _options.DriveRoot);

            if (what == "FILELISTONLY")
            {
                const string listStatement = "RESTORE FILELIST";
                string name = BackupDatabaseName(resp, listStatement, device, file);
                var cols = new List<ColumnInfo>
                {
                    new ColumnInfo("LogicalName", new TdsType(SqlKind.NVarChar, 256)),
                    new ColumnInfo("PhysicalName", new TdsType(SqlKind.NVarChar, 520)),
                    new ColumnInfo("Type", new TdsType(SqlKind.NChar, 2)),
                    new ColumnInfo("FileGroupName", new TdsType(SqlKind.NVarChar, 256)),
                    new ColumnInfo("Size", new TdsType(SqlKind.Decimal, 0, 20, 0)),
                    new ColumnInfo("MaxSize", new TdsType(SqlKind.Decimal, 0, 20, 0)),
                    new ColumnInfo("FileId", new TdsType(SqlKind.BigInt))
                };
                resp.ColMetadata(cols);
                // SQL Server's FILELISTONLY returns many more columns (LSNs, UniqueId and others)
                // and the files' original physical paths. Here PhysicalName is NULL, the data
                // file's Size is the archive's length in bytes, and the log's Size is 0.
                resp.Row(cols, new object[] { name, DBNull.Value, "D", "PRIMARY", (decimal)new FileInfo(file).Length, DBNull.Value, 1L });
                resp.Row(cols, new object[] { name + "_log", DBNull.Value, "L", DBNull.Value, 0m, DBNull.Value, 2L });
                resp.Done(NoCount ? DoneStatus.Final : DoneStatus.Count, CurCmd.Select, 2);
                return;
            }

            const string statement = "RESTORE DATABASE";
            if (InTransaction)
                throw Terminating(resp, statement, new SqlServerError(3021, 16, "Cannot perform a backup or restore operation within a transaction."));
            if (string.Equals(catalog, Database, StringComparison.OrdinalIgnoreCase))
                throw Terminating(resp, statement, new SqlServerError(3102, 16,
                    $"RESTORE cannot process database '{catalog}' because it is in use by this session. It is recommended that the master database be used when performing this operation."));
            string backedUp = BackupDatabaseName(resp, statement, device, file);
            foreach (var m in moves)
                if (!m.Equals(backedUp, StringComparison.OrdinalIgnoreCase) && !m.Equals(backedUp + "_log", StringComparison.OrdinalIgnoreCase))
                    throw Terminating(resp, statement, new SqlServerError(3234, 16,
                        $"Logical file '{m}' is not part of database '{catalog}'. Use RESTORE FILELISTONLY to list the logical file names."));
            string target = PgDatabaseName(catalog);
            string existing = ExistingDatabase(catalog);
            if (existing != null && !replace && existing != backedUp)
                throw Terminating(resp, statement, new SqlServerError(3154, 16,
                    $"The backup set holds a backup of a database other than the existing '{catalog}' database."));

            var watch = Stopwatch.StartNew();
            try
            {
                if (existing != null) Exec("DROP DATABASE " + Translator.Ident(target));
                Exec("CREATE DATABASE " + Translator.Ident(target) + " TEMPLATE template0");
            }
            catch (PostgresException e)
            {
                throw Terminating(resp, statement, e.SqlState == "55006"
                    ? new SqlServerError(3101, 16, "Exclusive access could not be obtained because the database is in use.")
                    : e.SqlState == "42501"
                        ? new SqlServerError(262, 14, $"CREATE DATABASE permission denied in database 'master'. ({e.MessageText})")
                        : SqlServerError.FromPostgres(e));
            }
            // the database's own settings (search_path ...) as the archive has them
            RunTool("pg_restore", null, new[] { "--create", "--schema-only", "--file=-", file }, out string script, out _);
            string prefix = "ALTER DATABASE " + Translator.Ident(backedUp) + " SET ";
            foreach (var line in script.Split('\n').Where(l => l.StartsWith(prefix, StringComparison.Ordinal)))
                Exec("ALTER DATABASE " + Translator.Ident(target) + " SET " + line.Substring(prefix.Length).TrimEnd(';', '\r', ' '));
            int rc = RunTool("pg_restore", target, new[] { "--no-owner", "--exit-on-error", "--single-transaction", "--no-password", "--dbname=" + target, file }, out _, out string err);
            if (rc != 0)
                throw Terminating(resp, statement, new SqlServerError(50000, 16, $"pg_restore could not restore the backup into '{catalog}': {ToolMessage(err)}"));
            Processed(resp, statement, catalog, backedUp, new FileInfo(file).Length, watch);
            resp.Done(DoneStatus.Final, CurCmd.None, 0);
        }

        // ================================================================ ALTER DATABASE

        void RunAlterDatabase(List<Token> t, TdsResponse resp)
        {
            // ALTER DATABASE name SET OFFLINE | SINGLE_USER [WITH ROLLBACK IMMEDIATE | WITH NO_WAIT] / SET ONLINE | MULTI_USER
            int k = 2;
            string catalog = NameOrValue(t, ref k);
            string state = k + 1 < t.Count && t[k].IsWord("SET") ? t[k + 1].Upper : "";
            if (state != "OFFLINE" && state != "ONLINE" && state != "SINGLE_USER" && state != "MULTI_USER")
                throw SqlServerError.NotSupported("ALTER DATABASE other than SET OFFLINE / ONLINE / SINGLE_USER / MULTI_USER");
            k += 2;
            bool rollbackImmediate = false;
            if (k < t.Count)
            {
                Expect(t, ref k, "WITH");
                // NO_WAIT is accepted and changes nothing: with it or with no WITH clause at all,
                // SINGLE_USER and OFFLINE fail at once when others are connected.
                if (k + 1 < t.Count && t[k].IsWord("ROLLBACK") && t[k + 1].IsWord("IMMEDIATE")) { rollbackImmediate = true; k += 2; }
                else if (k < t.Count && t[k].IsWord("NO_WAIT")) k++;
                if (k < t.Count) throw SqlServerError.NotSupported("This ALTER DATABASE ... WITH");
            }
            SqlServerError Failed(SqlServerError cause)
            {
                resp.Error(cause);
                return new SqlServerError(5069, 16, "ALTER DATABASE statement failed.");
            }
            if (InTransaction)
                throw new SqlServerError(226, 16, "ALTER DATABASE statement not allowed within multi-statement transaction.");
            string database = ExistingDatabase(catalog);
            if (database == null)
                throw Failed(new SqlServerError(5011, 14, $"User does not have permission to alter database '{catalog}', the database does not exist, or the database is not in a state that allows access checks."));
            string ident = Translator.Ident(database);
            try
            {
                if (state == "ONLINE")
                {
                    Exec("ALTER DATABASE " + ident + " ALLOW_CONNECTIONS true");
                }
                else if (state == "MULTI_USER")
                {
                    Exec("ALTER DATABASE " + ident + " CONNECTION LIMIT -1");
                }
                else if (state == "SINGLE_USER")
                {
                    if (!rollbackImmediate && OthersUsing(database))
                        throw Failed(new SqlServerError(5070, 16, $"Database state cannot be changed while other users are using the database '{catalog}'"));
                    Exec("ALTER DATABASE " + ident + " CONNECTION LIMIT 1");
                    if (rollbackImmediate) EndSessions("datname = @d", database);
                }
                else
                {
                    // Without ROLLBACK IMMEDIATE, other connections make SET OFFLINE fail at once
                    // with 5061, where SQL Server waits for them and fails at once only WITH
                    // NO_WAIT.
                    if (string.Equals(catalog, Database, StringComparison.OrdinalIgnoreCase) ||
                        (!rollbackImmediate && OthersUsing(database)))
                        throw Failed(new SqlServerError(5061, 16, $"ALTER DATABASE failed because a lock could not be placed on database '{catalog}'. Try again later."));
                    Exec("ALTER DATABASE " + ident + " ALLOW_CONNECTIONS false");
                    if (rollbackImmediate) EndSessions("datname = @d", database);
                }
            }
            catch (PostgresException e)
            {
                throw Failed(e.SqlState == "42501"
                    ? new SqlServerError(5011, 14, $"User does not have permission to alter database '{catalog}' ({e.MessageText}).")
                    : SqlServerError.FromPostgres(e));
            }
            resp.Done(DoneStatus.Final, CurCmd.None, 0);
        }

        object Scalar(string sql, string database)
        {
            using (var cmd = new NpgsqlCommand(sql, _pg))
            {
                cmd.Parameters.AddWithValue("d", database);
                return cmd.ExecuteScalar();
            }
        }
    }
}

// Stand-in for SQL Server (stubs/SqlServer): CREATE DATABASE, DROP DATABASE and KILL, as the product's
// installation and removal of its databases send them (018 DatabaseUtils.DeployTcDatabase,
// TcDbRequestManager.DeinstallDatabase, the installer's DeleteDatabase).
// - CREATE DATABASE name creates the catalog's PostgreSQL database, owned by the session's login, with the
//   schema dbo and the domains tinyint and datetime, as databases/create.sh makes them. A catalog that has
//   scripts beside the stand-in (databases/<catalog>.tables.sql, <catalog>.sql and <catalog>.defaults.sql,
//   which the build copies into the stand-in's output folder) is laid out from them, as the session's login:
//   the stand-in keeps T-SQL modules as PostgreSQL functions, so a T-SQL create script can't bring them; the
//   default records come from the same file as those of create.sh. The rights of other
//   logins are not part of that: they come from T-SQL (GRANT ... ON SCHEMA::dbo). An existing database:
//   1801; a failed layout drops the new database again.
// - DROP DATABASE [IF EXISTS] name drops the PostgreSQL database and the application roles made in it
//   (CREATE APPLICATION ROLE); a database that another session (or this one) is using is refused (3702).
// - KILL spid ends the PostgreSQL connection of this server's session spid (pg_terminate_backend, waiting
//   until it is gone), as ALTER DATABASE ... WITH ROLLBACK IMMEDIATE does with those of the database
//   (EndSessions, which tells what the killed session then does).
using System;
using System.Collections.Generic;
using System.IO;
using Npgsql;
using SqlServerStandIn.Tds;
using SqlServerStandIn.TSql;

namespace SqlServerStandIn.Engine
{
    sealed partial class Session
    {
        /// <summary>The folder of the database scripts: databases/ beside the stand-in's assembly (its original place when shadow-copied).</summary>
        static readonly string ScriptsFolder = Path.Combine(
            Path.GetDirectoryName(new Uri(typeof(Session).Assembly.CodeBase).LocalPath), "databases");

        /// <summary>The scripts that lay out a catalog's PostgreSQL database, in order (none for a catalog without scripts).</summary>
        static List<string> LayoutScripts(string database)
        {
            var files = new List<string>();
            string tables = Path.Combine(ScriptsFolder, database + ".tables.sql");
            if (!File.Exists(tables)) return files;
            files.Add(tables);
            foreach (string file in new[] { database + ".sql", database + ".defaults.sql" })
                if (File.Exists(Path.Combine(ScriptsFolder, file))) files.Add(Path.Combine(ScriptsFolder, file));
            return files;
        }

        const string LayoutSql =
            "CREATE SCHEMA IF NOT EXISTS dbo;" +
            "CREATE DOMAIN dbo.tinyint AS smallint CHECK (VALUE BETWEEN 0 AND 255);" +
            "CREATE DOMAIN dbo.datetime AS timestamp(3);";

        // ================================================================ CREATE DATABASE

        void RunCreateDatabase(List<Token> t, TdsResponse resp)
        {
            if (t.Count < 3 || !t[2].IsName) throw SqlServerError.Syntax(t.Count > 2 ? t[2].Text : "DATABASE");
            if (t.Count > 3) throw SqlServerError.NotSupported("CREATE DATABASE with options (" + t[3].Text + " ...)");
            string catalog = t[2].Text;
            if (InTransaction)
                throw new SqlServerError(226, 16, "CREATE DATABASE statement not allowed within multi-statement transaction.");
            string database = PgDatabaseName(catalog);
            string ident = Translator.Ident(database);
            try
            {
                Exec("CREATE DATABASE " + ident);
            }
            catch (PostgresException e) when (e.SqlState == "42P04")
            {
                throw new SqlServerError(1801, 16, $"Database '{catalog}' already exists. Choose a different database name.");
            }
            catch (PostgresException e) when (e.SqlState == "42501")
            {
                throw new SqlServerError(262, 14, $"CREATE DATABASE permission denied in database '{Database}'. ({e.MessageText})");
            }
            try
            {
                Exec("ALTER DATABASE " + ident + " SET search_path = dbo, public");
                using (var c = OpenAsSession(catalog))
                using (var tx = c.BeginTransaction())
                {
                    using (var cmd = new NpgsqlCommand(LayoutSql, c, tx))
                        cmd.ExecuteNonQuery();
                    foreach (string file in LayoutScripts(database))
                    {
                        if (_options.Log) Console.Error.WriteLine($"[{Spid}] {catalog}: {file}");
                        using (var cmd = new NpgsqlCommand(File.ReadAllText(file), c, tx) { CommandTimeout = 0 })
                            cmd.ExecuteNonQuery();
                    }
                    tx.Commit();
                }
            }
            catch (Exception e) when (e is NpgsqlException || e is IOException)
            {
                try { Exec("DROP DATABASE IF EXISTS " + ident); } catch (NpgsqlException) { }
                throw new SqlServerError(1802, 16, $"CREATE DATABASE failed: the database '{catalog}' could not be laid out ({(e as PostgresException)?.MessageText ?? e.Message}).");
            }
            resp.Done(DoneStatus.Final, CurCmd.None, 0);
        }

        // ================================================================ DROP DATABASE

        void RunDropDatabase(List<Token> t, TdsResponse resp)
        {
            int k = 2;
            bool ifExists = false;
            if (k + 1 < t.Count && t[k].IsWord("IF") && t[k + 1].IsWord("EXISTS"))
            {
                ifExists = true;
                k += 2;
            }
            if (k >= t.Count || !t[k].IsName) throw SqlServerError.Syntax(k < t.Count ? t[k].Text : "DATABASE");
            if (k + 1 < t.Count) throw SqlServerError.NotSupported("DROP DATABASE of several databases");
            string catalog = t[k].Text;
            if (InTransaction)
                throw new SqlServerError(574, 16, "DROP DATABASE statement cannot be used inside a user transaction.");
            string database = ExistingDatabase(catalog);
            if (database == null)
            {
                if (ifExists)
                {
                    resp.Done(DoneStatus.Final, CurCmd.None, 0);
                    return;
                }
                throw new SqlServerError(3701, 11, $"Cannot drop the database '{catalog}', because it does not exist or you do not have permission.");
            }
            var inUse = new SqlServerError(3702, 16, $"Cannot drop database \"{catalog}\" because it is currently in use.");
            // PostgreSQL would wait a few seconds for the other connections before it refuses
            if (string.Equals(catalog, Database, StringComparison.OrdinalIgnoreCase) || OthersUsing(database))
                throw inUse;
            try
            {
                Exec("DROP DATABASE " + Translator.Ident(database));
            }
            catch (PostgresException e) when (e.SqlState == "55006")
            {
                throw inUse;
            }
            catch (PostgresException e) when (e.SqlState == "42501")
            {
                throw new SqlServerError(3701, 11, $"Cannot drop the database '{catalog}', because it does not exist or you do not have permission. ({e.MessageText})");
            }
            // its application roles went with it in SQL Server
            var roles = new List<string>();
            using (var cmd = new NpgsqlCommand("SELECT rolname::text FROM pg_roles WHERE shobj_description(oid, 'pg_authid') = @c", _pg))
            {
                cmd.Parameters.AddWithValue("c", SystemViews.ApplicationRoleComment + database);
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) roles.Add(r.GetString(0));
            }
            foreach (var role in roles)
            {
                try { Exec("DROP ROLE " + Translator.Ident(role)); }
                catch (PostgresException) { }
            }
            resp.Done(DoneStatus.Final, CurCmd.None, 0);
        }

        // ================================================================ KILL

        void RunKill(List<Token> t, TdsResponse resp)
        {
            if (t.Count != 2 || t[1].Kind != TokKind.Num || !int.TryParse(t[1].Text, out int spid))
                throw SqlServerError.NotSupported("KILL other than KILL <session id>");
            if (spid == Spid) throw new SqlServerError(6104, 16, "Cannot use KILL to kill your own process.");
            int ended;
            try
            {
                ended = EndSessions("application_name = @d", SystemViews.ApplicationName(spid));
            }
            catch (PostgresException e) when (e.SqlState == "42501")
            {
                throw new SqlServerError(6102, 14, "User does not have permission to use the KILL statement. (" + e.MessageText + ")");
            }
            if (ended == 0) throw new SqlServerError(6106, 16, $"Process ID {spid} is not an active process ID.");
            resp.Done(DoneStatus.Final, CurCmd.None, 0);
        }

        /// <summary>
        /// Ends the other PostgreSQL connections that the condition on pg_stat_activity (with its value as @d) picks, waiting
        /// until each is gone (up to 5 s); the number ended. A stand-in session among them answers its next request with
        /// error 596 and ends, unless that request resets it (sp_reset_connection: a pooled connection taken again), which
        /// opens it anew, as SQL Server's clients reconnect a broken idle connection.
        /// </summary>
        int EndSessions(string condition, string value)
        {
            using (var cmd = new NpgsqlCommand("SELECT count(pg_terminate_backend(pid, 5000)) FROM pg_stat_activity " +
                                               "WHERE " + condition + " AND pid <> pg_backend_pid()", _pg, _tx))
            {
                cmd.Parameters.AddWithValue("d", value);
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }
    }
}

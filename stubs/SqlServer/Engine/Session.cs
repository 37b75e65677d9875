// Stand-in for SQL Server (stubs/SqlServer): one client session. It holds the PostgreSQL connection of
// the current catalog, the session's state (session context, transaction, SET options, impersonation,
// prepared statements) and the variables of the running batch.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Npgsql;
using NpgsqlTypes;
using SqlServerStandIn.Tds;
using SqlServerStandIn.TSql;

namespace SqlServerStandIn.Engine
{
    sealed class Variable
    {
        public string Name;
        public TdsType Type;
        public object Value = DBNull.Value;
    }

    sealed partial class Session : ITranslatorHost, IDisposable
    {
        public const string VersionString =
            "Microsoft SQL Server 2019 (RTM) - 15.0.2000.5 (X64) \n\tSep 24 2019 13:48:23 \n\tCopyright (C) 2019 Microsoft Corporation\n" +
            "\tDeveloper Edition (64-bit) on Linux (stand-in over PostgreSQL) <X64>";

        readonly ServerOptions _options;
        public readonly int Spid;
        public string Login { get; private set; }
        string _password;
        string _pgRole;
        public string AppName = "", HostName = "";
        public string LoginDatabase { get; private set; }
        public string Database { get; private set; }

        NpgsqlConnection _pg;
        NpgsqlTransaction _tx;
        int _tranCount;
        long _txId;
        public readonly PgCatalog Catalog = new PgCatalog();
        bool _helpersInstalled, _helpersInTx;
        string _isolation;            // SET TRANSACTION ISOLATION LEVEL, for the next BEGIN
        string _approle;              // application role set by sp_setapprole (PostgreSQL role)
        string _approlePassword;
        string _impersonated;         // EXECUTE AS USER
        public bool NoCount;
        readonly Dictionary<string, string> _sessionContext = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly HashSet<string> _readOnlyContext = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public long LastRowCount;
        public object LastIdentity = DBNull.Value;
        public int LastError;
        public readonly Dictionary<int, Prepared> PreparedStatements = new Dictionary<int, Prepared>();
        int _nextHandle = 1;

        // the running batch
        Dictionary<string, Variable> _vars = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> _tableVars = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // the statement being bound
        List<NpgsqlParameter> _params = new List<NpgsqlParameter>();
        Dictionary<string, string> _bound = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        List<PgFunction> _statementFunctions = new List<PgFunction>();
        public volatile NpgsqlCommand Running;

        public Session(ServerOptions options, int spid)
        {
            _options = options;
            Spid = spid;
        }

        public bool InTransaction => _tx != null;
        public int TranCount => _tranCount;

        // ================================================================ connections

        string ConnectionString(string database, string role, string password) =>
            new NpgsqlConnectionStringBuilder
            {
                Host = _options.PgHost,
                Port = _options.PgPort,
                Database = database,
                Username = role,
                Password = password,
                Pooling = false,
                SearchPath = "dbo,public",
                Timezone = _options.TimeZone,
                ApplicationName = SystemViews.ApplicationName(Spid),
                CommandTimeout = 0,
                Timeout = 15
            }.ConnectionString;

        public static string PgDatabaseName(string catalog) => catalog.ToLowerInvariant();

        /// <summary>Authenticates the login against PostgreSQL; throws the SQL Server login errors.</summary>
        public void LogIn(string login, string password, string database)
        {
            Login = login;
            _password = password;
            _pgRole = login.ToLowerInvariant();
            LoginDatabase = string.IsNullOrEmpty(database) ? _options.DefaultDatabase : database;
            try
            {
                _pg = Open(LoginDatabase, _pgRole, password);
            }
            catch (PostgresException e) when (e.SqlState == "28P01" || e.SqlState == "28000")
            {
                throw LoginFailed(login, null);
            }
            catch (PostgresException e) when (e.SqlState == "3D000")
            {
                throw new SqlServerError(4060, 11, $"Cannot open database \"{LoginDatabase}\" requested by the login. The login failed.");
            }
            catch (PostgresException e) when (e.SqlState == "55000")
            {
                throw new SqlServerError(942, 14, $"Database '{LoginDatabase}' cannot be opened because it is offline.");
            }
            catch (Exception e) when (e is NpgsqlException || e is System.Net.Sockets.SocketException || e is TimeoutException)
            {
                throw LoginFailed(login, "The stand-in could not reach PostgreSQL at " + _options.PgHost + ":" + _options.PgPort + " (" + e.Message + ")");
            }
            Database = LoginDatabase;
        }

        static SqlServerError LoginFailed(string login, string reason) =>
            new SqlServerError(18456, 14, $"Login failed for user '{login}'." + (reason == null ? "" : " Reason: " + reason)) { State = 1 };

        NpgsqlConnection Open(string catalog, string role, string password)
        {
            var c = new NpgsqlConnection(ConnectionString(PgDatabaseName(catalog), role, password));
            c.Open();
            return c;
        }

        /// <summary>Another connection of this session's login (or application role) to a catalog's PostgreSQL database.</summary>
        NpgsqlConnection OpenAsSession(string catalog) => Open(catalog, _approle ?? _pgRole, _approle != null ? _approlePassword : _password);

        /// <summary>Whether connections other than this session's are open to the PostgreSQL database.</summary>
        bool OthersUsing(string database) =>
            Convert.ToInt64(Scalar("SELECT count(*) FROM pg_stat_activity WHERE datname = @d AND pid <> pg_backend_pid()", database)) > 0;

        /// <summary>USE: switches to another catalog's PostgreSQL database.</summary>
        public void Use(string catalog, TdsResponse resp)
        {
            if (string.Equals(catalog, Database, StringComparison.OrdinalIgnoreCase))
            {
                if (catalog != Database) Database = catalog;
                return;
            }
            // USE inside an open transaction is refused here with error 226, while SQL Server lets
            // a transaction switch databases. Each catalog is a separate PostgreSQL database on
            // its own connection.
            if (InTransaction)
                throw new SqlServerError(226, 16, "USE of another database is not allowed in a transaction by the SQL Server stand-in (one PostgreSQL database per catalog).");
            NpgsqlConnection c;
            try
            {
                c = OpenAsSession(catalog);
            }
            catch (PostgresException e) when (e.SqlState == "3D000")
            {
                throw new SqlServerError(911, 16, $"Database '{catalog}' does not exist. Make sure that the name is entered correctly.");
            }
            catch (PostgresException e) when (e.SqlState == "55000")
            {
                throw new SqlServerError(942, 14, $"Database '{catalog}' cannot be opened because it is offline.");
            }
            catch (PostgresException e) when (e.SqlState == "28000" || e.SqlState == "28P01" || e.SqlState == "42501")
            {
                throw new SqlServerError(916, 14, $"The server principal \"{Login}\" is not able to access the database \"{catalog}\" under the current security context.");
            }
            var old = Database;
            _pg.Dispose();
            _pg = c;
            Database = catalog;
            AfterReconnect();
            resp.EnvChange(1, catalog, old);
            resp.Info(5701, $"Changed database context to '{catalog}'.");
        }

        void AfterReconnect()
        {
            Catalog.Clear();
            _helpersInstalled = false;
            foreach (var kv in _sessionContext) WriteContext(kv.Key, kv.Value);
            if (_impersonated != null) Exec("SET ROLE " + Translator.Ident(_impersonated));
        }

        /// <summary>sp_setapprole: the session goes on as the application role's PostgreSQL role.</summary>
        public void SetAppRole(string role, string password)
        {
            if (InTransaction) throw new SqlServerError(15422, 16, "Application roles can only be activated at the ad hoc level.");
            NpgsqlConnection c;
            try
            {
                c = Open(Database, role.ToLowerInvariant(), password);
            }
            catch (PostgresException e) when (e.SqlState == "28P01" || e.SqlState == "28000")
            {
                throw new SqlServerError(15151, 16, $"Cannot find the application role '{role}', because it does not exist or you do not have permission (or the password is wrong).");
            }
            _pg.Dispose();
            _pg = c;
            _approle = role.ToLowerInvariant();
            _approlePassword = password;
            AfterReconnect();
        }

        public void Exec(string sql)
        {
            using (var cmd = new NpgsqlCommand(sql, _pg, _tx))
                cmd.ExecuteNonQuery();
        }

        public NpgsqlConnection Pg => _pg;

        /// <summary>The PostgreSQL connection is gone (its backend ended, as ALTER DATABASE ... WITH ROLLBACK IMMEDIATE ends others).</summary>
        public bool PgBroken => _pg == null || _pg.FullState == System.Data.ConnectionState.Broken || _pg.FullState == System.Data.ConnectionState.Closed;

        /// <summary>Status 0x08 of a request: sp_reset_connection.</summary>
        public void Reset(bool keepTransaction, TdsResponse resp)
        {
            if (InTransaction && !keepTransaction) RollbackAll(null);
            _sessionContext.Clear();
            _readOnlyContext.Clear();
            _impersonated = null;
            NoCount = false;
            _isolation = null;
            LastRowCount = 0;
            LastIdentity = DBNull.Value;
            LastError = 0;
            PreparedStatements.Clear();
            bool reconnect = _approle != null || !string.Equals(Database, LoginDatabase, StringComparison.OrdinalIgnoreCase);
            if (!reconnect && !InTransaction)
            {
                try
                {
                    Exec("DISCARD ALL");
                    _helpersInstalled = false;
                }
                catch (NpgsqlException) when (PgBroken)
                {
                    // killed while it lay in the client's pool (KILL, ... WITH ROLLBACK IMMEDIATE): opened anew, as SQL
                    // Server's clients reconnect a broken idle connection
                    reconnect = true;
                }
            }
            if (reconnect)
            {
                var old = Database;
                NpgsqlConnection c;
                try
                {
                    c = Open(LoginDatabase, _pgRole, _password);
                }
                catch (PostgresException e) when (e.SqlState == "3D000")
                {
                    throw new SqlServerError(4060, 11, $"Cannot open database \"{LoginDatabase}\" requested by the login. The login failed.");
                }
                if (InTransaction) RollbackAll(null);
                _pg.Dispose();
                _pg = c;
                _approle = null;
                Database = LoginDatabase;
                Catalog.Clear();
                _helpersInstalled = false;
                if (old != Database) resp.EnvChange(1, Database, old);
            }
            resp.EnvChangeBytes(18, null, null);
        }

        public void Dispose()
        {
            try { _pg?.Dispose(); } catch { }
        }

        // ================================================================ transactions

        static byte[] Descriptor(long id) => BitConverter.GetBytes(id);

        static System.Data.IsolationLevel Isolation(string level)
        {
            switch (level)
            {
                // READ UNCOMMITTED is passed through, but PostgreSQL runs it as READ COMMITTED, so
                // dirty reads never appear as they can in SQL Server. SNAPSHOT becomes PostgreSQL
                // REPEATABLE READ rather than a level of its own.
                case "READ UNCOMMITTED": return System.Data.IsolationLevel.ReadUncommitted;
                case "REPEATABLE READ": return System.Data.IsolationLevel.RepeatableRead;
                case "SNAPSHOT": return System.Data.IsolationLevel.RepeatableRead;
                case "SERIALIZABLE": return System.Data.IsolationLevel.Serializable;
                default: return System.Data.IsolationLevel.ReadCommitted;
            }
        }

        public void Begin(string isolation, TdsResponse resp)
        {
            if (_tranCount > 0)
            {
                _tranCount++;
                return;
            }
            _tx = _pg.BeginTransaction(Isolation(isolation ?? _isolation));
            _tranCount = 1;
            _txId++;
            resp.EnvChangeBytes(8, Descriptor(_txId), null);
        }

        public void Commit(TdsResponse resp)
        {
            if (_tranCount == 0)
                throw new SqlServerError(3902, 16, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            if (--_tranCount > 0) return;
            var tx = _tx;
            _tx = null;
            _savepoints.Clear();
            try
            {
                tx.Commit();
            }
            finally
            {
                tx.Dispose();
                if (_helpersInTx) _helpersInTx = false;
                resp?.EnvChangeBytes(9, null, Descriptor(_txId));
            }
        }

        public void RollbackAll(TdsResponse resp)
        {
            if (_tranCount == 0)
                throw new SqlServerError(3903, 16, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            var tx = _tx;
            _tx = null;
            _tranCount = 0;
            _savepoints.Clear();
            try
            {
                tx.Rollback();
            }
            catch (Exception e) when (e is NpgsqlException || e is InvalidOperationException)
            {
            }
            finally
            {
                tx.Dispose();
                if (_helpersInTx) { _helpersInstalled = false; _helpersInTx = false; }
                // settings made inside the transaction are gone with it
                foreach (var kv in _sessionContext) WriteContext(kv.Key, kv.Value);
                if (_impersonated != null) Exec("SET ROLE " + Translator.Ident(_impersonated));
                resp?.EnvChangeBytes(10, null, Descriptor(_txId));
            }
        }

        public void Save(string name)
        {
            if (_tx == null) throw new SqlServerError(628, 16, "Cannot issue SAVE TRANSACTION when there is no active transaction.");
            _tx.Save("sp_" + name.ToLowerInvariant());
            _savepoints.Add(name);
        }

        public bool HasSavepoint(string name) => _savepoints.Contains(name);

        public void RollbackTo(string name)
        {
            if (_tx == null) throw new SqlServerError(3903, 16, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            _tx.Rollback("sp_" + name.ToLowerInvariant());
        }

        public void SetIsolation(string level)
        {
            _isolation = level;
            if (!InTransaction)
                Exec("SET SESSION CHARACTERISTICS AS TRANSACTION ISOLATION LEVEL " + (level == "SNAPSHOT" ? "REPEATABLE READ" : level));
        }

        // ================================================================ session context, impersonation

        public void SetSessionContext(string key, object value, bool readOnly)
        {
            if (key == null) throw new SqlServerError(15664, 16, "Cannot set key NULL in the session context.");
            if (_readOnlyContext.Contains(key))
                throw new SqlServerError(15664, 16, $"Cannot set key '{key}' in the session context. The key has been set as read_only for this session.");
            string v = value == null || value is DBNull ? null : TdsType.StringOf(value);
            if (v == null) _sessionContext.Remove(key);
            else _sessionContext[key] = v;
            if (readOnly) _readOnlyContext.Add(key);
            WriteContext(key, v);
        }

        void WriteContext(string key, string value)
        {
            using (var cmd = new NpgsqlCommand("SELECT set_config(@k, @v, false)", _pg, _tx))
            {
                cmd.Parameters.AddWithValue("k", Translator.SessionContextSetting(key));
                cmd.Parameters.AddWithValue("v", value ?? "");
                cmd.ExecuteNonQuery();
            }
        }

        public void ExecuteAs(string user)
        {
            Exec("SET ROLE " + Translator.Ident(user));
            _impersonated = user;
        }

        public void Revert()
        {
            Exec("RESET ROLE");
            _impersonated = null;
        }

        // ================================================================ helper functions (pg_temp)

        const string HelperSql =
            // case-insensitive comparison of the names in the system views (SystemViews.cs)
            "CREATE COLLATION pg_temp.tsql_ci (provider = icu, locale = 'und-u-ks-level2', deterministic = false);" +
            "CREATE FUNCTION pg_temp.tsql_sum_i2(integer, smallint) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT coalesce($1, 0) + $2';" +
            "CREATE AGGREGATE pg_temp.tsql_sum(smallint) (sfunc = pg_temp.tsql_sum_i2, stype = integer, combinefunc = int4pl);" +
            "CREATE AGGREGATE pg_temp.tsql_sum(integer) (sfunc = int4pl, stype = integer, combinefunc = int4pl);" +
            "CREATE AGGREGATE pg_temp.tsql_sum(bigint) (sfunc = int8pl, stype = bigint, combinefunc = int8pl);" +
            "CREATE AGGREGATE pg_temp.tsql_sum(numeric) (sfunc = numeric_add, stype = numeric, combinefunc = numeric_add);" +
            "CREATE FUNCTION pg_temp.tsql_sum_f4(double precision, real) RETURNS double precision LANGUAGE sql IMMUTABLE AS 'SELECT coalesce($1, 0) + $2';" +
            "CREATE AGGREGATE pg_temp.tsql_sum(real) (sfunc = pg_temp.tsql_sum_f4, stype = double precision);" +
            "CREATE AGGREGATE pg_temp.tsql_sum(double precision) (sfunc = float8pl, stype = double precision);" +
            "CREATE FUNCTION pg_temp.tsql_avg_acc(numeric[], numeric) RETURNS numeric[] LANGUAGE sql IMMUTABLE AS " +
            "'SELECT CASE WHEN $2 IS NULL THEN $1 ELSE ARRAY[coalesce($1[1], 0) + $2, coalesce($1[2], 0) + 1] END';" +
            "CREATE FUNCTION pg_temp.tsql_avg_int(numeric[]) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT CAST(trunc($1[1] / $1[2]) AS integer)';" +
            "CREATE FUNCTION pg_temp.tsql_avg_big(numeric[]) RETURNS bigint LANGUAGE sql IMMUTABLE AS 'SELECT CAST(trunc($1[1] / $1[2]) AS bigint)';" +
            "CREATE FUNCTION pg_temp.tsql_avg_num(numeric[]) RETURNS numeric LANGUAGE sql IMMUTABLE AS 'SELECT round($1[1] / $1[2], greatest(scale($1[1]), 6))';" +
            "CREATE FUNCTION pg_temp.tsql_avg_acc_i2(numeric[], smallint) RETURNS numeric[] LANGUAGE sql IMMUTABLE AS 'SELECT pg_temp.tsql_avg_acc($1, CAST($2 AS numeric))';" +
            "CREATE FUNCTION pg_temp.tsql_avg_acc_i4(numeric[], integer) RETURNS numeric[] LANGUAGE sql IMMUTABLE AS 'SELECT pg_temp.tsql_avg_acc($1, CAST($2 AS numeric))';" +
            "CREATE FUNCTION pg_temp.tsql_avg_acc_i8(numeric[], bigint) RETURNS numeric[] LANGUAGE sql IMMUTABLE AS 'SELECT pg_temp.tsql_avg_acc($1, CAST($2 AS numeric))';" +
            "CREATE AGGREGATE pg_temp.tsql_avg(smallint) (sfunc = pg_temp.tsql_avg_acc_i2, stype = numeric[], finalfunc = pg_temp.tsql_avg_int);" +
            "CREATE AGGREGATE pg_temp.tsql_avg(integer) (sfunc = pg_temp.tsql_avg_acc_i4, stype = numeric[], finalfunc = pg_temp.tsql_avg_int);" +
            "CREATE AGGREGATE pg_temp.tsql_avg(bigint) (sfunc = pg_temp.tsql_avg_acc_i8, stype = numeric[], finalfunc = pg_temp.tsql_avg_big);" +
            "CREATE AGGREGATE pg_temp.tsql_avg(numeric) (sfunc = pg_temp.tsql_avg_acc, stype = numeric[], finalfunc = pg_temp.tsql_avg_num);" +
            "CREATE AGGREGATE pg_temp.tsql_avg(double precision) (sfunc = float8_accum, stype = double precision[], finalfunc = float8_avg, initcond = '{0,0,0}');" +
            "CREATE AGGREGATE pg_temp.tsql_avg(real) (sfunc = float4_accum, stype = double precision[], finalfunc = float8_avg, initcond = '{0,0,0}');";

        void EnsureHelpers()
        {
            if (_helpersInstalled) return;
            Exec(HelperSql);
            _helpersInstalled = true;
            _helpersInTx = InTransaction;
        }

        // ================================================================ variables and binding

        public Dictionary<string, Variable> Variables => _vars;

        public void NewScope(out Dictionary<string, Variable> savedVars, out Dictionary<string, string> savedTables)
        {
            savedVars = _vars;
            savedTables = _tableVars;
            _vars = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
            _tableVars = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public void EndScope(Dictionary<string, Variable> savedVars, Dictionary<string, string> savedTables)
        {
            foreach (var t in _tableVars.Values)
            {
                try { Exec("DROP TABLE IF EXISTS " + t); } catch (Exception e) when (e is NpgsqlException) { }
            }
            _vars = savedVars;
            _tableVars = savedTables;
        }

        public Variable Declare(string name, TdsType type)
        {
            if (_vars.ContainsKey(name) || _tableVars.ContainsKey(name))
                throw new SqlServerError(134, 15, $"The variable name '{name}' has already been declared. Variable names must be unique within a query batch or stored procedure.") { AbortsBatch = true };
            var v = new Variable { Name = name, Type = type };
            _vars[name] = v;
            return v;
        }

        int _tableVarSeq;

        public string DeclareTable(string name)
        {
            if (_vars.ContainsKey(name) || _tableVars.ContainsKey(name))
                throw new SqlServerError(134, 15, $"The variable name '{name}' has already been declared.") { AbortsBatch = true };
            string t = "pg_temp.tsql_tv_" + name.TrimStart('@').ToLowerInvariant() + "_" + (++_tableVarSeq);
            _tableVars[name] = t;
            return t;
        }

        public Variable GetVariable(string name)
        {
            if (_vars.TryGetValue(name, out var v)) return v;
            throw new SqlServerError(137, 15, $"Must declare the scalar variable \"{name}\".") { AbortsBatch = true };
        }

        void BeginStatement()
        {
            _params = new List<NpgsqlParameter>();
            _bound = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _statementFunctions = new List<PgFunction>();
        }

        string ITranslatorHost.Database => Database;

        public string BindVariable(string name)
        {
            if (_bound.TryGetValue(name, out var p)) return p;
            var v = GetVariable(name);
            p = BindValue(v.Value, v.Type);
            _bound[name] = p;
            return p;
        }

        public TdsType VariableType(string name) => _vars.TryGetValue(name, out var v) ? v.Type : null;

        public string TableVariable(string name) => _tableVars.TryGetValue(name, out var t) ? t : null;

        public string BindValue(object value, TdsType type)
        {
            string name = "p" + (_params.Count + 1);
            _params.Add(MakeParameter(name, type, value));
            return "@" + name;
        }

        static NpgsqlParameter MakeParameter(string name, TdsType type, object value)
        {
            var p = new NpgsqlParameter { ParameterName = name };
            value = value ?? DBNull.Value;
            bool isNull = value is DBNull;
            switch (type.Kind)
            {
                case SqlKind.Bit: p.NpgsqlDbType = NpgsqlDbType.Boolean; break;
                case SqlKind.TinyInt:
                case SqlKind.SmallInt:
                    p.NpgsqlDbType = NpgsqlDbType.Smallint;
                    if (!isNull) value = System.Convert.ToInt16(value, CultureInfo.InvariantCulture);
                    break;
                case SqlKind.Int: p.NpgsqlDbType = NpgsqlDbType.Integer; break;
                case SqlKind.BigInt: p.NpgsqlDbType = NpgsqlDbType.Bigint; break;
                case SqlKind.Real: p.NpgsqlDbType = NpgsqlDbType.Real; break;
                case SqlKind.Float: p.NpgsqlDbType = NpgsqlDbType.Double; break;
                case SqlKind.Decimal:
                case SqlKind.Money:
                case SqlKind.SmallMoney: p.NpgsqlDbType = NpgsqlDbType.Numeric; break;
                case SqlKind.DateTime:
                case SqlKind.SmallDateTime:
                case SqlKind.DateTime2: p.NpgsqlDbType = NpgsqlDbType.Timestamp; break;
                case SqlKind.Date: p.NpgsqlDbType = NpgsqlDbType.Date; break;
                case SqlKind.Time: p.NpgsqlDbType = NpgsqlDbType.Time; break;
                case SqlKind.DateTimeOffset: p.NpgsqlDbType = NpgsqlDbType.TimestampTz; break;
                case SqlKind.UniqueIdentifier: p.NpgsqlDbType = NpgsqlDbType.Uuid; break;
                case SqlKind.VarBinary:
                case SqlKind.Binary:
                case SqlKind.Image: p.NpgsqlDbType = NpgsqlDbType.Bytea; break;
                default:
                    // strings go untyped: PostgreSQL takes them as the type of what they meet
                    p.NpgsqlDbType = NpgsqlDbType.Unknown;
                    if (!isNull && !(value is string)) value = TdsType.StringOf(value);
                    break;
            }
            p.Value = value;
            return p;
        }

        public string SystemVariable(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "@@ROWCOUNT": return LastRowCount.ToString(CultureInfo.InvariantCulture);
                case "@@IDENTITY": return IdentityLiteral();
                case "@@ERROR": return LastError.ToString(CultureInfo.InvariantCulture);
                case "@@TRANCOUNT": return _tranCount.ToString(CultureInfo.InvariantCulture);
                case "@@SPID": return "CAST(" + Spid + " AS smallint)";
                case "@@VERSION": return Translator.Literal(VersionString);
                case "@@SERVERNAME": return Translator.Literal(_options.ServerName);
                case "@@SERVICENAME": return "'MSSQLSERVER'";
                // @@DATEFIRST, @@LANGUAGE, @@LANGID, @@TEXTSIZE and @@LOCK_TIMEOUT are fixed here.
                // They ignore SET DATEFIRST, SET LANGUAGE, SET TEXTSIZE and SET LOCK_TIMEOUT,
                // which change them in SQL Server.
                case "@@DATEFIRST": return "CAST(7 AS smallint)";
                case "@@LANGUAGE": return "'us_english'";
                case "@@LANGID": return "CAST(0 AS smallint)";
                case "@@MAX_PRECISION": return "CAST(38 AS smallint)";
                case "@@TEXTSIZE": return "2147483647";
                case "@@LOCK_TIMEOUT": return "-1";
                // @@NESTLEVEL and @@PROCID are always 0 here. SQL Server gives the nesting depth
                // of the running module and that module's object id.
                case "@@NESTLEVEL": return "0";
                case "@@PROCID": return "0";
                // @@OPTIONS is a fixed value here and does not follow the session's SET options,
                // such as SET NOCOUNT, as it does in SQL Server.
                case "@@OPTIONS": return "5496";
                case "@@MICROSOFTVERSION": return "251658240";
                default: throw new SqlServerError(137, 15, $"Must declare the scalar variable \"{name}\".") { AbortsBatch = true };
            }
        }

        string IdentityLiteral() =>
            LastIdentity is DBNull ? "CAST(NULL AS numeric(38,0))" : "CAST(" + System.Convert.ToString(LastIdentity, CultureInfo.InvariantCulture) + " AS numeric(38,0))";

        string CurrentUserName() => _impersonated ?? (_approle ?? Login);

        static string StringArg(List<List<Node>> raw, int k)
        {
            if (raw.Count <= k) return null;
            var a = raw[k];
            return a.Count == 1 && a[0].Tok != null && a[0].Tok.Kind == TokKind.Str ? a[0].Tok.Text : null;
        }

        public string SystemFunction(string f, List<string> args, List<List<Node>> raw)
        {
            switch (f)
            {
                case "SCOPE_IDENTITY": return IdentityLiteral();
                case "DB_NAME":
                    if (args.Count == 0) return Translator.Literal(Database);
                    // the default collation, which gives way to the system views' case-insensitive one (sys.master_files)
                    return "(SELECT CAST(datname AS text) COLLATE \"default\" FROM pg_database WHERE CAST(oid AS bigint) = " + args[0] + ")";
                case "DB_ID":
                    // DB_ID gives a pg_database oid cast to integer, so its values do not match
                    // SQL Server's database ids.
                    if (args.Count == 0) return "(SELECT CAST(CAST(oid AS bigint) AS integer) FROM pg_database WHERE datname = current_database())";
                    return "(SELECT CAST(CAST(oid AS bigint) AS integer) FROM pg_database WHERE datname = lower(" + args[0] + "))";
                // USER_NAME, CURRENT_USER and the login functions below ignore any argument and
                // always give the session's current name. In SQL Server, USER_NAME(id) and
                // SUSER_NAME(id) look up the principal with that id.
                case "USER_NAME":
                case "CURRENT_USER":
                    return Translator.Literal(CurrentUserName());
                case "SUSER_NAME":
                case "SUSER_SNAME":
                case "ORIGINAL_LOGIN":
                    return Translator.Literal(Login);
                case "HOST_NAME": return Translator.Literal(HostName);
                case "APP_NAME": return Translator.Literal(AppName);
                case "SERVERPROPERTY":
                    {
                        var prop = StringArg(raw, 0);
                        if (prop == null) throw SqlServerError.NotSupported("SERVERPROPERTY with a computed name");
                        return ServerProperty(prop);
                    }
                case "OBJECT_ID":
                    {
                        var name = StringArg(raw, 0);
                        if (name == null) throw SqlServerError.NotSupported("OBJECT_ID with a computed name");
                        var parts = Lexer.Tokenize(name).Where(t => t.IsName).Select(t => Translator.Ident(t.Text)).ToList();
                        // The database part of a three-part name is dropped, so the lookup always
                        // runs in the current database. SQL Server's OBJECT_ID looks in the named
                        // database.
                        if (parts.Count == 3) parts.RemoveAt(0);
                        string n = Translator.Literal(string.Join(".", parts));
                        return "CAST(CAST(coalesce(CAST(to_regclass(" + n + ") AS oid), " +
                               "(SELECT min(p.oid) FROM pg_proc p WHERE p.proname = " + Translator.Literal(parts.Last().Trim('"')) + ")) AS bigint) AS integer)";
                    }
                case "IS_MEMBER":
                case "IS_ROLEMEMBER":
                    if (args.Count == 0) throw new SqlServerError(174, 15, "IS_MEMBER requires 1 argument.");
                    return "(SELECT CASE WHEN pg_has_role(" + (args.Count > 1 ? "lower(" + args[1] + ")" : "current_user") +
                           ", r.oid, 'MEMBER') THEN 1 ELSE 0 END FROM pg_roles r WHERE r.rolname = lower(" + args[0] + "))";
                // Only sysadmin, securityadmin and dbcreator can give 1 here, and the answer comes
                // from the PostgreSQL superuser and create-role attributes. Every other server
                // role gives 0, unlike SQL Server, which checks real role membership.
                case "IS_SRVROLEMEMBER":
                    if (args.Count == 0) throw new SqlServerError(174, 15, "IS_SRVROLEMEMBER requires 1 argument.");
                    return "(SELECT CASE WHEN lower(" + args[0] + ") = 'sysadmin' AND r.rolsuper THEN 1 " +
                           "WHEN lower(" + args[0] + ") IN ('securityadmin', 'dbcreator') AND (r.rolsuper OR r.rolcreaterole) THEN 1 ELSE 0 END " +
                           "FROM pg_roles r WHERE r.rolname = " + (args.Count > 1 ? "lower(" + args[1] + ")" : "current_user") + ")";
                // IDENT_CURRENT raises a not-supported error here, where SQL Server returns the
                // table's last identity value.
                case "IDENT_CURRENT":
                    throw SqlServerError.NotSupported("IDENT_CURRENT");
                default:
                    return null;
            }
        }

        string ServerProperty(string prop)
        {
            switch (prop.ToLowerInvariant())
            {
                case "edition": return "'Developer Edition (64-bit)'";
                case "engineedition": return "3";
                case "editionid": return "CAST(-2117995310 AS integer)";
                case "productversion": return "'15.0.2000.5'";
                case "productmajorversion": return "'15'";
                case "productminorversion": return "'0'";
                case "productlevel": return "'RTM'";
                case "productbuild": return "'2000'";
                case "servername":
                case "machinename":
                case "computernamephysicalnetbios":
                    return Translator.Literal(_options.ServerName);
                case "collation": return "'SQL_Latin1_General_CP1_CI_AS'";
                // PostgreSQL's data directory, where the login may read it (RESTORE ... MOVE targets mean nothing here)
                case "instancedefaultdatapath": return "(" + SystemViews.DataDir + " || '/')";
                case "instancedefaultlogpath": return "(" + SystemViews.DataDir + " || '/pg_wal/')";
                case "isclustered":
                case "isintegratedsecurityonly":
                case "isfulltextinstalled":
                case "issingleuser":
                case "ishadrenabled":
                    return "0";
                case "processid": return System.Diagnostics.Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture);
                default: return "CAST(NULL AS text)";
            }
        }

        public string ColumnDomain(string table, string column) => Catalog.ColumnDomain(_pg, table, column);

        public IList<string> FunctionArgumentTypes(string schema, string name, int argCount)
        {
            var list = Catalog.Functions(_pg, schema, name);
            var match = list.Where(f => !f.IsProcedure && f.InArgs.Count() == argCount).ToList();
            if (match.Count != 1) return null;
            _statementFunctions.Add(match[0]);
            return match[0].InArgs.Select(a => a.Type).ToList();
        }
    }

    sealed class Prepared
    {
        public string Statement;
        public string ParamDefinitions;
    }
}

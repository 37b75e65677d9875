// Stand-in for SQL Server (stubs/SqlServer): RPC requests ([MS-TDS] 2.2.6.6), EXEC statements, the
// system procedures the clients send (sp_executesql, sp_prepare/sp_prepexec/sp_execute/sp_unprepare,
// sys.sp_set_session_context, sp_setapprole, sp_readerrorlog) and stored procedures, which are PostgreSQL
// functions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SqlServerStandIn.Tds;
using SqlServerStandIn.TSql;

namespace SqlServerStandIn.Engine
{
    sealed class ProcArg
    {
        public string Name = "";      // as sent, with @ (may be empty: positional)
        public TdsType Type;
        public object Value = DBNull.Value;
        public bool Output;
        public bool IsDefault;
        public string Variable;       // EXEC ... @v OUTPUT: the variable that receives the value
        public int Ordinal;
    }

    sealed class RpcCall
    {
        public string Name;
        public int ProcId;
        public List<ProcArg> Args = new List<ProcArg>();
    }

    sealed partial class Session
    {
        // ================================================================ RPC

        public static List<RpcCall> ParseRpc(byte[] payload)
        {
            var r = new TdsReader(payload);
            SkipAllHeaders(r);
            var calls = new List<RpcCall>();
            while (!r.AtEnd)
            {
                var call = new RpcCall();
                int len = r.UShort();
                if (len == 0xFFFF) call.ProcId = r.UShort();
                else call.Name = r.Unicode(len);
                // The option flags are read and then ignored, so with-recompile and no-metadata
                // requests change nothing here. SQL Server honours these flags.
                r.UShort(); // option flags
                int ordinal = 0;
                while (!r.AtEnd)
                {
                    byte b = r.Peek();
                    if (b == 0xFF || b == 0xFE || b == 0x80)
                    {
                        r.Byte();
                        break;
                    }
                    var a = new ProcArg { Name = r.BVarChar(), Ordinal = ordinal++ };
                    byte status = r.Byte();
                    a.Output = (status & 0x01) != 0;
                    a.IsDefault = (status & 0x02) != 0;
                    a.Type = TdsType.ReadTypeInfo(r);
                    a.Value = a.Type.IsFixedLength ? a.Type.ReadFixedValue(r) : a.Type.ReadValue(r);
                    call.Args.Add(a);
                }
                calls.Add(call);
            }
            return calls;
        }

        public static void SkipAllHeaders(TdsReader r)
        {
            if (r.Length >= 4)
            {
                int total = BitConverter.ToInt32(r.Raw, r.Position);
                // The ALL_HEADERS block is skipped without being read, so a transaction descriptor
                // or query notification request in it has no effect. SQL Server uses those
                // headers.
                if (total >= 4 && total <= r.Length - r.Position) r.Position += total;
            }
        }

        public void ExecuteRpc(List<RpcCall> calls, TdsResponse resp)
        {
            resp.InProc = true;
            foreach (var call in calls)
            {
                if (resp.Cancelled()) return;
                _batchHadError = false;
                BeginStatement();
                var outputs = new List<ProcArg>();
                try
                {
                    string name = call.Name == null ? null : call.Name.Trim();
                    string sysName = name == null ? null : SystemProcName(name);
                    if (call.ProcId == 10 || sysName == "sp_executesql") outputs = ExecuteSql(call.Args, resp);
                    else if (call.ProcId == 11 || sysName == "sp_prepare") outputs = Prepare(call.Args, resp, false);
                    else if (call.ProcId == 13 || sysName == "sp_prepexec") outputs = Prepare(call.Args, resp, true);
                    else if (call.ProcId == 12 || sysName == "sp_execute") outputs = ExecutePrepared(call.Args, resp);
                    else if (call.ProcId == 15 || sysName == "sp_unprepare") Unprepare(call.Args);
                    else if (call.ProcId != 0) throw SqlServerError.NotSupported("RPC procedure id " + call.ProcId);
                    else outputs = CallByName(name, call.Args, resp, true);
                    // The return status sent is always 0. SQL Server sends the value of the
                    // procedure's RETURN statement instead.
                    resp.ReturnStatus(0);
                    foreach (var o in outputs) resp.ReturnValue(o.Ordinal, o.Name, o.Type, o.Value);
                    resp.DoneProc(_batchHadError ? DoneStatus.Error : DoneStatus.Final);
                }
                catch (Exception e) when (e is SqlServerError || e is Npgsql.PostgresException || e is Npgsql.NpgsqlException)
                {
                    if (resp.Cancelled()) return;
                    var err = e as SqlServerError ?? (e is Npgsql.PostgresException pe ? SqlServerError.FromPostgres(pe) :
                                                      new SqlServerError(10054, 20, "The connection to PostgreSQL failed: " + e.Message));
                    if (err.AbortsTransaction && InTransaction)
                    {
                        try { RollbackAll(resp); } catch (Exception) { }
                    }
                    LastError = err.Number;
                    if (_options.Log) Console.Error.WriteLine($"[{Spid}] error {err.Number}: {err.Message}");
                    _options.ErrorLog.Error("spid" + Spid, err);
                    resp.Error(err);
                    resp.DoneProc(DoneStatus.Error);
                }
            }
        }

        static string SystemProcName(string name)
        {
            var parts = Lexer.Tokenize(name).Where(t => t.IsName).Select(t => t.Text.ToLowerInvariant()).ToList();
            if (parts.Count == 0) return name.ToLowerInvariant();
            string last = parts[parts.Count - 1];
            if (parts.Count == 1 || parts[parts.Count - 2] == "sys" || parts[parts.Count - 2] == "dbo" || parts.Count >= 2 && parts[0] == "master")
                return last;
            return null;
        }

        // ---------------------------------------------------------------- sp_executesql and the prepare family

        static string StringValue(ProcArg a) => a.Value is DBNull ? null : TdsType.StringOf(a.Value);

        /// <summary>sp_executesql @stmt, @params, args: runs @stmt with the args as its variables.</summary>
        List<ProcArg> ExecuteSql(List<ProcArg> args, TdsResponse resp)
        {
            if (args.Count == 0) throw new SqlServerError(201, 16, "Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied.");
            string stmt = StringValue(args[0]) ?? "";
            string defs = args.Count > 1 ? StringValue(args[1]) : null;
            return RunWithParameters(stmt, defs, args.Skip(2).ToList(), resp);
        }

        List<ProcArg> RunWithParameters(string stmt, string defs, List<ProcArg> values, TdsResponse resp)
        {
            var declared = ParseParameterDefinitions(defs);
            List<Stmt> stmts;
            try
            {
                stmts = BatchParser.Parse(stmt);
            }
            catch (SqlServerError e)
            {
                SendError(e, resp);
                return new List<ProcArg>();
            }
            NewScope(out var savedVars, out var savedTables);
            var outputs = new List<ProcArg>();
            try
            {
                int position = 0;
                var byName = new Dictionary<string, ProcArg>(StringComparer.OrdinalIgnoreCase);
                foreach (var a in values)
                {
                    if (string.IsNullOrEmpty(a.Name))
                    {
                        if (position >= declared.Count) throw new SqlServerError(8144, 16, "Procedure or function has too many arguments specified.");
                        byName[declared[position].name] = a;
                    }
                    else byName[a.Name] = a;
                    position++;
                }
                foreach (var d in declared)
                {
                    var v = Declare(d.name, d.type);
                    if (byName.TryGetValue(d.name, out var a))
                    {
                        v.Value = a.IsDefault ? DBNull.Value : Coerce(a.Value, d.type);
                        if (a.Output) outputs.Add(a);
                    }
                    else if (!d.output)
                        throw new SqlServerError(8178, 16, $"The parameterized query expects the parameter '{d.name}', which was not supplied.");
                }
                foreach (var name in byName.Keys)
                    if (!declared.Any(d => string.Equals(d.name, name, StringComparison.OrdinalIgnoreCase)))
                        throw new SqlServerError(8145, 16, $"{name} is not a parameter for procedure sp_executesql.");
                RunStatements(stmts, resp);
                foreach (var o in outputs) o.Value = _vars[o.Name].Value;
            }
            finally
            {
                EndScope(savedVars, savedTables);
            }
            return outputs;
        }

        static List<(string name, TdsType type, bool output)> ParseParameterDefinitions(string defs)
        {
            var list = new List<(string, TdsType, bool)>();
            if (string.IsNullOrWhiteSpace(defs)) return list;
            var t = Lexer.Tokenize(defs);
            t.RemoveAt(t.Count - 1);
            foreach (var (s, e) in SplitTop(t, 0, t.Count))
            {
                int k = s;
                if (t[k].Kind != TokKind.Var) throw SqlServerError.Syntax(t[k].Text);
                string name = t[k++].Text;
                if (k < e && t[k].IsWord("AS")) k++;
                var type = ParseType(t, ref k);
                bool output = k < e && (t[k].IsWord("OUTPUT") || t[k].IsWord("OUT"));
                list.Add((name, type, output));
            }
            return list;
        }

        List<ProcArg> Prepare(List<ProcArg> args, TdsResponse resp, bool execute)
        {
            // sp_prepare / sp_prepexec: @handle OUTPUT, @params, @stmt [, @options | args]
            if (args.Count < 3) throw new SqlServerError(201, 16, "Procedure or function 'sp_prepare' expects parameter '@stmt', which was not supplied.");
            int handle = _nextHandle++;
            PreparedStatements[handle] = new Prepared { ParamDefinitions = StringValue(args[1]), Statement = StringValue(args[2]) ?? "" };
            var h = args[0];
            h.Value = handle;
            h.Type = new TdsType(SqlKind.Int);
            // the handle goes back first: the client takes the first return value as the handle
            resp.ReturnValue(h.Ordinal, h.Name, h.Type, handle);
            if (!execute) return new List<ProcArg>();
            var p = PreparedStatements[handle];
            return RunWithParameters(p.Statement, p.ParamDefinitions, args.Skip(3).ToList(), resp);
        }

        List<ProcArg> ExecutePrepared(List<ProcArg> args, TdsResponse resp)
        {
            if (args.Count == 0 || args[0].Value is DBNull) throw new SqlServerError(8179, 16, "Could not find prepared statement with handle (null).");
            int handle = System.Convert.ToInt32(args[0].Value, CultureInfo.InvariantCulture);
            if (!PreparedStatements.TryGetValue(handle, out var p))
                throw new SqlServerError(8179, 16, $"Could not find prepared statement with handle {handle}.");
            return RunWithParameters(p.Statement, p.ParamDefinitions, args.Skip(1).ToList(), resp);
        }

        void Unprepare(List<ProcArg> args)
        {
            if (args.Count > 0 && !(args[0].Value is DBNull))
                PreparedStatements.Remove(System.Convert.ToInt32(args[0].Value, CultureInfo.InvariantCulture));
        }

        // ---------------------------------------------------------------- EXEC in T-SQL text

        void RunExec(List<Token> t, TdsResponse resp)
        {
            int k = 1;
            if (k < t.Count && t[k].IsWord("AS"))
            {
                // EXECUTE AS USER = 'name' / LOGIN = 'name'
                if (k + 3 < t.Count && (t[k + 1].IsWord("USER") || t[k + 1].IsWord("LOGIN")) && t[k + 2].IsOp("=") && t[k + 3].Kind == TokKind.Str)
                {
                    ExecuteAs(t[k + 3].Text);
                    resp.Done(DoneStatus.Final, CurCmd.None, 0);
                    return;
                }
                throw SqlServerError.NotSupported("This EXECUTE AS");
            }
            if (k < t.Count && t[k].IsOp("("))
            {
                // EXEC ('...') / EXEC (@sql): dynamic SQL in a scope of its own
                var sql = TdsType.StringOf(Evaluate(t, k + 1, t.Count - 1));
                var stmts = BatchParser.Parse(sql);
                NewScope(out var sv, out var st);
                try { RunStatements(stmts, resp); }
                finally { EndScope(sv, st); }
                return;
            }
            Variable status = null;
            if (k + 1 < t.Count && t[k].Kind == TokKind.Var && t[k + 1].IsOp("="))
            {
                status = GetVariable(t[k].Text);
                k += 2;
            }
            var nameParts = new List<string>();
            int nameStart = k;
            while (k < t.Count && (t[k].IsName || t[k].IsOp(".")))
            {
                if (t[k].IsName) nameParts.Add(t[k].Text);
                else if (k + 1 < t.Count && t[k + 1].IsOp(".")) nameParts.Add("");
                k++;
                if (k < t.Count && t[k].IsName && t[k - 1].IsName) break;
            }
            if (nameParts.Count == 0) throw SqlServerError.Syntax(k < t.Count ? t[k].Text : "EXEC");
            string name = string.Concat(t.GetRange(nameStart, k - nameStart).Select(x => x.Kind == TokKind.QIdent ? "[" + x.Text + "]" : x.Text));
            var args = new List<ProcArg>();
            int ordinal = 0;
            foreach (var (s, e) in SplitTop(t, k, t.Count))
            {
                var a = new ProcArg { Ordinal = ordinal++ };
                int p = s, end = e;
                if (p + 1 < end && t[p].Kind == TokKind.Var && t[p + 1].IsOp("="))
                {
                    a.Name = t[p].Text;
                    p += 2;
                }
                if (end - 1 > p && (t[end - 1].IsWord("OUTPUT") || t[end - 1].IsWord("OUT")))
                {
                    a.Output = true;
                    end--;
                }
                if (end - p == 1 && t[p].IsWord("DEFAULT")) a.IsDefault = true;
                else if (end - p == 1 && t[p].Kind == TokKind.Var)
                {
                    var v = GetVariable(t[p].Text);
                    a.Value = v.Value;
                    a.Type = v.Type;
                    if (a.Output) a.Variable = v.Name;
                }
                else if (end - p == 1 && t[p].Kind == TokKind.Word && !t[p].IsWord("NULL"))
                {
                    a.Value = t[p].Text;            // EXEC p abc: a bare word is a string
                    a.Type = new TdsType(SqlKind.NVarChar, -1);
                }
                else
                {
                    a.Value = Evaluate(t, p, end);
                    a.Type = TypeOfLiteral(a.Value);
                }
                if (a.Type == null) a.Type = new TdsType(SqlKind.NVarChar, -1);
                args.Add(a);
            }
            _batchHadError = false;
            var outputs = CallByName(name, args, resp, false);
            foreach (var o in outputs)
                if (o.Variable != null) _vars[o.Variable].Value = Coerce(o.Value, _vars[o.Variable].Type);
            // EXEC @status = proc always stores 0 in the status variable. In SQL Server that
            // variable gets the value the procedure returns.
            if (status != null) status.Value = Coerce(0, status.Type);
            resp.Done(DoneStatus.Final, CurCmd.Execute, 0);
        }

        // ---------------------------------------------------------------- procedures

        List<ProcArg> CallByName(string name, List<ProcArg> args, TdsResponse resp, bool rpc)
        {
            string sys = SystemProcName(name);
            switch (sys)
            {
                case "sp_executesql":
                    return ExecuteSql(args, resp);
                case "sp_set_session_context":
                    {
                        var key = Named(args, "@key", 0);
                        var value = Named(args, "@value", 1);
                        var ro = Named(args, "@read_only", 2);
                        if (key == null || key.Value is DBNull) throw new SqlServerError(201, 16, "Procedure or function 'sp_set_session_context' expects parameter '@key', which was not supplied.");
                        SetSessionContext(TdsType.StringOf(key.Value), value?.Value, ro != null && !(ro.Value is DBNull) && System.Convert.ToInt32(ro.Value, CultureInfo.InvariantCulture) != 0);
                        return new List<ProcArg>();
                    }
                case "sp_setapprole":
                    {
                        var role = Named(args, "@rolename", 0);
                        var pw = Named(args, "@password", 1);
                        if (role == null || pw == null) throw new SqlServerError(201, 16, "Procedure or function 'sp_setapprole' expects parameter '@password', which was not supplied.");
                        // The @encrypt option (other than 'none') and @fCreateCookie are refused.
                        // SQL Server accepts both for sp_setapprole, including a cookie that
                        // sp_unsetapprole later uses.
                        if (args.Any(a => a.Name.Equals("@fCreateCookie", StringComparison.OrdinalIgnoreCase) || a.Name.Equals("@encrypt", StringComparison.OrdinalIgnoreCase) && !(a.Value is DBNull) && !"none".Equals(a.Value.ToString(), StringComparison.OrdinalIgnoreCase)))
                            throw SqlServerError.NotSupported("sp_setapprole with @encrypt or @fCreateCookie");
                        SetAppRole(TdsType.StringOf(role.Value), TdsType.StringOf(pw.Value));
                        return new List<ProcArg>();
                    }
                case "sp_reset_connection":
                    Reset(false, resp);
                    return new List<ProcArg>();
                case "sp_readerrorlog":
                    // Any argument to sp_readerrorlog is refused, so only the current log can be
                    // read, unfiltered. SQL Server accepts a log number, a log type and search
                    // strings.
                    if (args.Count > 0) throw SqlServerError.NotSupported("sp_readerrorlog with arguments (another log than the current one, a search)");
                    ReadErrorLog(resp);
                    return new List<ProcArg>();
            }
            return CallProcedure(name, args, resp);
        }

        /// <summary>sp_readerrorlog: the server's current error log, oldest entry first.</summary>
        void ReadErrorLog(TdsResponse resp)
        {
            var cols = new List<ColumnInfo>
            {
                new ColumnInfo("LogDate", new TdsType(SqlKind.DateTime)),
                new ColumnInfo("ProcessInfo", new TdsType(SqlKind.NVarChar, 200)),
                new ColumnInfo("Text", new TdsType(SqlKind.NVarChar, -1))
            };
            var entries = _options.ErrorLog.Entries();
            resp.ColMetadata(cols);
            foreach (var e in entries) resp.Row(cols, new object[] { e.LogDate, e.ProcessInfo, e.Text });
            resp.Done(NoCount ? DoneStatus.Final : DoneStatus.Count, CurCmd.Select, entries.Count);
        }

        static ProcArg Named(List<ProcArg> args, string name, int position)
        {
            var a = args.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            if (a != null) return a;
            if (position < args.Count && string.IsNullOrEmpty(args[position].Name)) return args[position];
            return null;
        }

        /// <summary>Calls a stored procedure, which is a PostgreSQL function (or procedure) of the same lower-cased name.</summary>
        List<ProcArg> CallProcedure(string name, List<ProcArg> args, TdsResponse resp)
        {
            var parts = Lexer.Tokenize(name).Where(x => x.IsName).Select(x => x.Text).ToList();
            if (parts.Count == 0) throw SqlServerError.Syntax(name);
            if (parts.Count >= 3)
            {
                // A three-part name must name the current database, and any other database raises
                // 40515. Unlike Azure SQL Database, SQL Server accepts procedures in other
                // databases on the same server.
                if (!string.Equals(parts[parts.Count - 3], Database, StringComparison.OrdinalIgnoreCase))
                    throw new SqlServerError(40515, 16, $"Reference to database '{parts[parts.Count - 3]}' in '{name}' is not supported by the SQL Server stand-in.");
            }
            string proc = parts[parts.Count - 1].ToLowerInvariant();
            string schema = parts.Count >= 2 ? parts[parts.Count - 2].ToLowerInvariant() : null;
            // Procedure names are looked up lower-cased among PostgreSQL functions, and overloads
            // are possible. SQL Server procedures cannot be overloaded and are matched under the
            // database collation.
            var overloads = Catalog.Functions(_pg, schema, proc);
            if (overloads.Count == 0)
                throw new SqlServerError(2812, 16, $"Could not find stored procedure '{name}'.");
            var f = overloads.FirstOrDefault(o => args.All(a => string.IsNullOrEmpty(a.Name) ||
                                                                o.Args.Any(x => (x.Mode != 't') && string.Equals("@" + x.Name, a.Name, StringComparison.OrdinalIgnoreCase))))
                    ?? overloads[0];

            // T-SQL positions count every declared parameter, output ones included
            var declared = f.Args.Where(x => x.Mode != 't').ToList();
            var call = new List<string>();
            var outputs = new List<ProcArg>();
            var given = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int k = 0; k < args.Count; k++)
            {
                var a = args[k];
                PgArg target;
                if (string.IsNullOrEmpty(a.Name))
                {
                    if (k >= declared.Count) throw new SqlServerError(8144, 16, $"Procedure or function {name} has too many arguments specified.");
                    target = declared[k];
                }
                else
                {
                    target = declared.FirstOrDefault(x => string.Equals("@" + x.Name, a.Name, StringComparison.OrdinalIgnoreCase));
                    if (target == null) throw new SqlServerError(8145, 16, $"{a.Name} is not a parameter for procedure {name}.");
                }
                given.Add(target.Name);
                if (a.Output)
                {
                    if (string.IsNullOrEmpty(a.Name)) a.Name = "@" + target.Name;
                    outputs.Add(a);
                }
                if (target.Mode == 'o')
                {
                    if (f.IsProcedure) call.Add(Translator.Ident(target.Name) + " => NULL");
                    continue;
                }
                if (a.IsDefault)
                {
                    if (!target.HasDefault) throw new SqlServerError(201, 16, $"Procedure or function '{name}' expects parameter '@{target.Name}', which was not supplied.");
                    continue;
                }
                string p = BindValue(a.Value, a.Type ?? TypeOfLiteral(a.Value));
                call.Add(Translator.Ident(target.Name) + " => CAST(" + p + " AS " + target.Type + ")");
            }
            foreach (var d in declared)
            {
                if (given.Contains(d.Name)) continue;
                if (d.Mode == 'o') { if (f.IsProcedure) call.Add(Translator.Ident(d.Name) + " => NULL"); continue; }
                if (!d.HasDefault)
                    throw new SqlServerError(201, 16, $"Procedure or function '{name}' expects parameter '@{d.Name}', which was not supplied.");
            }
            string sql = (f.IsProcedure ? "CALL " : "SELECT * FROM ") + f.QualifiedName + "(" + string.Join(", ", call) + ")";
            var result = RunPg(sql);
            bool hasOut = f.Args.Any(x => x.Mode == 'o' || x.Mode == 'b');
            if (f.ReturnsSet || (!hasOut && !f.IsProcedure && f.ReturnType != "void"))
            {
                foreach (var set in result.Sets)
                {
                    if (!SendSet(set, resp, f)) return outputs;
                    resp.Done(NoCount ? DoneStatus.Final : DoneStatus.Count, CurCmd.Select, set.Rows.Count);
                    LastRowCount = set.Rows.Count;
                }
            }
            else if (hasOut && result.Sets.Count > 0 && result.Sets[0].Rows.Count > 0)
            {
                var set = result.Sets[0];
                var row = set.Rows[0];
                foreach (var o in outputs)
                {
                    int col = set.Schema.FindIndex(c => string.Equals("@" + c.ColumnName, o.Name, StringComparison.OrdinalIgnoreCase));
                    if (col < 0 && set.Schema.Count == 1 && f.Args.Count(x => x.Mode == 'o' || x.Mode == 'b') == 1) col = 0;
                    if (col >= 0) o.Value = row[col];
                }
            }
            return outputs;
        }
    }
}

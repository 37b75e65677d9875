// Stand-in for SQL Server (stubs/SqlServer): runs a parsed T-SQL batch. Statements that only change the
// session (SET, USE, DECLARE, EXECUTE AS, sp_set_session_context ...) are answered here as SQL Server would;
// queries and data changes are translated and handed on to PostgreSQL; what neither can do is refused
// with an ERROR token.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Npgsql;
using SqlServerStandIn.Tds;
using SqlServerStandIn.TSql;

namespace SqlServerStandIn.Engine
{
    /// <summary>
    /// Runs a parsed batch in one variable scope. Run dispatches each statement and turns SQL
    /// Server errors and PostgreSQL failures into ERROR and DONE tokens, and the Flow it returns
    /// (Next, Return, Abort) decides whether the batch goes on. Queries, expressions and conditions
    /// are translated and sent through RunPg, which wraps each in a savepoint while a transaction
    /// is open. Session statements are answered in place.
    /// </summary>
    enum Flow { Next, Return, Abort }

    sealed class ResultSet
    {
        public List<Npgsql.Schema.NpgsqlDbColumn> Schema;
        public List<object[]> Rows = new List<object[]>();
    }

    sealed class QueryResult
    {
        public List<ResultSet> Sets = new List<ResultSet>();
        public long RecordsAffected = -1;
    }

    sealed partial class Session
    {
        bool _batchHadError;

        // ================================================================ batches

        public void ExecuteBatch(string sql, TdsResponse resp)
        {
            List<Stmt> stmts;
            try
            {
                stmts = BatchParser.Parse(sql);
            }
            catch (SqlServerError e)
            {
                SendError(e, resp);
                return;
            }
            NewScope(out var vars, out var tables);
            try
            {
                RunStatements(stmts, resp);
            }
            finally
            {
                EndScope(vars, tables);
            }
        }

        Flow RunStatements(List<Stmt> list, TdsResponse resp)
        {
            foreach (var s in list)
            {
                var f = Run(s, resp);
                if (f != Flow.Next) return f;
            }
            return Flow.Next;
        }

        Flow Run(Stmt s, TdsResponse resp)
        {
            if (resp.Cancelled()) return Flow.Abort;
            try
            {
                switch (s)
                {
                    case IfStmt i:
                        {
                            BeginStatement();
                            bool cond = EvaluateCondition(i.Condition);
                            if (cond) return Run(i.Then, resp);
                            return i.Else != null ? Run(i.Else, resp) : Flow.Next;
                        }
                    case BlockStmt b:
                        return RunStatements(b.Body, resp);
                    default:
                        return RunSimple((SimpleStmt)s, resp);
                }
            }
            catch (SqlServerError e)
            {
                return HandleError(e, resp);
            }
            catch (PostgresException e)
            {
                if (resp.Cancelled()) return Flow.Abort;
                return HandleError(SqlServerError.FromPostgres(e), resp);
            }
            catch (NpgsqlException e)
            {
                if (resp.Cancelled()) return Flow.Abort;
                return HandleError(new SqlServerError(10054, 20, "The connection to PostgreSQL failed: " + e.Message) { AbortsBatch = true }, resp);
            }
        }

        Flow HandleError(SqlServerError e, TdsResponse resp)
        {
            if (e.AbortsTransaction && InTransaction)
            {
                try { RollbackAll(resp); } catch (Exception) { }
            }
            SendError(e, resp);
            return e.AbortsBatch ? Flow.Abort : Flow.Next;
        }

        void SendError(SqlServerError e, TdsResponse resp)
        {
            LastError = e.Number;
            _batchHadError = true;
            if (_options.Log) Console.Error.WriteLine($"[{Spid}] error {e.Number}: {e.Message}");
            _options.ErrorLog.Error("spid" + Spid, e);
            resp.Error(e);
            resp.Done(DoneStatus.Error, CurCmd.None, 0);
        }

        Flow RunSimple(SimpleStmt st, TdsResponse resp)
        {
            var t = st.Tokens;
            BeginStatement();
            if (_options.Log) Console.Error.WriteLine($"[{Spid}] T-SQL: {string.Join(" ", t)}");
            switch (st.Verb)
            {
                case "SELECT":
                    if (IsAssignmentSelect(t)) RunSelectAssign(t, resp);
                    else RunQuery(t, resp);
                    return Flow.Next;
                case "INSERT":
                case "UPDATE":
                case "DELETE":
                case "WITH":
                case "TRUNCATE":
                    RunQuery(t, resp);
                    return Flow.Next;
                case "DECLARE":
                    RunDeclare(t);
                    return Flow.Next;
                case "SET":
                    RunSet(t, resp);
                    return Flow.Next;
                case "USE":
                    if (t.Count != 2 || !t[1].IsName) throw SqlServerError.Syntax(t.Count > 1 ? t[1].Text : "USE");
                    Use(t[1].Text, resp);
                    return Flow.Next;
                case "EXEC":
                case "EXECUTE":
                    RunExec(t, resp);
                    return Flow.Next;
                case "PRINT":
                    resp.Info(0, TdsType.StringOf(Evaluate(t, 1, t.Count)));
                    return Flow.Next;
                case "RAISERROR":
                    RunRaiserror(t, resp);
                    return Flow.Next;
                case "THROW":
                    RunThrow(t);
                    return Flow.Next;
                case "RETURN":
                    return Flow.Return;
                case "BEGIN":
                    if (t.Count >= 2 && (t[1].IsWord("TRAN") || t[1].IsWord("TRANSACTION")))
                    {
                        // Nothing after BEGIN TRAN is read, such as a transaction name or WITH
                        // MARK. SQL Server keeps the name for a later ROLLBACK TRAN name.
                        Begin(null, resp);
                        resp.Done(DoneStatus.Final, CurCmd.None, 0);
                        return Flow.Next;
                    }
                    throw SqlServerError.NotSupported("BEGIN " + (t.Count > 1 ? t[1].Text : ""));
                case "COMMIT":
                    Commit(resp);
                    resp.Done(DoneStatus.Final, CurCmd.None, 0);
                    return Flow.Next;
                case "ROLLBACK":
                    {
                        int k = 1;
                        if (k < t.Count && (t[k].IsWord("TRAN") || t[k].IsWord("TRANSACTION") || t[k].IsWord("WORK"))) k++;
                        // A name that is not a savepoint of this session rolls back the whole
                        // transaction here. SQL Server does that only for the outermost
                        // transaction's name and otherwise raises error 6401.
                        if (k < t.Count && t[k].IsName && _savepoints.Contains(t[k].Text)) RollbackTo(t[k].Text);
                        else RollbackAll(resp);
                        resp.Done(DoneStatus.Final, CurCmd.None, 0);
                        return Flow.Next;
                    }
                case "SAVE":
                    {
                        int k = 1;
                        if (k < t.Count && (t[k].IsWord("TRAN") || t[k].IsWord("TRANSACTION"))) k++;
                        if (k >= t.Count) throw SqlServerError.Syntax("SAVE");
                        Save(t[k].Text);
                        resp.Done(DoneStatus.Final, CurCmd.None, 0);
                        return Flow.Next;
                    }
                case "REVERT":
                    Revert();
                    resp.Done(DoneStatus.Final, CurCmd.None, 0);
                    return Flow.Next;
                case "WAITFOR":
                    // Only WAITFOR DELAY with a string literal runs. WAITFOR TIME, and a delay
                    // given in a variable, are refused, though SQL Server accepts both.
                    if (t.Count == 3 && t[1].IsWord("DELAY") && t[2].Kind == TokKind.Str &&
                        TimeSpan.TryParse(t[2].Text, CultureInfo.InvariantCulture, out var delay))
                    {
                        RunPg("SELECT pg_sleep(" + delay.TotalSeconds.ToString(CultureInfo.InvariantCulture) + ")");
                        resp.Done(DoneStatus.Final, CurCmd.None, 0);
                        return Flow.Next;
                    }
                    throw SqlServerError.NotSupported("This WAITFOR");
                case "BACKUP":
                    RunBackup(t, resp);
                    return Flow.Next;
                case "RESTORE":
                    RunRestore(t, resp);
                    return Flow.Next;
                case "ALTER" when t.Count > 1 && t[1].IsWord("DATABASE"):
                    RunAlterDatabase(t, resp);
                    return Flow.Next;
                case "CREATE" when t.Count > 1 && t[1].IsWord("DATABASE"):
                    RunCreateDatabase(t, resp);
                    return Flow.Next;
                case "DROP" when t.Count > 1 && t[1].IsWord("DATABASE"):
                    RunDropDatabase(t, resp);
                    return Flow.Next;
                case "KILL":
                    RunKill(t, resp);
                    return Flow.Next;
                case "CREATE":
                case "ALTER":
                case "DROP":
                case "GRANT":
                case "REVOKE":
                case "DENY":
                    RunDdl(t, resp);
                    return Flow.Next;
                default:
                    throw SqlServerError.NotSupported("The statement " + (st.Verb.Length > 0 ? st.Verb : (t.Count > 0 ? t[0].Text : "")));
            }
        }

        readonly HashSet<string> _savepoints = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // ================================================================ PostgreSQL

        QueryResult RunPg(string sql)
        {
            var result = new QueryResult();
            bool savepoint = InTransaction;
            if (_options.Log) Console.Error.WriteLine($"[{Spid}] {DateTime.Now:HH:mm:ss.fff} PG: {sql}");
            if (savepoint) Exec("SAVEPOINT tsql_stmt");
            bool retried = false;
            while (true)
            {
                try
                {
                    using (var cmd = new NpgsqlCommand(sql, _pg, _tx))
                    {
                        foreach (var p in _params) cmd.Parameters.Add(p);
                        Running = cmd;
                        using (var r = cmd.ExecuteReader())
                        {
                            do
                            {
                                if (r.FieldCount == 0) continue;
                                var set = new ResultSet { Schema = r.GetColumnSchema().ToList() };
                                while (r.Read())
                                {
                                    var row = new object[r.FieldCount];
                                    for (int k = 0; k < row.Length; k++)
                                    {
                                        try { row[k] = r.GetValue(k); }
                                        catch (Exception e) when (e is InvalidCastException || e is NotSupportedException || e is OverflowException)
                                        {
                                            row[k] = r.IsDBNull(k) ? (object)DBNull.Value : r.GetFieldValue<string>(k);
                                        }
                                    }
                                    set.Rows.Add(row);
                                }
                                result.Sets.Add(set);
                            } while (r.NextResult());
                            result.RecordsAffected = r.RecordsAffected;
                        }
                        cmd.Parameters.Clear();
                    }
                    if (savepoint) Exec("RELEASE SAVEPOINT tsql_stmt");
                    return result;
                }
                catch (PostgresException e)
                {
                    if (savepoint) Exec("ROLLBACK TO SAVEPOINT tsql_stmt");
                    if (e.SqlState == "42P18" && !retried)
                    {
                        // a string parameter that nothing around it types: send the strings as text
                        retried = true;
                        var old = _params;
                        _params = new List<NpgsqlParameter>();
                        foreach (var p in old)
                        {
                            var np = p.Clone();
                            if (p.NpgsqlDbType == NpgsqlTypes.NpgsqlDbType.Unknown) np.NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Text;
                            _params.Add(np);
                        }
                        result = new QueryResult();
                        if (savepoint) Exec("SAVEPOINT tsql_stmt");
                        continue;
                    }
                    throw;
                }
                finally
                {
                    Running = null;
                }
            }
        }

        /// <summary>Translates and runs a query or data change, and sends what it returns.</summary>
        void RunQuery(List<Token> tokens, TdsResponse resp)
        {
            var tr = new Translator(this).Translate(tokens);
            if (tr.NeedsHelpers) EnsureHelpers();
            string sql = tr.Sql;
            bool identityReturning = false;
            if (tr.Verb == "INSERT" && !tr.HasReturning && tr.InsertTable != null)
            {
                var col = Catalog.IdentityColumn(_pg, tr.InsertTable);
                if (col != null)
                {
                    sql += " RETURNING " + Translator.Ident(col);
                    identityReturning = true;
                }
            }
            var result = RunPg(sql);
            ushort cmd = tr.Verb == "INSERT" ? CurCmd.Insert : tr.Verb == "UPDATE" ? CurCmd.Update :
                         tr.Verb == "DELETE" ? CurCmd.Delete : tr.Verb == "SELECT" ? CurCmd.Select : CurCmd.None;
            if (identityReturning)
            {
                var rows = result.Sets.Count > 0 ? result.Sets[0].Rows : new List<object[]>();
                if (rows.Count > 0) LastIdentity = rows[rows.Count - 1][0];
                LastRowCount = rows.Count;
                resp.Done(NoCount ? DoneStatus.Final : DoneStatus.Count, cmd, rows.Count);
                return;
            }
            long count = 0;
            foreach (var set in result.Sets)
            {
                if (!SendSet(set, resp, null, result.Sets.Count == 1 ? tr.ResultTypes : null)) return;
                count = set.Rows.Count;
                if (cmd == CurCmd.Select || cmd == CurCmd.None)
                    resp.Done(NoCount ? DoneStatus.Final : DoneStatus.Count, CurCmd.Select, set.Rows.Count);
            }
            if (cmd == CurCmd.Insert || cmd == CurCmd.Update || cmd == CurCmd.Delete)
            {
                count = Math.Max(0, result.RecordsAffected);
                resp.Done(NoCount ? DoneStatus.Final : DoneStatus.Count, cmd, count);
            }
            else if (result.Sets.Count == 0)
            {
                count = Math.Max(0, result.RecordsAffected);
                resp.Done(DoneStatus.Final, CurCmd.None, 0);
            }
            LastRowCount = count;
        }

        /// <summary>Sends one result set; false when the client cancelled meanwhile.</summary>
        bool SendSet(ResultSet set, TdsResponse resp, PgFunction origin, IList<string> inferred = null)
        {
            var cols = new List<ColumnInfo>();
            for (int k = 0; k < set.Schema.Count; k++)
                cols.Add(new ColumnInfo(set.Schema[k].ColumnName, ResultType(set, k, origin, inferred != null && k < inferred.Count && inferred.Count == set.Schema.Count ? inferred[k] : null)));
            resp.ColMetadata(cols);
            int n = 0;
            foreach (var row in set.Rows)
            {
                if ((++n & 63) == 0 && resp.Cancelled()) return false;
                resp.Row(cols, row);
            }
            return true;
        }

        // ================================================================ result types

        TdsType ResultType(ResultSet set, int k, PgFunction origin, string inferred = null)
        {
            var c = set.Schema[k];
            string declared = null;
            if (c.TableOID != 0 && c.ColumnAttributeNumber.HasValue)
                Catalog.Domains(_pg, c.TableOID).TryGetValue(c.ColumnAttributeNumber.Value, out declared);
            if (declared == null)
            {
                var fns = origin != null ? new List<PgFunction> { origin } : _statementFunctions;
                foreach (var f in fns)
                {
                    var a = f.OutArgs.FirstOrDefault(x => string.Equals(x.Name, c.ColumnName, StringComparison.OrdinalIgnoreCase));
                    if (a != null) { declared = a.Type; break; }
                }
            }
            // the type the translator inferred, where PostgreSQL's base type agrees with it
            if (declared == null && inferred != null &&
                (inferred == "tinyint" ? c.TypeOID == 21 : inferred == "money" || inferred == "smallmoney" ? c.TypeOID == 1700 : c.TypeOID == 1114))
                declared = inferred;
            if (declared != null)
            {
                int dot = declared.LastIndexOf('.');
                switch ((dot >= 0 ? declared.Substring(dot + 1) : declared).Trim('"').ToLowerInvariant())
                {
                    case "tinyint": return new TdsType(SqlKind.TinyInt);
                    case "datetime": return new TdsType(SqlKind.DateTime);
                    case "smalldatetime": return new TdsType(SqlKind.SmallDateTime);
                    case "money": return new TdsType(SqlKind.Money);
                    case "smallmoney": return new TdsType(SqlKind.SmallMoney);
                }
            }
            switch (c.TypeOID)
            {
                case 16: return new TdsType(SqlKind.Bit);
                case 21: return new TdsType(SqlKind.SmallInt);
                case 23: return new TdsType(SqlKind.Int);
                case 20: return new TdsType(SqlKind.BigInt);
                case 700: return new TdsType(SqlKind.Real);
                case 701: return new TdsType(SqlKind.Float);
                case 790: return new TdsType(SqlKind.Money);
                case 1700: return DecimalType(set, k, c);
                case 2950: return new TdsType(SqlKind.UniqueIdentifier);
                case 17: return new TdsType(SqlKind.VarBinary, -1);
                case 1082: return new TdsType(SqlKind.Date);
                case 1083:
                case 1266:
                case 1186:
                    return new TdsType(SqlKind.Time, 0, 0, 7);
                case 1114: return new TdsType(SqlKind.DateTime2, 0, 0, 7);
                case 1184: return new TdsType(SqlKind.DateTimeOffset, 0, 0, 7);
                case 1042:
                    if (c.ColumnSize.HasValue && c.ColumnSize.Value > 0 && c.ColumnSize.Value <= 4000)
                        return new TdsType(SqlKind.NChar, c.ColumnSize.Value * 2);
                    return new TdsType(SqlKind.NVarChar, -1);
                case 1043:
                    if (c.ColumnSize.HasValue && c.ColumnSize.Value > 0 && c.ColumnSize.Value <= 4000)
                        return new TdsType(SqlKind.NVarChar, c.ColumnSize.Value * 2);
                    return new TdsType(SqlKind.NVarChar, -1);
                default:
                    return new TdsType(SqlKind.NVarChar, -1);
            }
        }

        static TdsType DecimalType(ResultSet set, int k, Npgsql.Schema.NpgsqlDbColumn c)
        {
            if (c.NumericPrecision.HasValue && c.NumericPrecision.Value > 0)
            {
                int p = Math.Min(38, c.NumericPrecision.Value), s = Math.Min(p, c.NumericScale ?? 0);
                return new TdsType(SqlKind.Decimal, 0, (byte)p, (byte)s);
            }
            int scale = 0, intDigits = 1;
            foreach (var row in set.Rows)
            {
                if (!(row[k] is decimal d)) continue;
                int sc = (decimal.GetBits(d)[3] >> 16) & 0xFF;
                scale = Math.Max(scale, sc);
                var whole = Math.Abs(Math.Truncate(d));
                int digits = whole == 0 ? 1 : whole.ToString(CultureInfo.InvariantCulture).Length;
                intDigits = Math.Max(intDigits, digits);
            }
            scale = Math.Min(scale, 38 - intDigits);
            return new TdsType(SqlKind.Decimal, 0, (byte)Math.Min(38, Math.Max(intDigits + scale, 18)), (byte)scale);
        }

        // ================================================================ expressions and variables

        object Evaluate(List<Token> t, int start, int end)
        {
            if (end - start == 1)
            {
                var x = t[start];
                if (x.Kind == TokKind.Str) return x.Text;
                if (x.IsWord("NULL")) return DBNull.Value;
                if (x.Kind == TokKind.Num) return ParseNumber(x.Text);
                if (x.Kind == TokKind.Var && _vars.TryGetValue(x.Text, out var v)) return v.Value;
            }
            if (end - start == 2 && t[start].IsOp("-") && t[start + 1].Kind == TokKind.Num)
            {
                var n = ParseNumber(t[start + 1].Text);
                return n is int i ? (object)(-i) : n is long l ? (object)(-l) : -(decimal)n;
            }
            string expr = new Translator(this).TranslateExpression(t, start, end, out bool helpers);
            if (helpers) EnsureHelpers();
            var r = RunPg("SELECT " + expr);
            if (r.Sets.Count == 0 || r.Sets[0].Rows.Count == 0) return DBNull.Value;
            return r.Sets[0].Rows[0][0];
        }

        static object ParseNumber(string s)
        {
            if (s.IndexOfAny(new[] { 'e', 'E' }) >= 0) return double.Parse(s, CultureInfo.InvariantCulture);
            if (s.Contains(".")) return decimal.Parse(s, CultureInfo.InvariantCulture);
            if (int.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out int i)) return i;
            // An integer literal too large for int becomes a long (bigint) here, while SQL Server
            // types such a constant as decimal. For example, 3000000000 is bigint here but
            // numeric(10,0) in SQL Server.
            if (long.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out long l)) return l;
            return decimal.Parse(s, CultureInfo.InvariantCulture);
        }

        static TdsType TypeOfLiteral(object v)
        {
            switch (v)
            {
                case int _: return new TdsType(SqlKind.Int);
                case long _: return new TdsType(SqlKind.BigInt);
                case short _: return new TdsType(SqlKind.SmallInt);
                case byte _: return new TdsType(SqlKind.TinyInt);
                case bool _: return new TdsType(SqlKind.Bit);
                case decimal d: return new TdsType(SqlKind.Decimal, 0, 38, (byte)((decimal.GetBits(d)[3] >> 16) & 0xFF));
                case double _: return new TdsType(SqlKind.Float);
                case float _: return new TdsType(SqlKind.Real);
                case DateTime _: return new TdsType(SqlKind.DateTime2, 0, 0, 7);
                case DateTimeOffset _: return new TdsType(SqlKind.DateTimeOffset, 0, 0, 7);
                case TimeSpan _: return new TdsType(SqlKind.Time, 0, 0, 7);
                case Guid _: return new TdsType(SqlKind.UniqueIdentifier);
                case byte[] _: return new TdsType(SqlKind.VarBinary, -1);
                default: return new TdsType(SqlKind.NVarChar, -1);
            }
        }

        bool EvaluateCondition(List<Token> cond)
        {
            string expr = new Translator(this).TranslateExpression(cond, 0, cond.Count, out bool helpers);
            if (helpers) EnsureHelpers();
            var r = RunPg("SELECT CASE WHEN " + expr + " THEN 1 ELSE 0 END");
            return r.Sets.Count > 0 && r.Sets[0].Rows.Count > 0 && System.Convert.ToInt32(r.Sets[0].Rows[0][0]) == 1;
        }

        /// <summary>Converts a value to the type of the variable it is assigned to.</summary>
        public static object Coerce(object v, TdsType t)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            var ci = CultureInfo.InvariantCulture;
            try
            {
                switch (t.Kind)
                {
                    case SqlKind.Bit: return v is string s ? (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)) : System.Convert.ToBoolean(v, ci);
                    case SqlKind.TinyInt: return System.Convert.ToByte(v, ci);
                    case SqlKind.SmallInt: return System.Convert.ToInt16(v, ci);
                    case SqlKind.Int: return System.Convert.ToInt32(v, ci);
                    case SqlKind.BigInt: return System.Convert.ToInt64(v, ci);
                    case SqlKind.Real: return System.Convert.ToSingle(v, ci);
                    case SqlKind.Float: return System.Convert.ToDouble(v, ci);
                    case SqlKind.Decimal:
                    case SqlKind.Money:
                    case SqlKind.SmallMoney:
                        // Math.Round sends a midpoint to the even digit, so 2.125 assigned to
                        // decimal(10,2) gives 2.12 here where SQL Server gives 2.13. The declared
                        // precision is not checked either, so a value too large for it raises no
                        // arithmetic overflow (8115) as it would in SQL Server.
                        return Math.Round(System.Convert.ToDecimal(v, ci), t.Kind == SqlKind.Decimal ? t.Scale : 4);
                    case SqlKind.DateTime:
                    case SqlKind.SmallDateTime:
                    case SqlKind.DateTime2:
                    case SqlKind.Date:
                        // No rounding by type is done. A datetime keeps finer steps than SQL
                        // Server's 1/300 s, a smalldatetime keeps its seconds, and a date keeps
                        // its time of day. SQL Server rounds or cuts all of these on assignment.
                        return v is DateTimeOffset o ? o.DateTime : System.Convert.ToDateTime(v, ci);
                    case SqlKind.Time: return v is TimeSpan ts ? ts : v is DateTime d ? d.TimeOfDay : TimeSpan.Parse(v.ToString(), ci);
                    case SqlKind.UniqueIdentifier: return v is Guid g ? g : Guid.Parse(v.ToString());
                    case SqlKind.VarBinary:
                    case SqlKind.Binary:
                    case SqlKind.Image:
                        return v as byte[] ?? System.Text.Encoding.Unicode.GetBytes(v.ToString());
                    // A datetimeoffset variable takes the value as it comes, a string too. SQL
                    // Server converts it to datetimeoffset or raises a conversion error.
                    case SqlKind.DateTimeOffset: return v;
                    default:
                        {
                            var str = TdsType.StringOf(v);
                            int max = t.MaxLength < 0 ? int.MaxValue : (t.Kind == SqlKind.NVarChar || t.Kind == SqlKind.NChar ? t.MaxLength / 2 : t.MaxLength);
                            return str.Length > max ? str.Substring(0, max) : str;
                        }
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                // Every failed conversion gives 245 here. SQL Server uses other numbers for some
                // of them, such as 241 for a bad date or time string and 8115 for an arithmetic
                // overflow.
                throw new SqlServerError(245, 16, $"Conversion failed when converting the value '{v}' to data type {t.SqlName}.");
            }
        }

        /// <summary>A T-SQL type as written in DECLARE or a parameter list (name and optional arguments).</summary>
        public static TdsType ParseType(List<Token> t, ref int k)
        {
            if (k >= t.Count || !t[k].IsName) throw SqlServerError.Syntax(k < t.Count ? t[k].Text : "type");
            string name = t[k].Text.ToLowerInvariant();
            k++;
            if (name == "national" && k < t.Count) { name = "n" + t[k].Text.ToLowerInvariant(); k++; }
            var args = new List<string>();
            if (k < t.Count && t[k].IsOp("("))
            {
                k++;
                while (k < t.Count && !t[k].IsOp(")"))
                {
                    if (!t[k].IsOp(",")) args.Add(t[k].Text);
                    k++;
                }
                k++;
            }
            int Len(int dflt) => args.Count == 0 ? dflt : args[0].Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(args[0], CultureInfo.InvariantCulture);
            switch (name)
            {
                case "bit": return new TdsType(SqlKind.Bit);
                case "tinyint": return new TdsType(SqlKind.TinyInt);
                case "smallint": return new TdsType(SqlKind.SmallInt);
                case "int":
                case "integer": return new TdsType(SqlKind.Int);
                case "bigint": return new TdsType(SqlKind.BigInt);
                case "real": return new TdsType(SqlKind.Real);
                case "float": return new TdsType(args.Count > 0 && int.Parse(args[0], CultureInfo.InvariantCulture) <= 24 ? SqlKind.Real : SqlKind.Float);
                case "decimal":
                case "numeric":
                case "dec":
                    return new TdsType(SqlKind.Decimal, 0, (byte)(args.Count > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 18),
                                       (byte)(args.Count > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 0));
                case "money": return new TdsType(SqlKind.Money);
                case "smallmoney": return new TdsType(SqlKind.SmallMoney);
                case "datetime": return new TdsType(SqlKind.DateTime);
                case "smalldatetime": return new TdsType(SqlKind.SmallDateTime);
                case "datetime2": return new TdsType(SqlKind.DateTime2, 0, 0, (byte)(args.Count > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 7));
                case "date": return new TdsType(SqlKind.Date);
                case "time": return new TdsType(SqlKind.Time, 0, 0, (byte)(args.Count > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 7));
                case "datetimeoffset": return new TdsType(SqlKind.DateTimeOffset, 0, 0, (byte)(args.Count > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 7));
                case "nvarchar":
                case "sysname":
                    { int l = name == "sysname" ? 128 : Len(1); return new TdsType(SqlKind.NVarChar, l < 0 ? -1 : l * 2); }
                case "nchar": return new TdsType(SqlKind.NChar, Len(1) * 2);
                case "varchar": { int l = Len(1); return new TdsType(SqlKind.VarChar, l); }
                case "char": return new TdsType(SqlKind.Char, Len(1));
                case "ntext": return new TdsType(SqlKind.NText, -1);
                case "text": return new TdsType(SqlKind.Text, -1);
                case "xml": return new TdsType(SqlKind.Xml, -1);
                case "varbinary": return new TdsType(SqlKind.VarBinary, Len(1));
                case "binary": return new TdsType(SqlKind.Binary, Len(1));
                case "image": return new TdsType(SqlKind.Image, -1);
                case "uniqueidentifier": return new TdsType(SqlKind.UniqueIdentifier);
                // sql_variant is held as nvarchar(max), so a number assigned to such a variable is
                // stored as text. In SQL Server the variant keeps the value's own base type.
                case "sql_variant": return new TdsType(SqlKind.NVarChar, -1);
                default: throw new SqlServerError(2715, 16, $"Column, parameter, or variable: Cannot find data type {name}.");
            }
        }

        static List<(int start, int end)> SplitTop(List<Token> t, int start, int end)
        {
            var parts = new List<(int, int)>();
            int depth = 0, s = start;
            for (int k = start; k < end; k++)
            {
                if (t[k].IsOp("(")) depth++;
                else if (t[k].IsOp(")")) depth--;
                else if (depth == 0 && t[k].IsOp(","))
                {
                    parts.Add((s, k));
                    s = k + 1;
                }
            }
            if (end > s) parts.Add((s, end));
            return parts;
        }

        void RunDeclare(List<Token> t)
        {
            foreach (var (s, e) in SplitTop(t, 1, t.Count))
            {
                int k = s;
                if (t[k].Kind != TokKind.Var) throw SqlServerError.Syntax(t[k].Text);
                string name = t[k++].Text;
                if (k < e && t[k].IsWord("AS")) k++;
                if (k < e && t[k].IsWord("TABLE"))
                {
                    string table = DeclareTable(name);
                    string cols = new Translator(this).TranslateColumnDefinitions(t, k + 1, e);
                    Exec("CREATE TEMP TABLE " + table.Substring("pg_temp.".Length) + " " + cols);
                    continue;
                }
                // Cursor variables are refused; SQL Server supports them.
                if (k < e && t[k].IsWord("CURSOR")) throw SqlServerError.NotSupported("Cursors");
                var type = ParseType(t, ref k);
                var v = Declare(name, type);
                if (k < e && t[k].IsOp("="))
                    v.Value = Coerce(Evaluate(t, k + 1, e), type);
            }
        }

        static bool IsAssignmentSelect(List<Token> t)
        {
            int k = 1;
            if (k < t.Count && (t[k].IsWord("DISTINCT") || t[k].IsWord("ALL"))) k++;
            if (k < t.Count && t[k].IsWord("TOP"))
            {
                k++;
                if (k < t.Count && t[k].IsOp("("))
                {
                    int depth = 0;
                    do
                    {
                        if (t[k].IsOp("(")) depth++;
                        else if (t[k].IsOp(")")) depth--;
                        k++;
                    } while (k < t.Count && depth > 0);
                }
                else k++;
            }
            return k + 1 < t.Count && t[k].Kind == TokKind.Var && (t[k + 1].IsOp("=") || t[k + 1].IsOp("+="));
        }

        void RunSelectAssign(List<Token> t, TdsResponse resp)
        {
            // SELECT @a = x, @b = y FROM ... -> SELECT x, y FROM ...; the last row is assigned
            int end = t.Count, depth = 0;
            for (int k = 1; k < t.Count; k++)
            {
                if (t[k].IsOp("(")) depth++;
                else if (t[k].IsOp(")")) depth--;
                else if (depth == 0 && t[k].Kind == TokKind.Word &&
                         (t[k].IsWord("FROM") || t[k].IsWord("WHERE") || t[k].IsWord("GROUP") || t[k].IsWord("HAVING") ||
                          t[k].IsWord("ORDER") || t[k].IsWord("UNION") || t[k].IsWord("OPTION")))
                {
                    end = k;
                    break;
                }
            }
            var rewritten = new List<Token> { t[0] };
            var targets = new List<Variable>();
            var expressions = new List<Token>();
            int first = 1;
            while (first < end && !(t[first].Kind == TokKind.Var && first + 1 < end && (t[first + 1].IsOp("=") || t[first + 1].IsOp("+="))))
                rewritten.Add(t[first++]);
            foreach (var (s, e) in SplitTop(t, first, end))
            {
                // Only = assigns here. SELECT @v += x, which IsAssignmentSelect lets through, ends
                // in error 141, while SQL Server accepts the compound assignment.
                if (t[s].Kind != TokKind.Var || s + 1 >= e || !t[s + 1].IsOp("="))
                    throw new SqlServerError(141, 15, "A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.");
                targets.Add(GetVariable(t[s].Text));
                if (rewritten.Count > 1 && targets.Count > 1) rewritten.Add(new Token(TokKind.Op, ",", 0));
                for (int k = s + 2; k < e; k++) rewritten.Add(t[k]);
                expressions.AddRange(t.GetRange(s + 2, e - s - 2));
            }
            for (int k = end; k < t.Count; k++) rewritten.Add(t[k]);
            if (expressions.Any(x => x.Kind == TokKind.Var && targets.Any(v => string.Equals(v.Name, x.Text, StringComparison.OrdinalIgnoreCase))))
            {
                RunSelectFold(rewritten, targets, resp);
                return;
            }
            var tr = new Translator(this).Translate(rewritten);
            if (tr.NeedsHelpers) EnsureHelpers();
            var r = RunPg(tr.Sql);
            var rows = r.Sets.Count > 0 ? r.Sets[0].Rows : new List<object[]>();
            if (rows.Count > 0)
            {
                var last = rows[rows.Count - 1];
                for (int k = 0; k < targets.Count; k++) targets[k].Value = Coerce(last[k], targets[k].Type);
            }
            LastRowCount = rows.Count;
            resp.Done(NoCount ? DoneStatus.Final : DoneStatus.Count, CurCmd.Select, rows.Count);
        }

        /// <summary>
        /// SELECT @v = f(@v, row) FROM ...: T-SQL assigns row by row, each row's expressions seeing what the rows before
        /// left in the variables (SELECT @list = COALESCE(@list, '') + name + ';' FROM ...). PostgreSQL folds the rows in
        /// a recursive query, in which the variables are the columns v0, v1 ... of the row before.
        /// </summary>
        void RunSelectFold(List<Token> rewritten, List<Variable> targets, TdsResponse resp)
        {
            var types = targets.Select(v => PgType(v.Type)).ToList();
            var start = targets.Select((v, k) => "CAST(" + BindValue(v.Value, v.Type) + " AS " + types[k] + ")").ToList();
            for (int k = 0; k < targets.Count; k++) _bound[targets[k].Name] = "tsql_fold.v" + k;
            var tr = new Translator(this).Translate(rewritten);
            if (tr.NeedsHelpers) EnsureHelpers();
            string vs = string.Join(", ", targets.Select((v, k) => "v" + k));
            string sql =
                "WITH RECURSIVE tsql_fold(tsql_n, " + vs + ") AS (SELECT 0, " + string.Join(", ", start) +
                " UNION ALL SELECT tsql_fold.tsql_n + 1, " + string.Join(", ", targets.Select((v, k) => "CAST(tsql_row.c" + k + " AS " + types[k] + ")")) +
                " FROM tsql_fold CROSS JOIN LATERAL (SELECT * FROM (" + tr.Sql + ") AS tsql_q OFFSET tsql_fold.tsql_n LIMIT 1) AS tsql_row(" +
                string.Join(", ", targets.Select((v, k) => "c" + k)) + ")) " +
                "SELECT tsql_n, " + vs + " FROM tsql_fold ORDER BY tsql_n DESC LIMIT 1";
            var last = RunPg(sql).Sets[0].Rows[0];
            for (int k = 0; k < targets.Count; k++) targets[k].Value = Coerce(last[k + 1], targets[k].Type);
            LastRowCount = System.Convert.ToInt64(last[0]);
            resp.Done(NoCount ? DoneStatus.Final : DoneStatus.Count, CurCmd.Select, LastRowCount);
        }

        /// <summary>The PostgreSQL type of a variable's T-SQL type.</summary>
        static string PgType(TdsType type)
        {
            string name = type.SqlName;
            int paren = name.IndexOf('(');
            if (paren < 0) return Translator.MapTypeName(name, null, true);
            return Translator.MapTypeName(name.Substring(0, paren), name.Substring(paren + 1, name.Length - paren - 2).Split(','), true);
        }

        // ================================================================ SET

        void RunSet(List<Token> t, TdsResponse resp)
        {
            if (t.Count < 2) throw SqlServerError.Syntax("SET");
            if (t[1].Kind == TokKind.Var)
            {
                var v = GetVariable(t[1].Text);
                // SET @v += x and the other compound assignment operators are refused here, though
                // SQL Server accepts them.
                if (t.Count < 4 || !t[2].IsOp("=")) throw SqlServerError.NotSupported("This SET of a variable");
                v.Value = Coerce(Evaluate(t, 3, t.Count), v.Type);
                resp.Done(DoneStatus.Final, CurCmd.None, 0);
                return;
            }
            string opt = t[1].Upper;
            string val = t.Count > 2 ? t[t.Count - 1].Upper : "";
            switch (opt)
            {
                case "NOCOUNT":
                    NoCount = val == "ON";
                    break;
                case "TRANSACTION":
                    {
                        // SET TRANSACTION ISOLATION LEVEL ...
                        var words = string.Join(" ", t.Skip(4).Select(x => x.Upper));
                        if (!(t.Count > 4 && t[2].IsWord("ISOLATION") && t[3].IsWord("LEVEL")))
                            throw SqlServerError.Syntax("TRANSACTION");
                        if (words != "READ UNCOMMITTED" && words != "READ COMMITTED" && words != "REPEATABLE READ" && words != "SERIALIZABLE" && words != "SNAPSHOT")
                            throw SqlServerError.Syntax(words);
                        SetIsolation(words);
                        break;
                    }
                case "LOCK_TIMEOUT":
                    {
                        var n = t.Count > 2 ? Evaluate(t, 2, t.Count) : -1;
                        long ms = System.Convert.ToInt64(n, CultureInfo.InvariantCulture);
                        // -1, which waits without limit in SQL Server, becomes PostgreSQL's 0,
                        // which also waits without limit. SET LOCK_TIMEOUT 0, which in SQL Server
                        // fails at once on a held lock, also gives 0 and therefore waits without
                        // limit too.
                        Exec("SET lock_timeout = " + (ms < 0 ? 0 : ms));
                        break;
                    }
                case "DATEFORMAT":
                    {
                        var f = t.Count > 2 ? t[2].Text.ToLowerInvariant() : "";
                        // ydm is read as year-month-day here, while SQL Server reads it as
                        // year-day-month.
                        string style = f == "dmy" ? "DMY" : f == "mdy" ? "MDY" : f == "ymd" || f == "ydm" ? "YMD" : null;
                        if (style == null) throw SqlServerError.NotSupported("SET DATEFORMAT " + f);
                        Exec("SET DateStyle = 'ISO, " + style + "'");
                        break;
                    }
                case "IMPLICIT_TRANSACTIONS":
                case "NOEXEC":
                case "FMTONLY":
                case "PARSEONLY":
                    // Only OFF is accepted, and it changes nothing. SQL Server also supports each
                    // of these options ON.
                    if (val == "ON") throw SqlServerError.NotSupported("SET " + opt + " ON");
                    break;
                case "ROWCOUNT":
                    // SQL Server's SET ROWCOUNT n stops a statement after n rows; here only 0, no
                    // limit, is accepted.
                    if (val != "0") throw SqlServerError.NotSupported("SET ROWCOUNT other than 0");
                    break;
                case "DATEFIRST":
                    // SQL Server's DATEFIRST changes which day the weekday parts of dates count
                    // from; only its default of 7 is accepted here.
                    if (val != "7") throw SqlServerError.NotSupported("SET DATEFIRST other than 7");
                    break;
                case "SHOWPLAN_ALL":
                case "SHOWPLAN_TEXT":
                case "SHOWPLAN_XML":
                case "CONTEXT_INFO":
                    throw SqlServerError.NotSupported("SET " + opt);
                // These options are accepted and ignored, though several change results in SQL
                // Server. XACT_ABORT ON makes a run-time error roll back the transaction and end
                // the batch. IDENTITY_INSERT ON allows explicit identity values. ANSI_NULLS OFF
                // makes = NULL true for NULL. CONCAT_NULL_YIELDS_NULL OFF treats NULL as empty in
                // string +. LANGUAGE changes message language and date names.
                case "ANSI_NULLS":
                case "ANSI_PADDING":
                case "ANSI_WARNINGS":
                case "ANSI_NULL_DFLT_ON":
                case "ANSI_NULL_DFLT_OFF":
                case "ANSI_DEFAULTS":
                case "ARITHABORT":
                case "ARITHIGNORE":
                case "CONCAT_NULL_YIELDS_NULL":
                case "QUOTED_IDENTIFIER":
                case "NUMERIC_ROUNDABORT":
                case "XACT_ABORT":
                case "CURSOR_CLOSE_ON_COMMIT":
                case "TEXTSIZE":
                case "LANGUAGE":
                case "DEADLOCK_PRIORITY":
                case "STATISTICS":
                case "IDENTITY_INSERT":
                case "NOCOUNT_ON":
                case "QUERY_GOVERNOR_COST_LIMIT":
                case "REMOTE_PROC_TRANSACTIONS":
                case "FORCEPLAN":
                    // session options that change nothing PostgreSQL does here
                    break;
                default:
                    throw SqlServerError.NotSupported("SET " + t[1].Text);
            }
            resp.Done(DoneStatus.Final, CurCmd.None, 0);
        }

        // ================================================================ messages

        void RunRaiserror(List<Token> t, TdsResponse resp)
        {
            if (t.Count < 2 || !t[1].IsOp("(")) throw SqlServerError.Syntax("RAISERROR");
            // Anything after the last closing parenthesis is not read, such as WITH NOWAIT, LOG or
            // SETERROR. SQL Server applies those options.
            int close = t.Count - 1;
            while (close > 1 && !t[close].IsOp(")")) close--;
            var args = SplitTop(t, 2, close).Select(p => Evaluate(t, p.start, p.end)).ToList();
            if (args.Count < 3) throw SqlServerError.Syntax("RAISERROR");
            // A message number gives the text "Error <number>" here. SQL Server takes the text for
            // that number from sys.messages and reports an error when it has none.
            string msg = args[0] is int num ? "Error " + num : TdsType.StringOf(args[0]);
            for (int k = 3; k < args.Count; k++)
            {
                int at = msg.IndexOf('%');
                if (at < 0 || at + 1 >= msg.Length) break;
                int endSpec = at + 1;
                while (endSpec < msg.Length && !char.IsLetter(msg[endSpec])) endSpec++;
                // Each argument replaces the next % specification, up to and including its first
                // letter, with its plain text. Width, precision and the type letter are not
                // applied, and %% is not a literal percent sign. For example, 'Row %5d of %s' with
                // 7 and 't' gives 'Row 7 of t', where SQL Server pads the 7 to five places.
                msg = msg.Substring(0, at) + TdsType.StringOf(args[k]) + msg.Substring(Math.Min(msg.Length, endSpec + 1));
            }
            int severity = System.Convert.ToInt32(args[1], CultureInfo.InvariantCulture);
            int state = System.Convert.ToInt32(args[2], CultureInfo.InvariantCulture);
            int number = args[0] is int n2 ? n2 : 50000;
            if (severity <= 10)
            {
                resp.Info(number, msg, (byte)severity, (byte)state);
                return;
            }
            // Severities 19 to 25 are raised here without WITH LOG, which SQL Server requires for
            // them.
            throw new SqlServerError(number, (byte)Math.Min(severity, 25), msg) { State = (byte)state };
        }

        void RunThrow(List<Token> t)
        {
            var args = SplitTop(t, 1, t.Count).Select(p => Evaluate(t, p.start, p.end)).ToList();
            // SQL Server uses THROW without arguments to rethrow the caught error inside a CATCH
            // block; it is refused here.
            if (args.Count != 3) throw SqlServerError.NotSupported("THROW without arguments");
            throw new SqlServerError(System.Convert.ToInt32(args[0], CultureInfo.InvariantCulture), 16, TdsType.StringOf(args[1]))
            {
                State = (byte)System.Convert.ToInt32(args[2], CultureInfo.InvariantCulture),
                AbortsBatch = true
            };
        }

        // ================================================================ DDL and security

        void RunDdl(List<Token> t, TdsResponse resp)
        {
            string verb = t[0].Upper;
            string what = t.Count > 1 ? t[1].Upper : "";
            if ((verb == "CREATE" || verb == "ALTER") && (what == "PROC" || what == "PROCEDURE" || what == "FUNCTION" || what == "TRIGGER" || what == "VIEW" ||
                                                          (what == "OR" && t.Count > 3)))
                throw SqlServerError.NotSupported(verb + " " + what + " (T-SQL modules live as PostgreSQL functions in stubs/SqlServer/databases)");
            if (what == "DATABASE" || what == "CERTIFICATE" || what == "ASSEMBLY" || what == "ENDPOINT" || what == "SERVER")
                throw SqlServerError.NotSupported(verb + " " + what);
            string sql;
            int on = t.FindIndex(x => x.IsWord("ON"));
            if ((verb == "ALTER" || verb == "CREATE") && (what == "LOGIN" || what == "APPLICATION"))
            {
                // ALTER LOGIN x WITH PASSWORD = 'p' [OLD_PASSWORD = 'o'] [UNLOCK]; ALTER APPLICATION ROLE x WITH PASSWORD = 'p';
                // CREATE LOGIN x WITH PASSWORD = 'p'; CREATE APPLICATION ROLE x WITH PASSWORD = 'p' [, DEFAULT_SCHEMA = s]
                int k = what == "APPLICATION" ? 3 : 2;
                if (k >= t.Count || !t[k].IsName) throw SqlServerError.Syntax(what);
                string role = Translator.Ident(t[k].Text);
                int pw = t.FindIndex(x => x.IsWord("PASSWORD"));
                if (pw < 0 || pw + 2 >= t.Count || !t[pw + 1].IsOp("=") || t[pw + 2].Kind != TokKind.Str)
                    throw SqlServerError.NotSupported(verb + " " + what + " without WITH PASSWORD = '...'");
                // Only the first PASSWORD = '...' is read. OLD_PASSWORD, UNLOCK, DEFAULT_SCHEMA
                // and other clauses are not looked at, while SQL Server checks an OLD_PASSWORD
                // against the current password and applies the other clauses.
                sql = (verb == "CREATE" ? "CREATE ROLE " + role + " LOGIN" : "ALTER ROLE " + role) + " PASSWORD " + Translator.Literal(t[pw + 2].Text);
                if (verb == "CREATE" && what == "APPLICATION")
                {
                    // an application role is a login role of PostgreSQL (sp_setapprole logs in as it), marked as the role of this database
                    string database = PgDatabaseName(Database);
                    sql += "; COMMENT ON ROLE " + role + " IS " + Translator.Literal(SystemViews.ApplicationRoleComment + database) +
                           "; GRANT CONNECT ON DATABASE " + Translator.Ident(database) + " TO " + role;
                }
                if (verb == "CREATE")
                {
                    try
                    {
                        RunPg(sql);
                    }
                    catch (PostgresException e) when (e.SqlState == "42710")
                    {
                        throw what == "LOGIN"
                            ? new SqlServerError(15025, 16, $"The server principal '{t[k].Text}' already exists.")
                            : new SqlServerError(15023, 16, $"User, group, or role '{t[k].Text}' already exists in the current database.");
                    }
                    resp.Done(DoneStatus.Final, CurCmd.None, 0);
                    return;
                }
            }
            else if (verb == "DROP" && what == "LOGIN" && t.Count == 3)
            {
                DropLogin(t[2].Text);
                Catalog.Clear();
                resp.Done(DoneStatus.Final, CurCmd.None, 0);
                return;
            }
            else if (verb == "GRANT" && on > 1 && on + 4 < t.Count && t[on + 1].IsWord("SCHEMA") && t[on + 2].IsOp("::"))
                sql = SchemaGrant(t, on);
            else if (verb == "ALTER" && what == "ROLE" && t.Count == 6 && t[4].IsWord("MEMBER") && (t[3].IsWord("ADD") || t[3].IsWord("DROP")))
                sql = (t[3].IsWord("ADD") ? "GRANT " : "REVOKE ") + Translator.Ident(t[2].Text) + (t[3].IsWord("ADD") ? " TO " : " FROM ") + Translator.Ident(t[5].Text);
            else if ((verb == "GRANT" || verb == "REVOKE") && what == "CONNECT" && t.Count == 4 && (t[2].IsWord("TO") || t[2].IsWord("FROM")))
                sql = verb + " CONNECT ON DATABASE " + Translator.Ident(PgDatabaseName(Database)) + (verb == "GRANT" ? " TO " : " FROM ") + Translator.Ident(t[3].Text);
            else if (what == "USER" && t.Count >= 3 && (verb == "CREATE" || verb == "DROP"))
                // a database user of a login: in PostgreSQL the login's right to connect to the catalog's database
                sql = (verb == "CREATE" ? "GRANT CONNECT ON DATABASE " : "REVOKE CONNECT ON DATABASE ") + Translator.Ident(PgDatabaseName(Database)) +
                      (verb == "CREATE" ? " TO " : " FROM ") + Translator.Ident(t.Count >= 6 && t[3].IsWord("FOR") && t[4].IsWord("LOGIN") ? t[5].Text : t[2].Text);
            else if (what == "USER" || what == "ROLE" || what == "SCHEMA" && verb != "CREATE" || what == "LOGIN")
                throw SqlServerError.NotSupported(verb + " " + what);
            else if (verb == "CREATE" && (what == "TABLE" || what == "INDEX" || what == "UNIQUE" || what == "NONCLUSTERED" || what == "CLUSTERED" || what == "SCHEMA") ||
                     verb == "DROP" && (what == "TABLE" || what == "INDEX") || verb == "ALTER" && what == "TABLE")
                sql = new Translator(this).Translate(t).Sql;
            else
                throw SqlServerError.NotSupported(verb + " " + what);
            RunPg(sql);
            Catalog.Clear();
            resp.Done(DoneStatus.Final, CurCmd.None, 0);
        }

        /// <summary>
        /// GRANT SELECT, INSERT, UPDATE, DELETE, EXECUTE ON SCHEMA::s TO p, ...: in SQL Server the rights on every object of the
        /// schema, those made later too. PostgreSQL: usage of the schema, the rights on its tables (and the sequences of their
        /// identity columns) and functions, and the same as default privileges for what the granting login makes there later.
        /// </summary>
        string SchemaGrant(List<Token> t, int on)
        {
            var tableRights = new List<string>();
            bool execute = false;
            foreach (var (s, e) in SplitTop(t, 1, on))
            {
                string right = e == s + 1 ? t[s].Upper : "";
                if (right == "SELECT" || right == "INSERT" || right == "UPDATE" || right == "DELETE") tableRights.Add(right);
                else if (right == "EXECUTE" || right == "EXEC") execute = true;
                else throw SqlServerError.NotSupported("GRANT " + string.Join(" ", t.GetRange(s, e - s)) + " ON SCHEMA");
            }
            int k = on + 3;
            if (!t[k].IsName || !t[k + 1].IsWord("TO")) throw SqlServerError.Syntax(t[k + 1].Text);
            // the schema brabenia is dbo
            string schema = t[k].Text.Equals("brabenia", StringComparison.OrdinalIgnoreCase) ? "dbo" : Translator.Ident(t[k].Text);
            var grantees = SplitTop(t, k + 2, t.Count).Select(p =>
            {
                if (p.end != p.start + 1 || !t[p.start].IsName) throw SqlServerError.NotSupported("GRANT ... TO " + string.Join(" ", t.GetRange(p.start, p.end - p.start)));
                return Translator.Ident(t[p.start].Text);
            }).ToList();
            if (grantees.Count == 0) throw SqlServerError.Syntax("TO");
            string to = " TO " + string.Join(", ", grantees);
            var sql = new List<string> { "GRANT USAGE ON SCHEMA " + schema + to };
            void Both(string rights, string objects) =>
                sql.Add("GRANT " + rights + " ON ALL " + objects + " IN SCHEMA " + schema + to + "; " +
                        "ALTER DEFAULT PRIVILEGES IN SCHEMA " + schema + " GRANT " + rights + " ON " + objects + to);
            if (tableRights.Count > 0)
            {
                Both(string.Join(", ", tableRights), "TABLES");
                Both("USAGE, SELECT", "SEQUENCES");
            }
            if (execute) Both("EXECUTE", "FUNCTIONS");
            return string.Join("; ", sql);
        }

        /// <summary>
        /// DROP LOGIN x. SQL Server leaves the login's database users behind; PostgreSQL drops a role only when nothing depends
        /// on it. So in every database where the role holds rights or owns objects, its objects go to the login that drops it
        /// (REASSIGN OWNED: nothing is dropped) and its rights are revoked (DROP OWNED), its rights on the databases with them.
        /// A login that owns a database is refused, as in SQL Server.
        /// </summary>
        void DropLogin(string login)
        {
            string role = login.ToLowerInvariant(), ident = Translator.Ident(role);
            using (var cmd = new NpgsqlCommand("SELECT EXISTS (SELECT 1 FROM pg_database WHERE datdba = r.oid) FROM pg_roles r WHERE r.rolname = @r", _pg, _tx))
            {
                cmd.Parameters.AddWithValue("r", role);
                object ownsDatabase = cmd.ExecuteScalar();
                if (ownsDatabase == null)
                    throw new SqlServerError(15151, 16, $"Cannot drop the login '{login}', because it does not exist or you do not have permission.");
                if ((bool)ownsDatabase)
                    throw new SqlServerError(15174, 16, $"Login '{login}' owns one or more database(s). Change the owner of the database(s) before dropping the login.");
            }
            // the databases where it holds rights or owns objects ('': rights on the databases themselves)
            var databases = new List<string>();
            using (var cmd = new NpgsqlCommand("SELECT DISTINCT coalesce(d.datname, '')::text FROM pg_shdepend s LEFT JOIN pg_database d ON d.oid = s.dbid " +
                                               "WHERE s.refclassid = 'pg_authid'::regclass AND s.refobjid = (SELECT oid FROM pg_roles WHERE rolname = @r)", _pg, _tx))
            {
                cmd.Parameters.AddWithValue("r", role);
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) databases.Add(r.GetString(0));
            }
            if (databases.Count == 0)
            {
                RunPg("DROP ROLE " + ident);
                return;
            }
            // REASSIGN and DROP OWNED need the role's privileges: a login with CREATEROLE takes membership in it for the while
            Exec("GRANT " + ident + " TO CURRENT_USER");
            const string clear = "REASSIGN OWNED BY {0} TO CURRENT_USER; DROP OWNED BY {0}";
            try
            {
                foreach (string database in databases.Select(d => d.Length == 0 ? PgDatabaseName(Database) : d).Distinct())
                {
                    if (database == PgDatabaseName(Database)) Exec(string.Format(clear, ident));
                    else
                        using (var c = OpenAsSession(database))
                        using (var cmd = new NpgsqlCommand(string.Format(clear, ident), c))
                            cmd.ExecuteNonQuery();
                }
                RunPg("DROP ROLE " + ident);
            }
            catch (Exception)
            {
                try { Exec("REVOKE " + ident + " FROM CURRENT_USER"); } catch (PostgresException) { }
                throw;
            }
        }
    }
}

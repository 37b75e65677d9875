// Stand-in for SQL Server (stubs/SqlServer): translates one T-SQL statement into PostgreSQL.
//
// Conventions shared with the database scripts (stubs/SqlServer/databases/):
// - One PostgreSQL database per SQL Server catalog (Initial Catalog / database of LOGIN7 / USE), named in
//   lower case: timecard, eau_timecard, timecoll (and master, which start-postgres.sh creates). Each has
//   the schema dbo; the stand-in connects with search_path "dbo, public".
// - CREATE DATABASE x makes that database as create.sh does (owned by the login, schema dbo, the domains
//   tinyint and datetime) and lays out a catalog that has scripts here (databases/x.tables.sql and x.sql,
//   copied beside the stand-in) from them: T-SQL modules live as PostgreSQL functions, so a T-SQL create
//   script (the product's TIMECARD_Create.sql) can't bring them; it brings the logins, users and rights.
//   DROP DATABASE, ALTER DATABASE ... SET SINGLE_USER / MULTI_USER (connection limit 1 / none) / OFFLINE /
//   ONLINE [WITH ROLLBACK IMMEDIATE] work on the databases (Engine/Databases.cs, Engine/Backup.cs).
// - Identifiers: [bracketed] and bare T-SQL names are emitted unquoted, so PostgreSQL folds them to lower
//   case (T-SQL is case-insensitive; create the schema unquoted). A name that is a reserved word in
//   PostgreSQL ([From], [User], [Order], [End] ...) or that is no plain identifier is emitted in lower
//   case in double quotes ("from"): create such columns quoted in lower case.
//   db.schema.object drops the database part when it names the current catalog; #temp -> pg_temp.temp.
//   The schema brabenia is dbo. The system views that the code reads (sys.databases ...) are subqueries over
//   PostgreSQL's catalogs (SystemViews.cs), also under another catalog's name ([master].[sys].[syslogins]).
// - Column aliases of the statement's own select list (AS [Name], AS Name, AS 'Name') are emitted quoted
//   with their original case, so result metadata keeps the case that EF and the code expect. Aliases
//   inside subqueries and derived tables, and table aliases, fold to lower case like every other name.
//   An unaliased plain column reference there keeps the spelling of the query too (SELECT [Id] -> id AS
//   "Id": EF reads the generated key back by that name); other result columns without an alias (SELECT *,
//   expressions) come back as PostgreSQL names them.
// - Stored procedures are PostgreSQL functions dbo.<lower-case name>, called with named notation
//   (param => value, names lower-cased without @). A procedure with output parameters is a function whose
//   OUT (or INOUT) parameters are exactly those output parameters: the stand-in sends the single row's
//   values back as RETURNVALUE tokens. A procedure that returns rows is a function RETURNS TABLE(...) or
//   RETURNS SETOF ...; its rows go back as a result set (so does the value of a function returning one
//   scalar, as a one-row result set). The return status is always 0. PostgreSQL procedures (CALL) work
//   the same way.
// - Table-valued and scalar functions are PostgreSQL functions of the same lower-cased names, called
//   positionally; each argument is cast to the declared parameter type.
// - Column types going back: boolean -> bit, smallint -> smallint, integer -> int, bigint, real, double
//   precision -> float, numeric(p,s) -> decimal(p,s), money, date, time -> time(7), timestamp ->
//   datetime2(7), timestamptz -> datetimeoffset(7), varchar(n) -> nvarchar(n), text -> nvarchar(max),
//   char(n) -> nchar(n), bytea -> varbinary(max), uuid -> uniqueidentifier. A table or view column declared
//   with a domain named tinyint, datetime, smalldatetime, smallmoney or money goes back as that type (EF
//   reads a tinyint only as byte): CREATE DOMAIN tinyint AS smallint, CREATE DOMAIN datetime AS timestamp(3).
//   So do expressions that keep such a column's type (MAX, MIN, ISNULL, CASE, derived tables, UNION branches,
//   CAST(... AS tinyint)): the translator infers them (TypeInference.cs).
// - bit columns are boolean. Integer literals 0 and 1 compared with, assigned to or inserted into a column
//   are sent as untyped literals ('1'), which PostgreSQL reads as the column's type, so [Flag] = 1 works
//   on a boolean as on an integer column.
// - String parameters go untyped, so PostgreSQL reads them as the type of what they meet (as T-SQL
//   converts nvarchar implicitly). LIKE becomes ILIKE (T-SQL compares case-insensitively); plain = follows
//   the column's collation.
// - sys.sp_set_session_context keeps its values per connection and writes each into the PostgreSQL
//   setting session_context.<key in lower case> (characters other than a-z, 0-9 and _ as _xHH_), so the
//   databases' functions read it with current_setting('session_context.tcusername', true);
//   SESSION_CONTEXT(N'key') reads the same setting (NULL when unset or empty).
// - Logins: the stand-in authenticates by connecting to PostgreSQL as the role named like the login in
//   lower case (BrabeniaAgent -> brabeniaagent) with the LOGIN7 password; a refusal answers "Login failed
//   for user '<name>'." (18456). EXECUTE AS USER = 'x' becomes SET ROLE x, REVERT becomes RESET ROLE;
//   sp_setapprole reconnects the session as the application role's PostgreSQL role with its password.
//   CREATE/ALTER/DROP LOGIN and CREATE/ALTER APPLICATION ROLE ... WITH PASSWORD act on those roles (an
//   application role is a login role marked by its comment as the role of its database, dropped with it;
//   DROP LOGIN first hands what the role owns in any database to the dropping login and revokes its rights
//   there: REASSIGN OWNED, DROP OWNED); ALTER ROLE r ADD/DROP MEMBER m grants/revokes role r; CREATE/DROP
//   USER and GRANT/REVOKE CONNECT grant/revoke CONNECT on the catalog's database; GRANT SELECT, INSERT,
//   UPDATE, DELETE, EXECUTE ON SCHEMA::s grants them on the schema's tables, sequences and functions, and
//   as default privileges on those the granting login makes later.
// - A session (spid) is known to PostgreSQL by the application_name "sqlserver-standin <spid> <process id>"
//   of its connection: master..sysprocesses lists this process's sessions with the oid of their database
//   (dbid, as DB_ID()), and KILL ends the session's connection (pg_terminate_backend: another login's
//   session needs pg_signal_backend, as create.sh grants sa); a killed session taken again from the
//   client's pool opens anew.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using SqlServerStandIn.Tds;

namespace SqlServerStandIn.TSql
{
    /// <summary>What the translator asks of the session: variables, system values, catalog facts.</summary>
    interface ITranslatorHost
    {
        /// <summary>The current catalog as the client named it.</summary>
        string Database { get; }
        /// <summary>Binds a variable or parameter (@name) and returns its placeholder.</summary>
        string BindVariable(string name);
        TdsType VariableType(string name);
        /// <summary>The PostgreSQL table behind a table variable, or null.</summary>
        string TableVariable(string name);
        string BindValue(object value, TdsType type);
        /// <summary>@@ROWCOUNT, @@VERSION ... as SQL text.</summary>
        string SystemVariable(string name);
        /// <summary>SERVERPROPERTY, DB_NAME, SCOPE_IDENTITY ... as SQL text; null when the name is no such function.</summary>
        string SystemFunction(string upperName, List<string> args, List<List<Node>> rawArgs);
        /// <summary>Declared input parameter types of a function (schema and name in lower case), or null.</summary>
        IList<string> FunctionArgumentTypes(string schema, string name, int argCount);
        /// <summary>The domain a column of a table (as emitted: dbo.person) is declared with (tinyint, datetime ...), or null.</summary>
        string ColumnDomain(string table, string column);
    }

    /// <summary>A token or a parenthesized group of nodes.</summary>
    sealed class Node
    {
        public Token Tok;
        public List<Node> Items;
        public bool IsGroup => Items != null;
        public bool IsWord(string w) => Tok != null && Tok.IsWord(w);
        public bool IsOp(string o) => Tok != null && Tok.IsOp(o);
        public override string ToString() => IsGroup ? "(" + string.Join(" ", Items) + ")" : Tok.ToString();

        public static List<Node> Build(IList<Token> tokens, int start, int end)
        {
            var stack = new Stack<List<Node>>();
            var cur = new List<Node>();
            for (int i = start; i < end; i++)
            {
                var t = tokens[i];
                if (t.Kind == TokKind.End) break;
                if (t.IsOp("("))
                {
                    stack.Push(cur);
                    cur = new List<Node>();
                }
                else if (t.IsOp(")"))
                {
                    if (stack.Count == 0) throw SqlServerError.Syntax(")");
                    var g = new Node { Items = cur };
                    cur = stack.Pop();
                    cur.Add(g);
                }
                else cur.Add(new Node { Tok = t });
            }
            if (stack.Count > 0) throw SqlServerError.Syntax("(");
            return cur;
        }
    }

    sealed class Translation
    {
        public string Sql;
        /// <summary>SELECT, INSERT, UPDATE, DELETE or the first word.</summary>
        public string Verb;
        /// <summary>Target table of an INSERT (as emitted), for the identity value.</summary>
        public string InsertTable;
        public bool HasReturning;
        /// <summary>Uses the stand-in's helper functions (pg_temp.tsql_*).</summary>
        public bool NeedsHelpers;
        /// <summary>Of a query: per result column, the SQL Server type that PostgreSQL can't report (tinyint, datetime ...) or null.</summary>
        public List<string> ResultTypes = new List<string>();
    }

    sealed partial class Translator
    {
        readonly ITranslatorHost _host;
        bool _needsHelpers;

        // T-SQL reserved words (emitted as keywords, never as names).
        static readonly HashSet<string> TsqlKeywords = Set(
            "ADD ALL ALTER AND ANY AS ASC AUTHORIZATION BACKUP BEGIN BETWEEN BREAK BROWSE BULK BY CASCADE CASE CHECK CHECKPOINT " +
            "CLOSE CLUSTERED COALESCE COLLATE COLUMN COMMIT COMPUTE CONSTRAINT CONTAINS CONTINUE CONVERT CREATE CROSS CURRENT " +
            "CURRENT_DATE CURRENT_TIME CURRENT_TIMESTAMP CURRENT_USER CURSOR DATABASE DBCC DEALLOCATE DECLARE DEFAULT DELETE DENY " +
            "DESC DISTINCT DISTRIBUTED DOUBLE DROP ELSE END ERRLVL ESCAPE EXCEPT EXEC EXECUTE EXISTS EXIT EXTERNAL FETCH FILE " +
            "FILLFACTOR FOR FOREIGN FREETEXT FROM FULL FUNCTION GOTO GRANT GROUP HAVING HOLDLOCK IDENTITY IDENTITY_INSERT " +
            "IDENTITYCOL IF IN INDEX INNER INSERT INTERSECT INTO IS JOIN KEY KILL LEFT LIKE LINENO MERGE NATIONAL NOCHECK " +
            "NONCLUSTERED NOT NULL NULLIF OF OFF OFFSETS ON OPEN OPTION OR ORDER OUTER OVER PERCENT PIVOT PLAN PRIMARY PRINT " +
            "PROC PROCEDURE PUBLIC RAISERROR READ REFERENCES REPLICATION RESTORE RESTRICT RETURN REVERT REVOKE RIGHT ROLLBACK " +
            "ROWCOUNT ROWGUIDCOL RULE SAVE SCHEMA SELECT SESSION_USER SET SETUSER SHUTDOWN SOME STATISTICS SYSTEM_USER TABLE " +
            "TABLESAMPLE TEXTSIZE THEN TO TOP TRAN TRANSACTION TRIGGER TRUNCATE UNION UNIQUE UNPIVOT UPDATE USE USER VALUES " +
            "VARYING VIEW WAITFOR WHEN WHERE WHILE WITH " +
            // not reserved in T-SQL, but keywords where they stand in what EF and the code send
            "OFFSET ROWS ROW NEXT ONLY FIRST APPLY OUTPUT TIES NULLS LAST");

        // PostgreSQL reserved words that T-SQL lets stand as names.
        static readonly HashSet<string> PgReserved = Set(
            "ALL ANALYSE ANALYZE AND ANY ARRAY AS ASC ASYMMETRIC BOTH CASE CAST CHECK COLLATE COLUMN CONSTRAINT CREATE " +
            "CURRENT_CATALOG CURRENT_DATE CURRENT_ROLE CURRENT_TIME CURRENT_TIMESTAMP CURRENT_USER DEFAULT DEFERRABLE DESC " +
            "DISTINCT DO ELSE END EXCEPT FALSE FETCH FOR FOREIGN FROM GRANT GROUP HAVING IN INITIALLY INTERSECT INTO LATERAL " +
            "LEADING LIMIT LOCALTIME LOCALTIMESTAMP NOT NULL OFFSET ON ONLY OR ORDER PLACING PRIMARY REFERENCES RETURNING " +
            "SELECT SESSION_USER SOME SYMMETRIC TABLE THEN TO TRAILING TRUE UNION UNIQUE USER USING VARIADIC WHEN WHERE " +
            "WINDOW WITH AUTHORIZATION BINARY COLLATION CONCURRENTLY CROSS CURRENT_SCHEMA FREEZE FULL ILIKE INNER IS " +
            "ISNULL JOIN LEFT LIKE NATURAL NOTNULL OUTER OVERLAPS RIGHT SIMILAR TABLESAMPLE VERBOSE");

        // Keywords that may be followed by a parenthesized group without being a function call.
        static readonly HashSet<string> GroupKeywords = Set(
            "IN EXISTS VALUES AS OVER ON AND OR NOT WHERE WHEN THEN ELSE SELECT FROM JOIN HAVING BY IS ALL ANY SOME " +
            "RETURN INTO WITH OPTION TOP SET APPLY UNION EXCEPT INTERSECT DISTINCT TABLE KEY CHECK UNIQUE REFERENCES " +
            "DEFAULT OUTPUT EXEC EXECUTE PRIMARY FOREIGN BETWEEN LIKE ESCAPE CASE OFFSET FETCH IDENTITY NEXT FIRST ROWS ROW PERCENT " +
            "ORDER GROUP USING");

        static readonly HashSet<string> ClauseEnd = Set(
            "FROM INTO WHERE GROUP HAVING ORDER UNION EXCEPT INTERSECT OPTION FOR OFFSET");

        static readonly HashSet<string> TableHints = Set(
            "NOLOCK READUNCOMMITTED UPDLOCK ROWLOCK HOLDLOCK READPAST TABLOCK TABLOCKX PAGLOCK XLOCK NOWAIT INDEX " +
            "SERIALIZABLE READCOMMITTED REPEATABLEREAD FORCESEEK FORCESCAN NOEXPAND READCOMMITTEDLOCK SNAPSHOT");

        static readonly HashSet<string> StringFunctions = Set(
            "LTRIM RTRIM TRIM SUBSTRING LEFT RIGHT UPPER LOWER REPLACE CONCAT CONCAT_WS CHAR NCHAR SPACE REPLICATE REVERSE " +
            "STUFF QUOTENAME STR FORMAT DATENAME STRING_AGG");

        static HashSet<string> Set(string words) =>
            new HashSet<string>(words.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), StringComparer.OrdinalIgnoreCase);

        public Translator(ITranslatorHost host)
        {
            _host = host;
        }

        // ================================================================ entry points

        public Translation Translate(IList<Token> tokens) => Translate(tokens, 0, tokens.Count);

        public Translation Translate(IList<Token> tokens, int start, int end)
        {
            _needsHelpers = false;
            var items = Node.Build(tokens, start, end);
            var result = new Translation();
            result.Verb = items.Count > 0 && items[0].Tok != null && items[0].Tok.Kind == TokKind.Word ? items[0].Tok.Upper : "";
            if (result.Verb == "WITH")
            {
                var main = items.FirstOrDefault(n => n.IsWord("SELECT") || n.IsWord("INSERT") || n.IsWord("UPDATE") || n.IsWord("DELETE"));
                if (main != null) result.Verb = main.Tok.Upper;
            }

            string returning = null, outputInto = null;
            if (result.Verb == "INSERT" || result.Verb == "UPDATE" || result.Verb == "DELETE")
                ExtractOutput(items, result.Verb, out returning, out outputInto);

            var scope = new Scope { TopLevel = true };
            string sql = TranslateList(items, scope);
            if (result.Verb == "INSERT")
                result.InsertTable = InsertTarget(items);
            if (returning != null)
            {
                sql += " RETURNING " + returning;
                result.HasReturning = true;
                if (outputInto != null)
                {
                    sql = "WITH tsql_output AS (" + sql + ") INSERT INTO " + outputInto + " SELECT * FROM tsql_output";
                    result.HasReturning = false;
                    result.InsertTable = null;
                }
            }
            result.Sql = sql;
            result.NeedsHelpers = _needsHelpers;
            if (result.Verb == "SELECT") result.ResultTypes = ResultTypes(items);
            return result;
        }

        /// <summary>Translates an expression (IF conditions, SET @x = ..., procedure arguments).</summary>
        public string TranslateExpression(IList<Token> tokens, int start, int end, out bool needsHelpers)
        {
            _needsHelpers = false;
            var s = TranslateList(Node.Build(tokens, start, end), new Scope());
            needsHelpers = _needsHelpers;
            return s;
        }

        /// <summary>Translates a column definition list "( name type ..., ... )" of DECLARE @t TABLE / CREATE TABLE.</summary>
        public string TranslateColumnDefinitions(IList<Token> tokens, int start, int end)
        {
            _needsHelpers = false;
            var items = Node.Build(tokens, start, end);
            if (items.Count != 1 || !items[0].IsGroup) throw SqlServerError.Syntax("TABLE");
            return "(" + TranslateList(items[0].Items, new Scope { DdlColumns = true }) + ")";
        }

        /// <summary>Maps a T-SQL type (as tokens: name and optional (args)) to PostgreSQL.</summary>
        public static string MapTypeName(string name, IList<string> args, bool inCast)
        {
            string n = name.ToLowerInvariant();
            string a0 = args != null && args.Count > 0 ? args[0].Trim() : null;
            bool max = a0 != null && a0.Equals("max", StringComparison.OrdinalIgnoreCase);
            switch (n)
            {
                case "bit": return "boolean";
                // The range is smallint's, so CAST(300 AS tinyint) or -1 is accepted here, where
                // SQL Server's tinyint takes only 0 to 255 and raises an overflow.
                case "tinyint": return "smallint";
                case "smallint": return "smallint";
                case "int":
                case "integer": return "integer";
                case "bigint": return "bigint";
                case "real": return "real";
                case "float":
                    return a0 != null && int.TryParse(a0, out int fp) && fp <= 24 ? "real" : "double precision";
                case "decimal":
                case "numeric":
                case "dec":
                    if (args == null || args.Count == 0) return "numeric(18,0)";
                    return "numeric(" + string.Join(",", args) + ")";
                case "money": return "numeric(19,4)";
                case "smallmoney": return "numeric(10,4)";
                // PostgreSQL keeps whole milliseconds, while SQL Server's datetime rounds them to
                // steps of about 3 ms, so .005 seconds stays .005 here but not there.
                case "datetime": return "timestamp(3)";
                case "smalldatetime": return "timestamp(0)";
                case "datetime2":
                    // SQL Server allows 7 fractional digits (100 ns) and PostgreSQL at most 6, so
                    // datetime2(7) becomes timestamp(6), bare datetime2 gets PostgreSQL's default
                    // of 6, and time(7) below is cut the same way.
                    return a0 != null && int.TryParse(a0, out int dp) ? $"timestamp({Math.Min(dp, 6)})" : "timestamp";
                case "date": return "date";
                case "time":
                    return a0 != null && int.TryParse(a0, out int tp) ? $"time({Math.Min(tp, 6)})" : "time";
                // timestamptz stores an instant, not its offset: a value given at +02:00 comes
                // back in the session's time zone, where SQL Server keeps the +02:00.
                case "datetimeoffset": return "timestamptz";
                case "char":
                case "nchar":
                case "character":
                    return a0 == null ? "char(1)" : max ? "text" : $"char({a0})";
                case "varchar":
                case "nvarchar":
                    return a0 == null ? (inCast ? "varchar(30)" : "varchar(1)") : max ? "text" : $"varchar({a0})";
                case "text":
                case "ntext":
                case "sysname":
                case "sql_variant":
                    // sql_variant keeps no base type here: whatever is stored in it is text and
                    // comes back as a string.
                    return n == "sysname" ? "varchar(128)" : "text";
                case "binary":
                case "varbinary":
                case "image":
                case "rowversion":
                case "timestamp":
                    return "bytea";
                // uuid sorts byte by byte from the first byte, unlike SQL Server, which compares a
                // uniqueidentifier's last group of bytes first, so ORDER BY on such a column can
                // give another order.
                case "uniqueidentifier": return "uuid";
                case "xml": return "xml";
                default:
                    throw new SqlServerError(2715, 16, $"Column, parameter, or variable: Cannot find data type {name}.");
            }
        }

        // ================================================================ OUTPUT -> RETURNING

        void ExtractOutput(List<Node> items, string verb, out string returning, out string into)
        {
            returning = null;
            into = null;
            int i = items.FindIndex(n => n.IsWord("OUTPUT"));
            if (i < 0) return;
            int j = i + 1;
            while (j < items.Count && !(items[j].IsWord("INTO") || items[j].IsWord("VALUES") || items[j].IsWord("SELECT") ||
                                        items[j].IsWord("DEFAULT") || items[j].IsWord("FROM") || items[j].IsWord("WHERE") ||
                                        items[j].IsWord("EXEC") || items[j].IsWord("EXECUTE")))
                j++;
            var cols = items.GetRange(i + 1, j - i - 1);
            int end = j;
            if (j < items.Count && items[j].IsWord("INTO"))
            {
                int k = j + 1;
                var target = new List<Node>();
                while (k < items.Count && (target.Count == 0 || items[k].IsOp(".") || items[k - 1].IsOp(".")) && !items[k].IsGroup)
                    target.Add(items[k++]);
                string targetSql = TranslateList(target, new Scope());
                if (k < items.Count && items[k].IsGroup && !(k + 1 < items.Count && false))
                {
                    // column list of the target, unless it is the VALUES list
                    if (!(k > 0 && items[k - 1].IsWord("VALUES")))
                    {
                        targetSql += " (" + TranslateList(items[k].Items, new Scope()) + ")";
                        k++;
                    }
                }
                into = targetSql;
                end = k;
            }
            // drop inserted./deleted. prefixes
            var cleaned = new List<Node>();
            for (int k = 0; k < cols.Count; k++)
            {
                var n = cols[k];
                if ((n.IsWord("inserted") || n.IsWord("deleted")) && k + 1 < cols.Count && cols[k + 1].IsOp("."))
                {
                    // SQL Server's deleted.x in an UPDATE gives the old value, but the bare column
                    // names of RETURNING name the updated row, so this is refused instead of
                    // giving new values.
                    if (n.IsWord("deleted") && verb == "UPDATE")
                        throw SqlServerError.NotSupported("OUTPUT deleted.* in an UPDATE");
                    k++;
                    continue;
                }
                cleaned.Add(n);
            }
            returning = TranslateList(cleaned, new Scope { TopLevel = true, InSelectList = true, AtSelectItemStart = true });
            items.RemoveRange(i, end - i);
        }

        string InsertTarget(List<Node> items)
        {
            int i = 1;
            if (i < items.Count && items[i].IsWord("INTO")) i++;
            var parts = new List<Node>();
            while (i < items.Count && !items[i].IsGroup && (parts.Count == 0 || items[i].IsOp(".") || items[i - 1].IsOp(".")))
                parts.Add(items[i++]);
            if (parts.Count == 0) return null;
            return TranslateList(parts, new Scope());
        }

        // ================================================================ lists

        sealed class Scope
        {
            public bool TopLevel;
            public bool InSelectList;
            public bool InOrderBy;
            public string PendingLimit;
            public int SelectStart = -1;
            public bool OrderItemDesc;
            public bool OrderItemOpen;
            public readonly HashSet<string> Aliases = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public bool DdlColumns;
            public bool ValuesList;
            public bool AtSelectItemStart;
        }

        readonly Stack<List<Node>> _lists = new Stack<List<Node>>();

        string TranslateList(List<Node> items, Scope scope)
        {
            _lists.Push(items);
            try { return TranslateListCore(items, scope); }
            finally { _lists.Pop(); }
        }

        string TranslateListCore(List<Node> items, Scope scope)
        {
            var concat = ConcatOperators(items);
            var outp = new List<string>();
            int n = items.Count;
            for (int i = 0; i < n; i++)
            {
                var node = items[i];
                bool itemStart = scope.AtSelectItemStart;
                scope.AtSelectItemStart = false;
                if (node.IsGroup)
                {
                    var prev = i > 0 ? items[i - 1] : null;
                    // table hints: WITH (NOLOCK), (NOLOCK)
                    if (IsHintGroup(node))
                    {
                        // Table hints such as WITH (NOLOCK) or (UPDLOCK, ROWLOCK) are dropped
                        // along with WITH, so, unlike in SQL Server, they take no lock and change
                        // no isolation level.
                        if (prev != null && prev.IsWord("WITH")) outp.RemoveAt(outp.Count - 1);
                        continue;
                    }
                    var inner = new Scope
                    {
                        ValuesList = prev != null && (prev.IsWord("VALUES") || prev.IsWord("IN")),
                        DdlColumns = scope.DdlColumns
                    };
                    if (prev != null && prev.IsOp(",") && scope.ValuesList) inner.ValuesList = true;
                    outp.Add("(" + TranslateList(node.Items, inner) + ")");
                    if (scope.InOrderBy) scope.OrderItemOpen = true;
                    continue;
                }
                var t = node.Tok;
                switch (t.Kind)
                {
                    case TokKind.Str:
                        outp.Add(Literal(t.Text));
                        MarkOrderItem(scope);
                        continue;
                    case TokKind.Bin:
                        outp.Add(t.Text.Length == 0 ? "''::bytea" : "'\\x" + (t.Text.Length % 2 == 1 ? "0" : "") + t.Text + "'::bytea");
                        MarkOrderItem(scope);
                        continue;
                    case TokKind.Num:
                        outp.Add(QuoteBitLiteral(items, i, scope) ? "'" + t.Text + "'" : t.Text);
                        MarkOrderItem(scope);
                        continue;
                    case TokKind.Var:
                        {
                            var tv = _host.TableVariable(t.Text);
                            outp.Add(tv ?? _host.BindVariable(t.Text));
                            MarkOrderItem(scope);
                            continue;
                        }
                    case TokKind.SysVar:
                        outp.Add(_host.SystemVariable(t.Text));
                        MarkOrderItem(scope);
                        continue;
                    case TokKind.Op:
                        i = TranslateOperator(items, i, scope, outp, concat);
                        continue;
                }
                // words and quoted identifiers
                if (t.Kind == TokKind.Word && TsqlKeywords.Contains(t.Text) &&
                    !(i + 1 < n && items[i + 1].IsGroup && !GroupKeywords.Contains(t.Text)) &&
                    !(i + 1 < n && items[i + 1].IsOp(".")) && !(i > 0 && items[i - 1].IsOp(".")))
                {
                    i = TranslateKeyword(items, i, scope, outp);
                    continue;
                }
                i = TranslateName(items, i, scope, outp, itemStart);
            }
            CloseOrderItem(scope, outp);
            FlushLimit(scope, outp, false);
            return string.Join(" ", outp);
        }

        void MarkOrderItem(Scope scope)
        {
            if (scope.InOrderBy) scope.OrderItemOpen = true;
        }

        void CloseOrderItem(Scope scope, List<string> outp)
        {
            if (scope.InOrderBy && scope.OrderItemOpen)
            {
                outp.Add(scope.OrderItemDesc ? "NULLS LAST" : "NULLS FIRST");
                scope.OrderItemOpen = false;
                scope.OrderItemDesc = false;
            }
        }

        void FlushLimit(Scope scope, List<string> outp, bool beforeSetOperator)
        {
            if (scope.PendingLimit == null) return;
            if (beforeSetOperator && scope.SelectStart >= 0)
            {
                outp.Insert(scope.SelectStart, "(");
                outp.Add("LIMIT " + scope.PendingLimit + ")");
            }
            else outp.Add("LIMIT " + scope.PendingLimit);
            scope.PendingLimit = null;
        }

        static bool IsHintGroup(Node g)
        {
            if (g.Items.Count == 0) return false;
            var f = g.Items[0];
            return f.Tok != null && f.Tok.Kind == TokKind.Word && TableHints.Contains(f.Tok.Text) &&
                   g.Items.All(x => x.IsGroup || x.IsOp(",") || (x.Tok.Kind == TokKind.Word && TableHints.Contains(x.Tok.Text)) || x.Tok.Kind == TokKind.QIdent);
        }

        // ---------------------------------------------------------------- operators

        static readonly HashSet<string> Comparisons = new HashSet<string> { "=", "<>", "!=" };

        int TranslateOperator(List<Node> items, int i, Scope scope, List<string> outp, HashSet<int> concat)
        {
            var t = items[i].Tok;
            switch (t.Text)
            {
                case "+":
                    outp.Add(concat.Contains(i) ? "||" : "+");
                    break;
                case "^": outp.Add("#"); break;
                case "!<": outp.Add(">="); break;
                case "!>": outp.Add("<="); break;
                case ",":
                    CloseOrderItem(scope, outp);
                    outp.Add(",");
                    if (scope.InSelectList) scope.AtSelectItemStart = true;
                    break;
                case ";":
                    break;
                // SQL Server accepts SET @x += 1 and col += 1; here these are refused with a
                // not-supported error.
                case "+=":
                case "-=":
                case "*=":
                case "/=":
                    throw SqlServerError.NotSupported("Compound assignment " + t.Text);
                default:
                    outp.Add(t.Text);
                    break;
            }
            return i;
        }

        /// <summary>Integer literals 0 and 1 that stand alone beside a comparison, in an assignment or in a VALUES/IN list go untyped.</summary>
        static bool QuoteBitLiteral(List<Node> items, int i, Scope scope)
        {
            var t = items[i].Tok;
            if (t.Text != "0" && t.Text != "1") return false;
            var prev = i > 0 ? items[i - 1] : null;
            var next = i + 1 < items.Count ? items[i + 1] : null;
            bool prevBoundary = prev == null || prev.IsOp(",") || IsBoundaryWord(prev);
            bool nextBoundary = next == null || next.IsOp(",") || next.IsOp(";") || IsBoundaryWord(next);
            if (scope.ValuesList && prevBoundary && nextBoundary) return true;
            if (prev != null && prev.Tok != null && prev.Tok.Kind == TokKind.Op && Comparisons.Contains(prev.Tok.Text) && nextBoundary)
            {
                var other = i >= 2 ? items[i - 2] : null;
                return other != null && !(other.Tok != null && other.Tok.Kind == TokKind.Num);
            }
            if (next != null && next.Tok != null && next.Tok.Kind == TokKind.Op && Comparisons.Contains(next.Tok.Text) && prevBoundary)
            {
                var other = i + 2 < items.Count ? items[i + 2] : null;
                return other != null && !(other.Tok != null && other.Tok.Kind == TokKind.Num) &&
                       (i + 3 >= items.Count || items[i + 3].IsOp(",") || IsBoundaryWord(items[i + 3]) || IsNameContinuation(items, i + 2));
            }
            return false;
        }

        static bool IsNameContinuation(List<Node> items, int k) => k + 1 < items.Count && items[k + 1].IsOp(".");

        static bool IsBoundaryWord(Node n) =>
            n.Tok != null && n.Tok.Kind == TokKind.Word && TsqlKeywords.Contains(n.Tok.Text) && !n.IsWord("NULL");

        // ---------------------------------------------------------------- string concatenation

        /// <summary>Indexes of the + operators that join strings: a chain of + with a string operand in it.</summary>
        HashSet<int> ConcatOperators(List<Node> items)
        {
            var result = new HashSet<int>();
            int pos = 0, n = items.Count;
            while (pos < n)
            {
                int start = pos;
                int end = SkipTerm(items, pos);
                if (end == start) { pos++; continue; }
                var terms = new List<(int, int)> { (start, end) };
                var pluses = new List<int>();
                pos = end;
                while (pos < n && items[pos].IsOp("+"))
                {
                    int e2 = SkipTerm(items, pos + 1);
                    if (e2 == pos + 1) break;
                    pluses.Add(pos);
                    terms.Add((pos + 1, e2));
                    pos = e2;
                }
                // A chain turns every + into || once one term is a string, even where SQL Server
                // would add: 1 + '2' gives 3 there, since the string is converted to int, but '12'
                // here. A chain of string columns alone, with no literal, string variable or
                // string function in it, keeps +.
                if (pluses.Count > 0 && terms.Any(tm => IsStringTerm(items, tm.Item1, tm.Item2)))
                    foreach (var p in pluses) result.Add(p);
            }
            return result;
        }

        int SkipTerm(List<Node> items, int p)
        {
            int n = items.Count;
            if (p >= n) return p;
            var node = items[p];
            if (node.IsGroup) return SkipPostfix(items, p + 1);
            var t = node.Tok;
            if (t.Kind == TokKind.Op && (t.Text == "-" || t.Text == "~"))
            {
                int e = SkipTerm(items, p + 1);
                return e == p + 1 ? p : e;
            }
            if (t.Kind == TokKind.Str || t.Kind == TokKind.Num || t.Kind == TokKind.Bin || t.Kind == TokKind.Var || t.Kind == TokKind.SysVar)
                return SkipPostfix(items, p + 1);
            if (t.IsWord("NULL")) return p + 1;
            if (t.IsWord("CASE"))
            {
                int depth = 0;
                for (int k = p; k < n; k++)
                {
                    if (items[k].IsWord("CASE")) depth++;
                    else if (items[k].IsWord("END") && --depth == 0) return SkipPostfix(items, k + 1);
                }
                return n;
            }
            if (t.Kind == TokKind.Word && TsqlKeywords.Contains(t.Text) &&
                !(p + 1 < n && items[p + 1].IsGroup && !GroupKeywords.Contains(t.Text)) &&
                !t.IsWord("CURRENT_TIMESTAMP") && !t.IsWord("CURRENT_USER") && !t.IsWord("USER") && !t.IsWord("SESSION_USER") && !t.IsWord("SYSTEM_USER"))
                return p;
            if (!t.IsName) return p;
            int q = p + 1;
            while (q + 1 < n && items[q].IsOp(".") && (items[q + 1].Tok?.IsName ?? false)) q += 2;
            if (q < n && items[q].IsGroup) q++;
            return SkipPostfix(items, q);
        }

        static int SkipPostfix(List<Node> items, int q)
        {
            if (q + 1 < items.Count && items[q].IsWord("OVER") && items[q + 1].IsGroup) q += 2;
            if (q + 1 < items.Count && items[q].IsWord("COLLATE")) q += 2;
            return q;
        }

        bool IsStringTerm(List<Node> items, int s, int e)
        {
            var first = items[s];
            if (first.IsGroup)
            {
                var inner = first.Items;
                var ops = ConcatOperators(inner);
                if (ops.Count > 0) return true;
                return inner.Count == 1 && inner[0].Tok != null && inner[0].Tok.Kind == TokKind.Str;
            }
            var t = first.Tok;
            if (t.Kind == TokKind.Str) return true;
            if (t.Kind == TokKind.Var)
            {
                var vt = _host.VariableType(t.Text);
                return vt != null && vt.IsString;
            }
            if (t.IsWord("CASE"))
            {
                for (int k = s; k < e - 1; k++)
                    if ((items[k].IsWord("THEN") || items[k].IsWord("ELSE")) && items[k + 1].Tok != null && items[k + 1].Tok.Kind == TokKind.Str)
                        return true;
                return false;
            }
            if (t.Kind == TokKind.Word && e - s >= 2 && items[s + 1].IsGroup)
            {
                string f = t.Upper;
                var args = items[s + 1].Items;
                if (StringFunctions.Contains(f)) return true;
                if (f == "CAST")
                {
                    int asIdx = args.FindLastIndex(x => x.IsWord("AS"));
                    return asIdx >= 0 && asIdx + 1 < args.Count && args[asIdx + 1].Tok != null && IsCharType(args[asIdx + 1].Tok.Text);
                }
                if (f == "CONVERT")
                    return args.Count > 0 && args[0].Tok != null && IsCharType(args[0].Tok.Text);
                if (f == "ISNULL" || f == "COALESCE" || f == "NULLIF")
                    return args.Any(x => x.Tok != null && x.Tok.Kind == TokKind.Str) ||
                           SplitArgs(args).Any(a => a.Count > 0 && IsStringTerm(a, 0, a.Count));
            }
            return false;
        }

        static bool IsCharType(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "char":
                case "nchar":
                case "varchar":
                case "nvarchar":
                case "text":
                case "ntext":
                case "sysname":
                    return true;
                default:
                    return false;
            }
        }

        // ---------------------------------------------------------------- keywords

        int TranslateKeyword(List<Node> items, int i, Scope scope, List<string> outp)
        {
            var t = items[i].Tok;
            string w = t.Upper;
            int n = items.Count;
            Node Next(int k = 1) => i + k < n ? items[i + k] : null;

            switch (w)
            {
                case "SELECT":
                    scope.InSelectList = true;
                    scope.InOrderBy = false;
                    scope.SelectStart = outp.Count;
                    outp.Add("SELECT");
                    if (Next() != null && (Next().IsWord("DISTINCT") || Next().IsWord("ALL")))
                    {
                        outp.Add(Next().Tok.Upper);
                        i++;
                    }
                    if (Next() != null && Next().IsWord("TOP"))
                    {
                        i++;
                        var arg = Next();
                        if (arg == null) throw SqlServerError.Syntax("TOP");
                        scope.PendingLimit = arg.IsGroup ? "(" + TranslateList(arg.Items, new Scope()) + ")" : TranslateList(new List<Node> { arg }, new Scope());
                        i++;
                        if (Next() != null && Next().IsWord("PERCENT")) throw SqlServerError.NotSupported("TOP ... PERCENT");
                        if (Next() != null && Next().IsWord("WITH") && Next(2) != null && Next(2).IsWord("TIES")) throw SqlServerError.NotSupported("TOP ... WITH TIES");
                    }
                    scope.AtSelectItemStart = true;
                    return i;
                case "TOP":
                    // SQL Server takes TOP (n) in INSERT, UPDATE and DELETE; here TOP is handled
                    // only right after SELECT, and anywhere else it is refused.
                    throw SqlServerError.NotSupported("TOP in " + (outp.FirstOrDefault() ?? "this statement"));
                case "UNION":
                case "EXCEPT":
                case "INTERSECT":
                    CloseOrderItem(scope, outp);
                    FlushLimit(scope, outp, true);
                    scope.InSelectList = false;
                    scope.InOrderBy = false;
                    outp.Add(w);
                    return i;
                case "ORDER":
                    scope.InSelectList = false;
                    outp.Add("ORDER");
                    if (Next() != null && Next().IsWord("BY"))
                    {
                        outp.Add("BY");
                        i++;
                        scope.InOrderBy = true;
                        scope.OrderItemOpen = false;
                        scope.OrderItemDesc = false;
                    }
                    return i;
                case "ASC":
                case "DESC":
                    outp.Add(w);
                    if (scope.InOrderBy) scope.OrderItemDesc = w == "DESC";
                    return i;
                case "OFFSET":
                case "FOR":
                case "OPTION":
                    CloseOrderItem(scope, outp);
                    scope.InOrderBy = false;
                    // Query hints in OPTION (...) are dropped with their group, so OPTION
                    // (RECOMPILE) or OPTION (MAXDOP 1) has no effect.
                    if (w == "OPTION" && Next() != null && Next().IsGroup) return i + 1;
                    if (w == "FOR" && Next() != null && (Next().IsWord("XML") || Next().IsWord("JSON") || Next().IsWord("BROWSE")))
                        throw SqlServerError.NotSupported("FOR " + Next().Tok.Upper);
                    outp.Add(w);
                    return i;
                case "FROM":
                case "INTO":
                case "WHERE":
                case "GROUP":
                case "HAVING":
                    scope.InSelectList = false;
                    CloseOrderItem(scope, outp);
                    scope.InOrderBy = false;
                    if (w == "INTO" && Next() != null && Next().Tok != null && Next().Tok.Kind == TokKind.Word && Next().Tok.Text.StartsWith("#"))
                    {
                        outp.Add("INTO TEMP");
                        outp.Add(Ident(Next().Tok.Text.TrimStart('#')));
                        return i + 1;
                    }
                    outp.Add(w);
                    return i;
                case "AS":
                    {
                        var a = Next();
                        if (a == null) throw SqlServerError.Syntax("AS");
                        if (a.Tok != null && (a.Tok.Kind == TokKind.QIdent || a.Tok.Kind == TokKind.Str ||
                                              (a.Tok.Kind == TokKind.Word && !TsqlKeywords.Contains(a.Tok.Text))))
                        {
                            outp.Add("AS");
                            if (scope.TopLevel && scope.InSelectList)
                            {
                                outp.Add(QuoteAlways(a.Tok.Text));
                                scope.Aliases.Add(a.Tok.Text);
                            }
                            else outp.Add(Ident(a.Tok.Text));
                            return i + 1;
                        }
                        outp.Add("AS");
                        return i;
                    }
                case "LIKE":
                    // ILIKE ignores case whatever the collation. Only % and _ are wildcards in it,
                    // so T-SQL's [a-c] and [^x] match literal brackets here, and a backslash
                    // escapes the next character, which it does not do in T-SQL.
                    outp.Add("ILIKE");
                    return i;
                case "INSERT":
                    outp.Add("INSERT");
                    if (Next() == null || !Next().IsWord("INTO")) outp.Add("INTO");
                    return i;
                case "DELETE":
                    outp.Add("DELETE");
                    if (Next() != null && !Next().IsWord("FROM") && !Next().IsGroup) outp.Add("FROM");
                    return i;
                case "CROSS":
                    if (Next() != null && Next().IsWord("APPLY"))
                    {
                        outp.Add("CROSS JOIN LATERAL");
                        return i + 1;
                    }
                    outp.Add(w);
                    return i;
                case "OUTER":
                    if (Next() != null && Next().IsWord("APPLY"))
                    {
                        outp.Add("LEFT JOIN LATERAL");
                        i += 2;
                        // the applied item, its alias, then ON TRUE
                        int end = SkipTerm(items, i);
                        if (end == i) throw SqlServerError.Syntax("APPLY");
                        outp.Add(TranslateList(items.GetRange(i, end - i), new Scope()));
                        i = end;
                        if (i < n && items[i].IsWord("AS")) { outp.Add("AS"); i++; }
                        if (i < n && items[i].Tok != null && items[i].Tok.IsName && !TsqlKeywords.Contains(items[i].Tok.Text))
                        {
                            outp.Add(Ident(items[i].Tok.Text));
                            i++;
                        }
                        outp.Add("ON TRUE");
                        return i - 1;
                    }
                    outp.Add(w);
                    return i;
                case "WITH":
                    if (Next() != null && Next().IsGroup && IsHintGroup(Next())) return i + 1;
                    outp.Add(w);
                    return i;
                case "COLLATE":
                    // The COLLATE clause and its collation name are skipped: comparisons keep the
                    // column's PostgreSQL collation, whatever collation the T-SQL named.
                    return i + 1;
                case "CURRENT_TIMESTAMP":
                    outp.Add("CAST(clock_timestamp() AS timestamp(3))");
                    MarkOrderItem(scope);
                    return i;
                case "CURRENT_USER":
                case "USER":
                case "SESSION_USER":
                case "SYSTEM_USER":
                    outp.Add(_host.SystemFunction(w == "SYSTEM_USER" ? "SUSER_SNAME" : "USER_NAME", new List<string>(), new List<List<Node>>()));
                    return i;
                case "IDENTITY":
                    if (scope.DdlColumns)
                    {
                        // Seed and increment are skipped with their group, so IDENTITY(100, 5)
                        // still numbers 1, 2, 3 and so on. BY DEFAULT also takes explicit values
                        // in an INSERT without the SET IDENTITY_INSERT ON that SQL Server
                        // requires.
                        outp.Add("GENERATED BY DEFAULT AS IDENTITY");
                        return Next() != null && Next().IsGroup ? i + 1 : i;
                    }
                    throw SqlServerError.NotSupported("IDENTITY()");
                case "CLUSTERED":
                case "NONCLUSTERED":
                // Dropped: a PRIMARY KEY CLUSTERED is an ordinary primary key here, and the
                // table's rows are kept in no key order.
                case "ROWGUIDCOL":
                    return i;
                case "MERGE":
                case "PIVOT":
                case "UNPIVOT":
                case "TABLESAMPLE":
                    throw SqlServerError.NotSupported(w);
                case "TABLE":
                    outp.Add(w);
                    if (Next() != null && Next().IsGroup) scope.DdlColumns = true;
                    return i;
                case "NULL":
                    outp.Add("NULL");
                    MarkOrderItem(scope);
                    return i;
                default:
                    outp.Add(w);
                    if (scope.InOrderBy && w != "BY") scope.OrderItemOpen = true;
                    return i;
            }
        }

        // ---------------------------------------------------------------- names and calls

        int TranslateName(List<Node> items, int i, Scope scope, List<string> outp, bool itemStart)
        {
            int n = items.Count;
            // dotted chain: a.b.c (empty parts allowed: db..obj)
            var parts = new List<Token> { items[i].Tok };
            int j = i + 1;
            while (j < n && items[j].IsOp("."))
            {
                if (j + 1 < n && items[j + 1].IsOp("."))
                {
                    parts.Add(null);
                    j++;
                    continue;
                }
                if (j + 1 < n && items[j + 1].Tok != null && (items[j + 1].Tok.IsName || items[j + 1].IsOp("*")))
                {
                    parts.Add(items[j + 1].Tok);
                    j += 2;
                    continue;
                }
                break;
            }
            MarkOrderItem(scope);
            var before = i > 0 ? items[i - 1] : null;
            bool tableContext = before != null && (before.IsWord("INTO") || before.IsWord("INSERT") || before.IsWord("TABLE") || before.IsWord("REFERENCES"));
            if (tableContext && before.IsWord("TABLE")) scope.DdlColumns = true;
            if (!tableContext && j < n && items[j].IsGroup && parts.Count >= 1 && parts[parts.Count - 1] != null && parts[parts.Count - 1].IsName)
            {
                var args = SplitArgs(items[j].Items);
                string call = parts.Count == 1 ? TranslateFunction(parts[0], args) : null;
                if (call == null)
                    call = UserFunction(parts, args);
                if (j + 2 < n && items[j + 1].IsWord("OVER") && items[j + 2].IsGroup)
                {
                    string over = " OVER (" + TranslateList(items[j + 2].Items, new Scope()) + ")";
                    const string castTail = " AS integer)";
                    if (call.StartsWith("CAST(count(") && call.EndsWith(castTail))
                        call = call.Substring(0, call.Length - castTail.Length) + over + castTail;
                    else call += over;
                    j += 2;
                }
                outp.Add(call);
                return j;
            }
            // DDL: column name followed by its type
            if (scope.DdlColumns && parts.Count == 1 && j < n && items[j].Tok != null && items[j].Tok.IsName &&
                (i == 0 || items[i - 1].IsOp(",")) && IsTypeName(items[j].Tok.Text))
            {
                outp.Add(Ident(parts[0].Text));
                var typeArgs = j + 1 < n && items[j + 1].IsGroup ? SplitArgs(items[j + 1].Items).Select(a => string.Join(" ", a.Select(x => x.ToString()))).ToList() : null;
                outp.Add(MapTypeName(items[j].Tok.Text, typeArgs, false));
                return typeArgs != null ? j + 1 : j;
            }
            // unqualified reference to an alias of the statement's own select list (ORDER BY [C1])
            if (parts.Count == 1 && scope.TopLevel && scope.InOrderBy && scope.Aliases.Contains(parts[0].Text))
            {
                outp.Add(QuoteAlways(scope.Aliases.First(a => string.Equals(a, parts[0].Text, StringComparison.OrdinalIgnoreCase))));
                return j - 1;
            }
            // a system view (sys.databases, master.dbo.sysdatabases ...): a subquery, named like the view unless an alias follows
            var view = SystemViews.Expand(parts, _host.Database);
            if (view != null)
            {
                _needsHelpers = true;
                bool aliased = j < n && (items[j].IsWord("AS") || (items[j].Tok != null && items[j].Tok.IsName && !TsqlKeywords.Contains(items[j].Tok.Text)));
                outp.Add("(" + view + ")" + (aliased ? "" : " AS " + Ident(parts[parts.Count - 1].Text)));
                return j - 1;
            }
            outp.Add(QualifiedName(parts));
            // a plain column as a whole item of the statement's own select list keeps its spelling
            var last = parts[parts.Count - 1];
            if (itemStart && scope.TopLevel && scope.InSelectList && last != null && last.IsName && !last.Text.StartsWith("#") &&
                (j >= n || items[j].IsOp(",") || (items[j].Tok != null && items[j].Tok.Kind == TokKind.Word && ClauseEnd.Contains(items[j].Tok.Text))))
            {
                outp.Add("AS " + QuoteAlways(last.Text));
                scope.Aliases.Add(last.Text);
            }
            return j - 1;
        }

        static bool IsTypeName(string s)
        {
            try
            {
                MapTypeName(s, null, false);
                return true;
            }
            catch (SqlServerError)
            {
                return false;
            }
        }

        string QualifiedName(List<Token> parts)
        {
            if (parts.Count == 1 && parts[0].Kind == TokKind.Word && parts[0].Text.StartsWith("#"))
            {
                if (parts[0].Text.StartsWith("##")) throw SqlServerError.NotSupported("Global temporary tables");
                return "pg_temp." + Ident(parts[0].Text.Substring(1));
            }
            if (parts.Count == 4) throw SqlServerError.NotSupported("Linked-server names");
            if (parts.Count == 3)
            {
                var db = parts[0];
                // A three-part name that names another catalog is refused with 40515, where SQL
                // Server would read that database.
                if (db != null && !string.Equals(db.Text, _host.Database, StringComparison.OrdinalIgnoreCase))
                    throw new SqlServerError(40515, 16, $"Reference to database and/or server name in '{string.Join(".", parts.Select(p => p?.Text))}' is not supported by the SQL Server stand-in (one PostgreSQL database per catalog; the session is in '{_host.Database}').");
                parts = parts.Skip(1).ToList();
                if (parts[0] == null) parts[0] = new Token(TokKind.Word, "dbo", 0);
            }
            // the product's schema name brabenia (018's LoadDatabaseVersion) is dbo
            if (parts.Count == 2 && parts[0] != null && parts[0].Text.Equals("brabenia", StringComparison.OrdinalIgnoreCase))
                parts = new List<Token> { new Token(TokKind.Word, "dbo", 0), parts[1] };
            return string.Join(".", parts.Select(p => p.IsOp("*") ? "*" : Ident(p.Text)));
        }

        string UserFunction(List<Token> parts, List<List<Node>> args)
        {
            var argSql = args.Select(a => TranslateList(a, new Scope())).ToList();
            var nameParts = parts.Where(p => p != null).ToList();
            if (nameParts.Count >= 2)
            {
                string schema = nameParts[nameParts.Count - 2].Text.ToLowerInvariant();
                string name = nameParts[nameParts.Count - 1].Text.ToLowerInvariant();
                var types = _host.FunctionArgumentTypes(schema, name, argSql.Count);
                if (types != null)
                    for (int k = 0; k < argSql.Count; k++)
                        argSql[k] = "CAST(" + argSql[k] + " AS " + types[k] + ")";
            }
            return QualifiedName(parts) + "(" + string.Join(", ", argSql) + ")";
        }

        public static List<List<Node>> SplitArgs(List<Node> items)
        {
            var result = new List<List<Node>>();
            if (items.Count == 0) return result;
            var cur = new List<Node>();
            foreach (var x in items)
            {
                if (x.IsOp(","))
                {
                    result.Add(cur);
                    cur = new List<Node>();
                }
                else cur.Add(x);
            }
            result.Add(cur);
            return result;
        }

        /// <summary>Emits an identifier: lower case, quoted when PostgreSQL would not take it bare.</summary>
        public static string Ident(string name)
        {
            string lower = name.ToLowerInvariant();
            bool simple = lower.Length > 0 && (char.IsLetter(lower[0]) || lower[0] == '_') &&
                          lower.All(c => (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '_' || c > 127) &&
                          !PgReserved.Contains(lower);
            return simple ? lower : "\"" + lower.Replace("\"", "\"\"") + "\"";
        }

        static string QuoteAlways(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        public static string Literal(string s) => "'" + s.Replace("'", "''") + "'";

        // ---------------------------------------------------------------- built-in functions

        string Arg(List<List<Node>> args, int k) => TranslateList(args[k], new Scope());

        /// <summary>A string literal or string variable becomes a timestamp, so date arithmetic can pick its operator.</summary>
        string DateArg(List<List<Node>> args, int k)
        {
            var a = args[k];
            string s = Arg(args, k);
            if (a.Count == 1 && a[0].Tok != null &&
                (a[0].Tok.Kind == TokKind.Str || (a[0].Tok.Kind == TokKind.Var && (_host.VariableType(a[0].Tok.Text)?.IsString ?? false))))
                return "CAST(" + s + " AS timestamp)";
            return s;
        }

        static string DatePart(List<Node> arg)
        {
            if (arg.Count != 1 || arg[0].Tok == null) throw SqlServerError.Syntax("datepart");
            string p = arg[0].Tok.Kind == TokKind.Str ? arg[0].Tok.Text : arg[0].Tok.Text;
            switch (p.ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return "year";
                case "quarter": case "qq": case "q": return "quarter";
                case "month": case "mm": case "m": return "month";
                case "dayofyear": case "dy": case "y": return "dayofyear";
                case "day": case "dd": case "d": return "day";
                case "week": case "wk": case "ww": return "week";
                case "weekday": case "dw": case "w": return "weekday";
                case "hour": case "hh": return "hour";
                case "minute": case "mi": case "n": return "minute";
                case "second": case "ss": case "s": return "second";
                case "millisecond": case "ms": return "millisecond";
                case "microsecond": case "mcs": return "microsecond";
                case "nanosecond": case "ns": return "nanosecond";
                case "iso_week": case "isowk": case "isoww": return "isoweek";
                default: throw new SqlServerError(155, 15, $"'{p}' is not a recognized datepart option.");
            }
        }

        string TranslateFunction(Token name, List<List<Node>> args)
        {
            string f = name.Kind == TokKind.Word ? name.Upper : name.Text.ToUpperInvariant();
            int argc = args.Count;
            void Need(int min, int max)
            {
                if (argc < min || argc > max)
                    throw new SqlServerError(174, 15, $"The {name.Text.ToLowerInvariant()} function requires {min} argument(s).");
            }
            switch (f)
            {
                case "CAST":
                case "TRY_CAST":
                    {
                        Need(1, 1);
                        var a = args[0];
                        int asIdx = a.FindLastIndex(x => x.IsWord("AS"));
                        if (asIdx < 0 || asIdx + 1 >= a.Count) throw SqlServerError.Syntax("CAST");
                        if (f == "TRY_CAST") throw SqlServerError.NotSupported("TRY_CAST");
                        string expr = TranslateList(a.GetRange(0, asIdx), new Scope());
                        return "CAST(" + expr + " AS " + TypeFrom(a, asIdx + 1) + ")";
                    }
                case "CONVERT":
                    {
                        Need(2, 3);
                        string type = TypeFrom(args[0], 0);
                        string expr = Arg(args, 1);
                        int style = -1;
                        if (argc == 3)
                        {
                            var st = args[2];
                            if (st.Count == 1 && st[0].Tok != null && st[0].Tok.Kind == TokKind.Num) style = int.Parse(st[0].Tok.Text, CultureInfo.InvariantCulture);
                            else throw SqlServerError.NotSupported("CONVERT with a computed style");
                        }
                        return Convert(type, expr, style, args[1]);
                    }
                // SQL Server's ISNULL gives the type of its first argument and cuts a longer
                // replacement to that type's length; COALESCE resolves a common type of both
                // arguments instead.
                case "ISNULL": Need(2, 2); return "COALESCE(" + Arg(args, 0) + ", " + Arg(args, 1) + ")";
                case "IIF": Need(3, 3); return "CASE WHEN " + Arg(args, 0) + " THEN " + Arg(args, 1) + " ELSE " + Arg(args, 2) + " END";
                case "LEN": Need(1, 1); return "length(rtrim(CAST(" + Arg(args, 0) + " AS text)))";
                // octet_length counts the bytes of the database's encoding: N'abc' is 6 bytes in
                // SQL Server (UTF-16) but 3 here in a UTF-8 database.
                case "DATALENGTH": Need(1, 1); return "octet_length(" + Arg(args, 0) + ")";
                case "CHARINDEX":
                    {
                        Need(2, 3);
                        string needle = Arg(args, 0), hay = Arg(args, 1);
                        // lower() on both sides makes the search ignore case even under a
                        // case-sensitive collation, where SQL Server's CHARINDEX would respect
                        // that collation.
                        if (argc == 2) return "strpos(lower(" + hay + "), lower(" + needle + "))";
                        string st = "GREATEST(" + Arg(args, 2) + ", 1)";
                        string inner = "strpos(lower(substr(" + hay + ", " + st + ")), lower(" + needle + "))";
                        return "(CASE WHEN " + inner + " = 0 THEN 0 ELSE " + inner + " + " + st + " - 1 END)";
                    }
                // repeat gives an empty string for a negative count, where SQL Server's REPLICATE
                // and SPACE give NULL.
                case "REPLICATE": Need(2, 2); return "repeat(" + Arg(args, 0) + ", " + Arg(args, 1) + ")";
                case "SPACE": Need(1, 1); return "repeat(' ', " + Arg(args, 0) + ")";
                // overlay does not give NULL for a start past the end: STUFF('abc', 5, 1, 'x') is
                // NULL in SQL Server but 'abcx' here.
                case "STUFF": Need(4, 4); return "overlay(" + Arg(args, 0) + " placing " + Arg(args, 3) + " from " + Arg(args, 1) + " for " + Arg(args, 2) + ")";
                case "CHAR":
                // chr takes any code point, so CHAR(300) gives a character here, where SQL
                // Server's CHAR gives NULL above 255.
                case "NCHAR": Need(1, 1); return "chr(" + Arg(args, 0) + ")";
                case "UNICODE": Need(1, 1); return "ascii(" + Arg(args, 0) + ")";
                // The second argument is not used and the result is always bracketed, so
                // QUOTENAME(x, '''') gives [x] here instead of 'x'.
                case "QUOTENAME": Need(1, 2); return "('[' || replace(" + Arg(args, 0) + ", ']', ']]') || ']')";
                case "LOG":
                    Need(1, 2);
                    return argc == 1 ? "ln(" + Arg(args, 0) + ")" : "log(" + Arg(args, 1) + ", " + Arg(args, 0) + ")";
                case "LOG10": Need(1, 1); return "log(" + Arg(args, 0) + ")";
                case "SQUARE": Need(1, 1); return "power(" + Arg(args, 0) + ", 2)";
                // Any seed is dropped, so RAND(5) does not start a repeatable sequence as it does
                // in SQL Server.
                case "RAND": return "random()";
                case "ROUND":
                    Need(2, 3);
                    if (argc == 3 && !(args[2].Count == 1 && args[2][0].Tok?.Text == "0"))
                        return "trunc(CAST(" + Arg(args, 0) + " AS numeric), " + Arg(args, 1) + ")";
                    // The result is numeric even for a float argument, where SQL Server's ROUND
                    // keeps the argument's type.
                    return "round(CAST(" + Arg(args, 0) + " AS numeric), " + Arg(args, 1) + ")";
                // clock_timestamp() is read at each evaluation, so the rows of one statement can
                // get different times; SQL Server evaluates GETDATE once per reference in a query.
                // CURRENT_TIMESTAMP and the other clock functions here do the same.
                case "GETDATE": Need(0, 0); return "CAST(clock_timestamp() AS timestamp(3))";
                case "SYSDATETIME": Need(0, 0); return "CAST(clock_timestamp() AS timestamp)";
                case "GETUTCDATE": Need(0, 0); return "CAST(clock_timestamp() AT TIME ZONE 'UTC' AS timestamp(3))";
                case "SYSUTCDATETIME": Need(0, 0); return "CAST(clock_timestamp() AT TIME ZONE 'UTC' AS timestamp)";
                case "SYSDATETIMEOFFSET": Need(0, 0); return "clock_timestamp()";
                case "NEWID": Need(0, 0); return "gen_random_uuid()";
                case "YEAR": Need(1, 1); return "CAST(date_part('year', " + DateArg(args, 0) + ") AS integer)";
                case "MONTH": Need(1, 1); return "CAST(date_part('month', " + DateArg(args, 0) + ") AS integer)";
                case "DAY": Need(1, 1); return "CAST(date_part('day', " + DateArg(args, 0) + ") AS integer)";
                case "EOMONTH":
                    Need(1, 1);
                    return "CAST(date_trunc('month', " + DateArg(args, 0) + ") + interval '1 month' - interval '1 day' AS date)";
                case "DATEFROMPARTS": Need(3, 3); return "make_date(" + Arg(args, 0) + ", " + Arg(args, 1) + ", " + Arg(args, 2) + ")";
                // The fractions and precision arguments are counted but not used, so
                // TIMEFROMPARTS(10, 30, 15, 5, 1) gives 10:30:15 without the half second.
                case "TIMEFROMPARTS": Need(5, 5); return "make_time(" + Arg(args, 0) + ", " + Arg(args, 1) + ", " + Arg(args, 2) + ")";
                case "DATETIMEFROMPARTS":
                    Need(7, 7);
                    return "make_timestamp(" + Arg(args, 0) + ", " + Arg(args, 1) + ", " + Arg(args, 2) + ", " + Arg(args, 3) + ", " + Arg(args, 4) + ", " + Arg(args, 5) + " + " + Arg(args, 6) + " / 1000.0)";
                case "DATEADD":
                    {
                        Need(3, 3);
                        string part = DatePart(args[0]);
                        string unit;
                        switch (part)
                        {
                            case "quarter": unit = "3 months"; break;
                            case "week": unit = "7 days"; break;
                            case "dayofyear":
                            case "weekday": unit = "1 day"; break;
                            case "isoweek": unit = "7 days"; break;
                            case "nanosecond": unit = "0.001 microseconds"; break;
                            default: unit = "1 " + part; break;
                        }
                        return "(" + DateArg(args, 2) + " + (" + Arg(args, 1) + ") * interval '" + unit + "')";
                    }
                case "DATEDIFF":
                case "DATEDIFF_BIG":
                    {
                        Need(3, 3);
                        string part = DatePart(args[0]);
                        string a = DateArg(args, 1), b = DateArg(args, 2);
                        string type = f == "DATEDIFF" ? "integer" : "bigint";
                        string Ep(string x) => "date_part('epoch', " + x + ")";
                        string Yr(string x) => "date_part('year', " + x + ")";
                        switch (part)
                        {
                            case "year": return $"CAST({Yr(b)} - {Yr(a)} AS {type})";
                            case "quarter": return $"CAST(({Yr(b)} - {Yr(a)}) * 4 + date_part('quarter', {b}) - date_part('quarter', {a}) AS {type})";
                            case "month": return $"CAST(({Yr(b)} - {Yr(a)}) * 12 + date_part('month', {b}) - date_part('month', {a}) AS {type})";
                            case "day":
                            case "dayofyear":
                            case "weekday":
                                return $"CAST(floor({Ep(b)} / 86400) - floor({Ep(a)} / 86400) AS {type})";
                            case "week":
                                return $"CAST((floor({Ep(b)} / 86400) - date_part('dow', {b}) - floor({Ep(a)} / 86400) + date_part('dow', {a})) / 7 AS {type})";
                            case "hour": return $"CAST(floor({Ep(b)} / 3600) - floor({Ep(a)} / 3600) AS {type})";
                            case "minute": return $"CAST(floor({Ep(b)} / 60) - floor({Ep(a)} / 60) AS {type})";
                            case "second": return $"CAST(floor({Ep(b)}) - floor({Ep(a)}) AS {type})";
                            case "millisecond": return $"CAST(floor({Ep(b)} * 1000) - floor({Ep(a)} * 1000) AS {type})";
                            case "microsecond": return $"CAST(floor({Ep(b)} * 1000000) - floor({Ep(a)} * 1000000) AS {type})";
                            default: throw new SqlServerError(9810, 16, $"The datepart {part} is not supported by date function datediff.");
                        }
                    }
                case "DATEPART":
                case "DATENAME":
                    {
                        Need(2, 2);
                        string part = DatePart(args[0]);
                        string d = DateArg(args, 1);
                        // to_char's Month and Day give English names whatever SET LANGUAGE says;
                        // SQL Server names them in the session's language.
                        if (f == "DATENAME" && part == "month") return "trim(to_char(" + d + ", 'Month'))";
                        if (f == "DATENAME" && part == "weekday") return "trim(to_char(" + d + ", 'Day'))";
                        string v;
                        switch (part)
                        {
                            case "dayofyear": v = $"date_part('doy', {d})"; break;
                            // Sunday is 1 and Saturday 7, as in SQL Server under DATEFIRST 7; a
                            // SET DATEFIRST does not change these numbers here, and the week count
                            // below also starts weeks on Sunday.
                            case "weekday": v = $"date_part('dow', {d}) + 1"; break;
                            case "week": v = $"floor((date_part('doy', {d}) + date_part('dow', date_trunc('year', {d})) - 1) / 7) + 1"; break;
                            case "isoweek": v = $"date_part('week', {d})"; break;
                            case "second": v = $"floor(date_part('second', {d}))"; break;
                            case "millisecond": v = $"floor(date_part('milliseconds', {d})) - floor(date_part('second', {d})) * 1000"; break;
                            case "microsecond": v = $"date_part('microseconds', {d}) - floor(date_part('second', {d})) * 1000000"; break;
                            case "nanosecond": v = $"(date_part('microseconds', {d}) - floor(date_part('second', {d})) * 1000000) * 1000"; break;
                            default: v = $"date_part('{part}', {d})"; break;
                        }
                        return f == "DATENAME" ? "CAST(CAST(" + v + " AS integer) AS text)" : "CAST(" + v + " AS integer)";
                    }
                case "COUNT":
                    return "CAST(count(" + (argc == 0 ? "" : string.Join(", ", args.Select(a => TranslateList(a, new Scope())))) + ") AS integer)";
                case "COUNT_BIG":
                    return "count(" + string.Join(", ", args.Select(a => TranslateList(a, new Scope()))) + ")";
                case "SUM":
                case "AVG":
                    Need(1, 1);
                    _needsHelpers = true;
                    return "pg_temp.tsql_" + f.ToLowerInvariant() + "(" + Arg(args, 0) + ")";
                case "STDEV": Need(1, 1); return "stddev_samp(" + Arg(args, 0) + ")";
                case "STDEVP": Need(1, 1); return "stddev_pop(" + Arg(args, 0) + ")";
                case "VAR": Need(1, 1); return "var_samp(" + Arg(args, 0) + ")";
                case "VARP": Need(1, 1); return "var_pop(" + Arg(args, 0) + ")";
                case "CHECKSUM_AGG": Need(1, 1); return "bit_xor(" + Arg(args, 0) + ")";
                // hashtext gives other values than SQL Server's CHECKSUM, so a checksum stored by
                // SQL Server is not comparable with one computed here; equal inputs still hash
                // alike.
                case "CHECKSUM":
                case "BINARY_CHECKSUM":
                    {
                        if (argc == 1 && args[0].Count == 1 && args[0][0].IsOp("*"))
                            return "hashtext(CAST(" + SingleTableOf() + " AS text))";
                        return "hashtext(CAST(ROW(" + string.Join(", ", args.Select(a => TranslateList(a, new Scope()))) + ") AS text))";
                    }
                case "SESSION_CONTEXT":
                    {
                        Need(1, 1);
                        var a = args[0];
                        if (a.Count == 1 && a[0].Tok != null && a[0].Tok.Kind == TokKind.Str)
                            return "NULLIF(current_setting('" + SessionContextSetting(a[0].Tok.Text) + "', true), '')";
                        return "NULLIF(current_setting('session_context.' || lower(" + Arg(args, 0) + "), true), '')";
                    }
                case "ERROR_NUMBER":
                case "ERROR_MESSAGE":
                case "ERROR_SEVERITY":
                case "ERROR_STATE":
                case "ERROR_LINE":
                case "ERROR_PROCEDURE":
                case "TRY_CONVERT":
                case "TRY_PARSE":
                case "PARSE":
                case "FORMAT":
                case "PATINDEX":
                case "ISNUMERIC":
                case "ISDATE":
                case "SOUNDEX":
                case "DIFFERENCE":
                case "STR":
                case "CHOOSE":
                case "OPENQUERY":
                case "OPENROWSET":
                case "OPENXML":
                case "OPENJSON":
                case "CONTAINSTABLE":
                case "FREETEXTTABLE":
                    throw SqlServerError.NotSupported("The function " + f);
            }
            var sys = _host.SystemFunction(f, args.Select(a => TranslateList(a, new Scope())).ToList(), args);
            return sys;
        }

        /// <summary>The only table of the FROM clause after <paramref name="items"/>'s SELECT, for CHECKSUM(*).</summary>
        string SingleTableOf()
        {
            var items = _lists.FirstOrDefault(l => l.Any(x => x.IsWord("FROM")));
            int f = items == null ? -1 : items.FindIndex(x => x.IsWord("FROM"));
            if (f < 0 || f + 1 >= items.Count) throw SqlServerError.NotSupported("CHECKSUM(*) without FROM");
            int k = f + 1;
            var parts = new List<Token>();
            while (k < items.Count && items[k].Tok != null && (items[k].Tok.IsName || items[k].IsOp(".")))
            {
                if (items[k].Tok.IsName) parts.Add(items[k].Tok);
                k++;
                if (k < items.Count && items[k].Tok != null && items[k].Tok.IsName && !items[k - 1].IsOp(".")) break;
            }
            if (k < items.Count && items[k].IsWord("AS")) k++;
            if (k < items.Count && items[k].Tok != null && items[k].Tok.IsName && !TsqlKeywords.Contains(items[k].Tok.Text))
                return Ident(items[k].Tok.Text);
            if (parts.Count == 0) throw SqlServerError.NotSupported("CHECKSUM(*) over this FROM clause");
            return Ident(parts[parts.Count - 1].Text);
        }

        /// <summary>PostgreSQL setting that holds a session-context key.</summary>
        public static string SessionContextSetting(string key)
        {
            var sb = new StringBuilder("session_context.");
            foreach (char c in key.ToLowerInvariant())
            {
                if ((c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '_') sb.Append(c);
                else sb.Append("_x").Append(((int)c).ToString("X2")).Append('_');
            }
            return sb.ToString();
        }

        string TypeFrom(List<Node> a, int k)
        {
            if (k >= a.Count || a[k].Tok == null) throw SqlServerError.Syntax("type");
            var typeArgs = k + 1 < a.Count && a[k + 1].IsGroup ? SplitArgs(a[k + 1].Items).Select(x => string.Join(" ", x.Select(y => y.ToString()))).ToList() : null;
            if (a[k].Tok.IsWord("double") && k + 1 < a.Count && a[k + 1].IsWord("precision")) return "double precision";
            return MapTypeName(a[k].Tok.Text, typeArgs, true);
        }

        static readonly Dictionary<int, string> DateStyles = new Dictionary<int, string>
        {
            { 100, "Mon DD YYYY HH12:MIAM" }, { 101, "MM/DD/YYYY" }, { 102, "YYYY.MM.DD" }, { 103, "DD/MM/YYYY" },
            { 104, "DD.MM.YYYY" }, { 105, "DD-MM-YYYY" }, { 106, "DD Mon YYYY" }, { 107, "Mon DD, YYYY" },
            { 108, "HH24:MI:SS" }, { 110, "MM-DD-YYYY" }, { 111, "YYYY/MM/DD" }, { 112, "YYYYMMDD" },
            { 114, "HH24:MI:SS:MS" }, { 120, "YYYY-MM-DD HH24:MI:SS" }, { 20, "YYYY-MM-DD HH24:MI:SS" },
            { 121, "YYYY-MM-DD HH24:MI:SS.MS" }, { 21, "YYYY-MM-DD HH24:MI:SS.MS" }, { 25, "YYYY-MM-DD HH24:MI:SS.MS" },
            { 23, "YYYY-MM-DD" }, { 126, "YYYY-MM-DD\"T\"HH24:MI:SS.MS" }, { 127, "YYYY-MM-DD\"T\"HH24:MI:SS.MS" },
            { 8, "HH24:MI:SS" }, { 108 + 1000, "" }
        };

        string Convert(string pgType, string expr, int style, List<Node> exprNodes)
        {
            bool toText = pgType.StartsWith("varchar") || pgType.StartsWith("char") || pgType == "text";
            bool toDate = pgType.StartsWith("timestamp") || pgType == "date" || pgType.StartsWith("time");
            // A style missing from DateStyles, such as 113, 130, or the float and money styles 1
            // and 2, is dropped and the value is only cast, where SQL Server would format it.
            if (style >= 0 && DateStyles.TryGetValue(style, out var fmt) && fmt.Length > 0)
            {
                if (toText)
                    return "CAST(to_char(" + expr + ", '" + fmt.Replace("'", "''") + "') AS " + pgType + ")";
                bool exprIsText = exprNodes.Count == 1 && exprNodes[0].Tok != null &&
                                  (exprNodes[0].Tok.Kind == TokKind.Str || (exprNodes[0].Tok.Kind == TokKind.Var && (_host.VariableType(exprNodes[0].Tok.Text)?.IsString ?? false)))
                                  || (exprNodes.Count >= 2 && exprNodes[0].Tok != null && (exprNodes[0].IsWord("CONVERT") || exprNodes[0].IsWord("CAST")));
                if (toDate && exprIsText && style != 120 && style != 121 && style != 20 && style != 21 && style != 23 && style != 25 && style != 126 && style != 127)
                    return "CAST(to_timestamp(" + expr + ", '" + fmt.Replace("'", "''") + "') AS " + pgType + ")";
            }
            // A string literal becomes its UTF-8 bytes: CONVERT(varbinary(max), N'ab') gives
            // 0x6162 here but 0x61006200 (UTF-16) in SQL Server.
            if (pgType == "bytea" && exprNodes.Count == 1 && exprNodes[0].Tok != null && exprNodes[0].Tok.Kind == TokKind.Str)
                return "convert_to(" + expr + ", 'UTF8')";
            return "CAST(" + expr + " AS " + pgType + ")";
        }
    }
}

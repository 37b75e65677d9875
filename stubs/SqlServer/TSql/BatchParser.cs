// Stand-in for SQL Server (stubs/SqlServer): splits a T-SQL batch into statements (T-SQL needs no
// semicolons between them) and picks out the control flow (IF/ELSE, BEGIN...END).
using System;
using System.Collections.Generic;

namespace SqlServerStandIn.TSql
{
    abstract class Stmt
    {
        public int Pos;
    }

    /// <summary>One statement; the executor looks at its first word.</summary>
    sealed class SimpleStmt : Stmt
    {
        public List<Token> Tokens;
        public string Verb => Tokens.Count > 0 && Tokens[0].Kind == TokKind.Word ? Tokens[0].Upper : "";
    }

    sealed class IfStmt : Stmt
    {
        public List<Token> Condition;
        public Stmt Then;
        public Stmt Else;
    }

    sealed class BlockStmt : Stmt
    {
        public List<Stmt> Body = new List<Stmt>();
    }

    sealed class BatchParser
    {
        static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "MERGE", "DECLARE", "SET", "IF", "ELSE", "BEGIN", "END", "EXEC", "EXECUTE",
            "USE", "PRINT", "RETURN", "RAISERROR", "THROW", "CREATE", "ALTER", "DROP", "TRUNCATE", "GRANT", "REVOKE", "DENY",
            "COMMIT", "ROLLBACK", "SAVE", "WHILE", "WAITFOR", "REVERT", "BREAK", "CONTINUE", "GOTO", "OPEN", "CLOSE", "FETCH",
            "DEALLOCATE", "BACKUP", "RESTORE", "DBCC", "KILL", "CHECKPOINT"
        };

        readonly List<Token> _t;
        int _i;

        BatchParser(List<Token> tokens)
        {
            _t = tokens;
        }

        public static List<Stmt> Parse(string sql) => Parse(Lexer.Tokenize(sql));

        public static List<Stmt> Parse(List<Token> tokens)
        {
            var p = new BatchParser(tokens);
            var list = new List<Stmt>();
            while (true)
            {
                p.SkipSemicolons();
                if (p.Cur.Kind == TokKind.End) break;
                list.Add(p.ParseStatement());
            }
            return list;
        }

        Token Cur => _t[_i];
        Token Peek(int k = 1) => _i + k < _t.Count ? _t[_i + k] : _t[_t.Count - 1];

        void SkipSemicolons()
        {
            while (Cur.IsOp(";")) _i++;
        }

        Stmt ParseStatement()
        {
            var t = Cur;
            if (t.IsWord("IF"))
            {
                _i++;
                var cond = Collect(isCondition: true);
                if (cond.Count == 0) throw SqlServerError.Syntax("IF");
                var s = new IfStmt { Pos = t.Pos, Condition = cond };
                SkipSemicolons();
                if (Cur.Kind == TokKind.End || Cur.IsWord("ELSE")) throw SqlServerError.Syntax(Cur.Text);
                s.Then = ParseStatement();
                int save = _i;
                SkipSemicolons();
                if (Cur.IsWord("ELSE"))
                {
                    _i++;
                    SkipSemicolons();
                    s.Else = ParseStatement();
                }
                else _i = save;
                return s;
            }
            // SQL Server rejects an empty BEGIN...END as a syntax error, whereas this loop accepts
            // one and returns a block with no body.
            if (t.IsWord("BEGIN") && !IsBeginKeyword(Peek()))
            {
                _i++;
                var b = new BlockStmt { Pos = t.Pos };
                while (true)
                {
                    SkipSemicolons();
                    if (Cur.Kind == TokKind.End) throw SqlServerError.Syntax("BEGIN");
                    if (Cur.IsWord("END")) { _i++; break; }
                    b.Body.Add(ParseStatement());
                }
                return b;
            }
            // SQL Server runs TRY...CATCH blocks, but this stub refuses the whole batch when it
            // meets one.
            if (t.IsWord("BEGIN") && (Peek().IsWord("TRY") || Peek().IsWord("CATCH")))
                throw SqlServerError.NotSupported("TRY...CATCH");
            // SQL Server runs WHILE loops, but this stub refuses the whole batch when it meets
            // one.
            if (t.IsWord("WHILE"))
                throw SqlServerError.NotSupported("WHILE");
            if (t.IsWord("ELSE") || t.IsWord("END"))
                throw SqlServerError.Syntax(t.Text);
            var tokens = Collect(isCondition: false);
            return new SimpleStmt { Pos = t.Pos, Tokens = tokens };
        }

        static bool IsBeginKeyword(Token next) =>
            next.IsWord("TRAN") || next.IsWord("TRANSACTION") || next.IsWord("TRY") || next.IsWord("CATCH") ||
            next.IsWord("DISTRIBUTED") || next.IsWord("DIALOG") || next.IsWord("CONVERSATION");

        /// <summary>Collects the tokens of one statement (or of an IF condition) up to where the next begins.</summary>
        List<Token> Collect(bool isCondition)
        {
            var list = new List<Token>();
            int depth = 0, caseDepth = 0;
            string first = null;
            bool updateSet = false, insertSource = false, cteMain = false, module = false, permissions = false;
            while (true)
            {
                var t = Cur;
                if (t.Kind == TokKind.End) break;
                // This stops a CREATE PROCEDURE, FUNCTION, TRIGGER or VIEW at its first top-level
                // semicolon, whereas in SQL Server the module body runs on to the end of the
                // batch.
                if (depth == 0 && t.IsOp(";")) break;
                if (depth == 0 && list.Count > 0 && t.Kind == TokKind.Word && !module && StatementStarts.Contains(t.Text))
                {
                    var prev = list[list.Count - 1];
                    string w = t.Upper;
                    bool boundary = true;
                    if (isCondition)
                        boundary = caseDepth == 0;
                    else if (permissions)
                        // GRANT SELECT, INSERT, UPDATE, DELETE, EXECUTE ON ... TO ...
                        boundary = false;
                    else if ((w == "ELSE" || w == "END") && caseDepth > 0)
                        boundary = false;
                    else if (prev.IsWord("ON") && (w == "DELETE" || w == "UPDATE"))
                        boundary = false;
                    else if (w == "SELECT")
                    {
                        if (prev.IsWord("UNION") || prev.IsWord("ALL") || prev.IsWord("EXCEPT") || prev.IsWord("INTERSECT") || prev.IsWord("FOR"))
                            boundary = false;
                        else if (first == "INSERT" && !insertSource) { boundary = false; insertSource = true; }
                        else if (first == "WITH" && !cteMain) { boundary = false; cteMain = true; }
                    }
                    else if (w == "INSERT" || w == "UPDATE" || w == "DELETE" || w == "MERGE")
                    {
                        if (first == "WITH" && !cteMain) { boundary = false; cteMain = true; }
                    }
                    else if (w == "SET")
                    {
                        if (first == "UPDATE" && !updateSet) { boundary = false; updateSet = true; }
                        else if (first == "ALTER") boundary = false;
                    }
                    else if (w == "EXEC" || w == "EXECUTE")
                    {
                        if (first == "INSERT" && !insertSource) { boundary = false; insertSource = true; }
                    }
                    else if (w == "ALTER" || w == "DROP")
                    {
                        // ALTER TABLE ... ALTER COLUMN / DROP COLUMN, ALTER ROLE ... DROP MEMBER; no ALTER DATABASE has them
                        if (first == "ALTER" && !(list.Count > 1 && list[1].IsWord("DATABASE"))) boundary = false;
                    }
                    else if (w == "IF")
                    {
                        // DROP TABLE IF EXISTS ...
                        if ((first == "DROP" || first == "CREATE") && list.Count == 2) boundary = false;
                    }
                    else if (w == "ROLLBACK")
                    {
                        // ALTER DATABASE ... SET OFFLINE WITH ROLLBACK IMMEDIATE
                        if (first == "ALTER" && prev.IsWord("WITH")) boundary = false;
                    }
                    else if (w == "FETCH")
                    {
                        if (prev.IsWord("ROWS") || prev.IsWord("ROW")) boundary = false;
                    }
                    if (boundary) break;
                }
                if (list.Count == 0 && t.Kind == TokKind.Word)
                {
                    first = t.Upper;
                    permissions = first == "GRANT" || first == "REVOKE" || first == "DENY";
                    if (first == "CREATE" || first == "ALTER")
                    {
                        int k = 1;
                        if (Peek(k).IsWord("OR") && Peek(k + 1).IsWord("ALTER")) k += 2;
                        var what = Peek(k);
                        if (what.IsWord("PROC") || what.IsWord("PROCEDURE") || what.IsWord("FUNCTION") || what.IsWord("TRIGGER") || what.IsWord("VIEW"))
                            module = true;
                    }
                }
                if (t.IsOp("(")) depth++;
                else if (t.IsOp(")")) depth--;
                else if (t.IsWord("CASE")) caseDepth++;
                else if (t.IsWord("END") && caseDepth > 0) caseDepth--;
                else if (depth == 0 && first == "INSERT" && (t.IsWord("VALUES") || t.IsWord("SELECT"))) insertSource = true;
                else if (depth == 0 && (t.IsWord("TO") || t.IsWord("FROM"))) permissions = false;
                list.Add(t);
                _i++;
            }
            return list;
        }
    }
}

// Stand-in for SQL Server (stubs/SqlServer): splits T-SQL text into tokens.
using System;
using System.Collections.Generic;
using System.Text;

namespace SqlServerStandIn.TSql
{
    enum TokKind
    {
        Word,       // bare word: keyword or identifier (also #temp names)
        QIdent,     // [bracketed] or "quoted" identifier; Text holds the name
        Var,        // @name
        SysVar,     // @@name
        Str,        // 'text' or N'text'; Text holds the value
        Num,        // 12, 1.5, 1e3
        Bin,        // 0x1234; Text holds the hex digits
        Op,         // punctuation and operators
        End
    }

    sealed class Token
    {
        public TokKind Kind;
        public string Text;
        public bool Unicode;   // N'...'
        public int Pos;

        public Token(TokKind kind, string text, int pos)
        {
            Kind = kind;
            Text = text;
            Pos = pos;
        }

        public bool IsWord(string w) => Kind == TokKind.Word && string.Equals(Text, w, StringComparison.OrdinalIgnoreCase);
        public bool IsOp(string o) => Kind == TokKind.Op && Text == o;
        public bool IsName => Kind == TokKind.Word || Kind == TokKind.QIdent;
        public string Upper => Text.ToUpperInvariant();

        public override string ToString()
        {
            switch (Kind)
            {
                case TokKind.QIdent: return "[" + Text + "]";
                case TokKind.Str: return (Unicode ? "N'" : "'") + Text.Replace("'", "''") + "'";
                case TokKind.Bin: return "0x" + Text;
                default: return Text;
            }
        }
    }

    static class Lexer
    {
        public static List<Token> Tokenize(string sql)
        {
            var list = new List<Token>();
            int i = 0, n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && sql[i + 1] == '-')
                {
                    while (i < n && sql[i] != '\n') i++;
                    continue;
                }
                if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    int depth = 0;
                    while (i < n)
                    {
                        if (i + 1 < n && sql[i] == '/' && sql[i + 1] == '*') { depth++; i += 2; }
                        else if (i + 1 < n && sql[i] == '*' && sql[i + 1] == '/') { depth--; i += 2; if (depth == 0) break; }
                        else i++;
                    }
                    continue;
                }
                int start = i;
                if ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'')
                {
                    i++;
                    list.Add(new Token(TokKind.Str, ReadQuoted(sql, ref i, '\'', '\''), start) { Unicode = true });
                    continue;
                }
                if (c == '\'')
                {
                    list.Add(new Token(TokKind.Str, ReadQuoted(sql, ref i, '\'', '\''), start));
                    continue;
                }
                if (c == '[')
                {
                    list.Add(new Token(TokKind.QIdent, ReadQuoted(sql, ref i, '[', ']'), start));
                    continue;
                }
                // Double quotes always give an identifier, as SQL Server does with
                // QUOTED_IDENTIFIER ON; there is no OFF mode here in which "text" is a string.
                if (c == '"')
                {
                    list.Add(new Token(TokKind.QIdent, ReadQuoted(sql, ref i, '"', '"'), start));
                    continue;
                }
                if (c == '0' && i + 1 < n && (sql[i + 1] == 'x' || sql[i + 1] == 'X'))
                {
                    i += 2;
                    int s = i;
                    while (i < n && Uri.IsHexDigit(sql[i])) i++;
                    list.Add(new Token(TokKind.Bin, sql.Substring(s, i - s), start));
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    if (i < n && (sql[i] == 'e' || sql[i] == 'E') && i + 1 < n &&
                        (char.IsDigit(sql[i + 1]) || ((sql[i + 1] == '+' || sql[i + 1] == '-') && i + 2 < n && char.IsDigit(sql[i + 2]))))
                    {
                        i += 2;
                        while (i < n && char.IsDigit(sql[i])) i++;
                    }
                    list.Add(new Token(TokKind.Num, sql.Substring(start, i - start), start));
                    continue;
                }
                if (c == '@')
                {
                    bool sys = i + 1 < n && sql[i + 1] == '@';
                    i += sys ? 2 : 1;
                    while (i < n && IsWordChar(sql[i])) i++;
                    list.Add(new Token(sys ? TokKind.SysVar : TokKind.Var, sql.Substring(start, i - start), start));
                    continue;
                }
                if (IsWordStart(c))
                {
                    i++;
                    while (i < n && IsWordChar(sql[i])) i++;
                    list.Add(new Token(TokKind.Word, sql.Substring(start, i - start), start));
                    continue;
                }
                string two = i + 1 < n ? sql.Substring(i, 2) : null;
                // T-SQL's %=, &=, ^= and |= are not among these pairs, so each comes out as two
                // single-character Op tokens.
                if (two == "<>" || two == "!=" || two == "<=" || two == ">=" || two == "!<" || two == "!>" || two == "::" ||
                    two == "+=" || two == "-=" || two == "*=" || two == "/=")
                {
                    list.Add(new Token(TokKind.Op, two, start));
                    i += 2;
                    continue;
                }
                list.Add(new Token(TokKind.Op, c.ToString(), start));
                i++;
            }
            list.Add(new Token(TokKind.End, "", n));
            return list;
        }

        static bool IsWordStart(char c) => char.IsLetter(c) || c == '_' || c == '#';
        static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$' || c == '@';

        static string ReadQuoted(string sql, ref int i, char open, char close)
        {
            var sb = new StringBuilder();
            i++;
            while (true)
            {
                if (i >= sql.Length) throw new SqlServerError(105, 15, $"Unclosed quotation mark after the character string '{sb}'.") { AbortsBatch = true };
                char c = sql[i];
                if (c == close)
                {
                    if (i + 1 < sql.Length && sql[i + 1] == close) { sb.Append(close); i += 2; continue; }
                    i++;
                    return sb.ToString();
                }
                sb.Append(c);
                i++;
            }
        }
    }
}

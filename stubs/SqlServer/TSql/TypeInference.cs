// Stand-in for SQL Server (stubs/SqlServer): the SQL Server types of a query's result columns that
// PostgreSQL can't report. tinyint, datetime, smalldatetime, money and smallmoney are domains in the
// databases (see the conventions in Translator.cs); PostgreSQL reports a table column's origin, so a plain
// column keeps its type, but an expression over such a column (MAX([Level]), a CASE, a column of a derived
// table built from one, a UNION branch, CAST(NULL AS tinyint)) comes back as the domain's base type. The
// translator works these out from the T-SQL: the column's declared domain (asked of the host), the
// aggregate or function around it, the derived table it comes through. The executor takes such a type
// only where PostgreSQL's base type agrees with it (smallint for tinyint ...).
using System;
using System.Collections.Generic;
using System.Linq;

namespace SqlServerStandIn.TSql
{
    sealed partial class Translator
    {
        static readonly HashSet<string> KeptTypes = Set("tinyint datetime smalldatetime money smallmoney");
        static readonly HashSet<string> SourceEnd = Set("WHERE GROUP HAVING ORDER UNION EXCEPT INTERSECT OPTION FOR OFFSET");
        static readonly HashSet<string> SetOperators = Set("UNION EXCEPT INTERSECT");

        /// <summary>The sources of one FROM clause: derived tables (column -> type) and tables (emitted name).</summary>
        sealed class Sources
        {
            public readonly Dictionary<string, Dictionary<string, string>> Derived = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            public readonly Dictionary<string, string> Tables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>Per result column of a query: tinyint, datetime ... or null (PostgreSQL's type stands).</summary>
        List<string> ResultTypes(List<Node> items)
        {
            try
            {
                return QueryTypes(items).Select(c => c.type).ToList();
            }
            catch (Exception e) when (e is SqlServerError || e is ArgumentException || e is InvalidOperationException)
            {
                // A parse failure here gives an empty list, so every column keeps PostgreSQL's
                // type, whereas SQL Server itself always reports a type for each result column.
                return new List<string>();
            }
        }

        /// <summary>Name and type of each result column of a query (a SELECT, possibly with set operators); empty when unknown.</summary>
        List<(string name, string type)> QueryTypes(List<Node> items)
        {
            // (query) UNION (query): the first part names the columns; the others fill in types
            var parts = SplitTop(items, n => n.Tok != null && n.Tok.Kind == TokKind.Word && SetOperators.Contains(n.Tok.Text));
            List<(string name, string type)> result = null;
            foreach (var part in parts)
            {
                var p = part;
                while (p.Count > 0 && (p[0].IsWord("ALL") || p[0].IsWord("DISTINCT"))) p = p.Skip(1).ToList();
                List<(string, string)> cols = p.Count == 1 && p[0].IsGroup ? QueryTypes(p[0].Items) : SelectTypes(p);
                if (result == null) result = cols;
                else if (cols.Count == result.Count)
                    for (int k = 0; k < cols.Count; k++)
                        if (result[k].type == null) result[k] = (result[k].name, cols[k].Item2);
                if (result.Count == 0) break;
            }
            return result ?? new List<(string, string)>();
        }

        List<(string name, string type)> SelectTypes(List<Node> items)
        {
            var none = new List<(string, string)>();
            int s = items.FindIndex(n => n.IsWord("SELECT"));
            if (s < 0) return none;
            var sources = new Sources();
            if (items[0].IsWord("WITH"))
            {
                // WITH name [(columns)] AS (query), ...
                for (int k = 1; k < s; k++)
                    if (items[k].IsWord("AS") && k + 1 < s && items[k + 1].IsGroup && items[k - 1].Tok != null && items[k - 1].Tok.IsName)
                        sources.Derived[items[k - 1].Tok.Text] = Named(QueryTypes(items[k + 1].Items));
            }
            int k0 = s + 1;
            while (k0 < items.Count && (items[k0].IsWord("DISTINCT") || items[k0].IsWord("ALL"))) k0++;
            if (k0 < items.Count && items[k0].IsWord("TOP"))
            {
                k0 += 2;
                while (k0 < items.Count && (items[k0].IsWord("PERCENT") || items[k0].IsWord("WITH") || items[k0].IsWord("TIES"))) k0++;
            }
            int end = k0;
            while (end < items.Count && !(items[end].Tok != null && items[end].Tok.Kind == TokKind.Word && ClauseEnd.Contains(items[end].Tok.Text))) end++;
            if (end < items.Count && items[end].IsWord("FROM")) ReadSources(items, end + 1, sources);
            var result = new List<(string, string)>();
            foreach (var item in SplitTop(items.GetRange(k0, end - k0), n => n.IsOp(",")))
            {
                if (item.Count == 0 || item.Any(n => n.IsOp("*"))) return none;   // SELECT *: the columns are PostgreSQL's to count
                result.Add(SelectItem(item, sources));
            }
            return result;
        }

        static Dictionary<string, string> Named(List<(string name, string type)> cols)
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var (name, type) in cols)
                if (name != null && !d.ContainsKey(name)) d[name] = type;
            return d;
        }

        /// <summary>FROM a [AS] x JOIN (query) [AS] y ON ... , b CROSS APPLY ...: the named sources.</summary>
        void ReadSources(List<Node> items, int k, Sources sources)
        {
            bool expectSource = true;
            while (k < items.Count)
            {
                var n = items[k];
                if (n.Tok != null && n.Tok.Kind == TokKind.Word && SourceEnd.Contains(n.Tok.Text)) return;
                if (n.IsOp(",") || n.IsWord("JOIN") || n.IsWord("APPLY"))
                {
                    expectSource = true;
                    k++;
                    continue;
                }
                if (!expectSource)
                {
                    k++;
                    continue;
                }
                expectSource = false;
                Dictionary<string, string> derived = null;
                string table = null, implicitName = null;
                if (n.IsGroup)
                {
                    if (n.Items.Any(x => x.IsWord("SELECT"))) derived = Named(QueryTypes(n.Items));
                    k++;
                }
                else if (n.Tok != null && n.Tok.IsName)
                {
                    var parts = new List<Token> { n.Tok };
                    k++;
                    while (k + 1 < items.Count && items[k].IsOp(".") && items[k + 1].Tok != null && items[k + 1].Tok.IsName)
                    {
                        parts.Add(items[k + 1].Tok);
                        k += 2;
                    }
                    if (k < items.Count && items[k].IsGroup) { k++; continue; }   // a function
                    implicitName = parts[parts.Count - 1].Text;
                    if (sources.Derived.TryGetValue(implicitName, out var cte) && parts.Count == 1) derived = cte;
                    else if (SystemViews.Expand(parts, _host.Database) == null) table = QualifiedName(parts);
                }
                else
                {
                    k++;
                    continue;
                }
                if (k < items.Count && items[k].IsWord("AS")) k++;
                string alias = implicitName;
                if (k < items.Count && items[k].Tok != null && items[k].Tok.IsName && !TsqlKeywords.Contains(items[k].Tok.Text))
                    alias = items[k++].Tok.Text;
                if (alias == null) continue;
                if (derived != null) sources.Derived[alias] = derived;
                else if (table != null) sources.Tables[alias] = table;
            }
        }

        (string name, string type) SelectItem(List<Node> item, Sources sources)
        {
            string name = null;
            var expr = item;
            int c = item.Count;
            if (c >= 3 && item[c - 2].IsWord("AS") && item[c - 1].Tok != null && (item[c - 1].Tok.IsName || item[c - 1].Tok.Kind == TokKind.Str))
            {
                name = item[c - 1].Tok.Text;
                expr = item.GetRange(0, c - 2);
            }
            else if (c >= 3 && item[0].Tok != null && item[0].Tok.IsName && item[1].IsOp("="))
            {
                name = item[0].Tok.Text;
                expr = item.GetRange(2, c - 2);
            }
            else if (c >= 2 && item[c - 1].Tok != null && item[c - 1].Tok.IsName && !item[c - 2].IsOp(".") &&
                     !TsqlKeywords.Contains(item[c - 1].Tok.Text) && (item[c - 2].IsGroup || (item[c - 2].Tok != null && item[c - 2].Tok.Kind != TokKind.Op)))
            {
                name = item[c - 1].Tok.Text;
                expr = item.GetRange(0, c - 1);
            }
            if (name == null && ColumnRef(expr, out var col)) name = col.Last().Text;
            return (name, ExprType(expr, sources));
        }

        static bool ColumnRef(List<Node> expr, out List<Token> parts)
        {
            parts = new List<Token>();
            for (int k = 0; k < expr.Count; k++)
            {
                if (k % 2 == 0 ? !(expr[k].Tok != null && expr[k].Tok.IsName) : !expr[k].IsOp(".")) return false;
                if (k % 2 == 0) parts.Add(expr[k].Tok);
            }
            return expr.Count % 2 == 1 && parts.Count <= 3;
        }

        /// <summary>tinyint, datetime ... when the expression keeps such a type, else null.</summary>
        string ExprType(List<Node> expr, Sources sources)
        {
            if (expr.Count == 0) return null;
            if (ColumnRef(expr, out var parts)) return ColumnType(parts, sources);
            if (expr.Count == 1 && expr[0].IsGroup)
            {
                var inner = expr[0].Items;
                if (inner.Any(x => x.IsWord("SELECT"))) return QueryTypes(inner).Select(x => x.type).FirstOrDefault();
                return ExprType(inner, sources);
            }
            if (expr.Count == 2 && expr[0].Tok != null && expr[0].Tok.IsName && expr[1].IsGroup)
            {
                var args = SplitArgs(expr[1].Items);
                switch (expr[0].Tok.Upper)
                {
                    case "MAX":
                    case "MIN":
                        return args.Count == 1 ? ExprType(args[0].Where(x => !x.IsWord("DISTINCT") && !x.IsWord("ALL")).ToList(), sources) : null;
                    case "ISNULL":
                    case "COALESCE":
                        // Both functions take the first argument that has a kept type. SQL Server
                        // instead gives ISNULL the type of its first argument, and COALESCE the
                        // type of highest precedence among all its arguments.
                        return args.Select(a => ExprType(a, sources)).FirstOrDefault(t => t != null);
                    case "CAST":
                    case "TRY_CAST":
                        {
                            int asIdx = args.Count == 1 ? args[0].FindLastIndex(x => x.IsWord("AS")) : -1;
                            return asIdx >= 0 && asIdx + 1 < args[0].Count ? Kept(args[0][asIdx + 1]) : null;
                        }
                    case "CONVERT":
                    case "TRY_CONVERT":
                        return args.Count >= 2 && args[0].Count >= 1 ? Kept(args[0][0]) : null;
                    default:
                        return null;
                }
            }
            if (expr[0].IsWord("CASE") && expr[expr.Count - 1].IsWord("END"))
            {
                // the first THEN or ELSE branch that keeps a type
                for (int k = 1; k < expr.Count; k++)
                {
                    if (!expr[k].IsWord("THEN") && !expr[k].IsWord("ELSE")) continue;
                    int e = k + 1;
                    while (e < expr.Count - 1 && !expr[e].IsWord("WHEN") && !expr[e].IsWord("ELSE")) e++;
                    var t = ExprType(expr.GetRange(k + 1, e - k - 1), sources);
                    if (t != null) return t;
                }
            }
            return null;
        }

        static string Kept(Node typeNode)
        {
            var name = typeNode.Tok != null && typeNode.Tok.IsName ? typeNode.Tok.Text.ToLowerInvariant() : null;
            return name != null && KeptTypes.Contains(name) ? name : null;
        }

        string ColumnType(List<Token> parts, Sources sources)
        {
            string column = parts[parts.Count - 1].Text;
            if (parts.Count >= 2)
            {
                string q = parts[parts.Count - 2].Text;
                if (sources.Derived.TryGetValue(q, out var d)) return d.TryGetValue(column, out var t) ? t : null;
                if (sources.Tables.TryGetValue(q, out var table)) return Kept(_host.ColumnDomain(table, column));
                return null;
            }
            foreach (var d in sources.Derived.Values)
                if (d.TryGetValue(column, out var t)) return t;
            // an unqualified column names one table's column (else SQL Server calls it ambiguous)
            var found = sources.Tables.Values.Distinct().Select(t => Kept(_host.ColumnDomain(t, column))).Where(t => t != null).Distinct().ToList();
            return found.Count == 1 ? found[0] : null;
        }

        static string Kept(string domain) => domain != null && KeptTypes.Contains(domain) ? domain : null;

        static List<List<Node>> SplitTop(List<Node> items, Func<Node, bool> separator)
        {
            var result = new List<List<Node>> { new List<Node>() };
            foreach (var n in items)
            {
                if (separator(n)) result.Add(new List<Node>());
                else result[result.Count - 1].Add(n);
            }
            return result;
        }
    }
}

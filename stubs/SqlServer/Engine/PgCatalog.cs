// Stand-in for SQL Server (stubs/SqlServer): what the stand-in reads from PostgreSQL's catalog, once per
// connection: function signatures (procedures, table-valued and scalar functions), the identity column of
// a table (for SCOPE_IDENTITY()), and the declared domain types of table columns (tinyint, datetime ...),
// by column number (result columns that PostgreSQL traces to a table) and by name (the translator's
// type inference).
using System;
using System.Collections.Generic;
using System.Linq;
using Npgsql;

namespace SqlServerStandIn.Engine
{
    sealed class PgArg
    {
        public string Name;     // lower case, may be empty
        public char Mode;       // i, o, b (inout), v (variadic), t (table column)
        public string Type;     // format_type(): integer, character varying, tinyint ...
        public bool HasDefault;
    }

    sealed class PgFunction
    {
        public string Schema, Name;
        public bool IsProcedure;
        public bool ReturnsSet;
        public string ReturnType;
        public List<PgArg> Args = new List<PgArg>();
        public IEnumerable<PgArg> InArgs => Args.Where(a => a.Mode == 'i' || a.Mode == 'b' || a.Mode == 'v');
        public IEnumerable<PgArg> OutArgs => Args.Where(a => a.Mode == 'o' || a.Mode == 'b' || a.Mode == 't');
        public string QualifiedName => TSql.Translator.Ident(Schema) + "." + TSql.Translator.Ident(Name);
    }

    sealed class PgCatalog
    {
        readonly Dictionary<string, List<PgFunction>> _functions = new Dictionary<string, List<PgFunction>>();
        readonly Dictionary<string, string> _identity = new Dictionary<string, string>();
        readonly Dictionary<uint, Dictionary<int, string>> _domains = new Dictionary<uint, Dictionary<int, string>>();
        readonly Dictionary<string, Dictionary<string, string>> _columnDomains = new Dictionary<string, Dictionary<string, string>>();

        public void Clear()
        {
            _functions.Clear();
            _identity.Clear();
            _domains.Clear();
            _columnDomains.Clear();
        }

        /// <summary>Overloads of schema.name (schema null: dbo, then public).</summary>
        public List<PgFunction> Functions(NpgsqlConnection conn, string schema, string name)
        {
            string key = (schema ?? "") + "." + name;
            if (_functions.TryGetValue(key, out var list)) return list;
            list = new List<PgFunction>();
            const string sql =
                "SELECT n.nspname::text, p.prokind::text, p.proretset, format_type(p.prorettype, NULL), " +
                "coalesce(p.proargnames, ARRAY[]::text[]), coalesce(p.proargmodes::text[], ARRAY[]::text[]), " +
                "ARRAY(SELECT format_type(u.t, NULL) FROM unnest(coalesce(p.proallargtypes, p.proargtypes::oid[])) WITH ORDINALITY AS u(t, o) ORDER BY u.o), " +
                "p.pronargs, p.pronargdefaults " +
                "FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace " +
                "WHERE p.proname = @n AND (n.nspname = @s OR (@s = '' AND n.nspname IN ('dbo', 'public'))) " +
                "ORDER BY (n.nspname = 'dbo') DESC, p.oid";
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                cmd.Parameters.AddWithValue("n", name);
                cmd.Parameters.AddWithValue("s", schema ?? "");
                using (var r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        var f = new PgFunction
                        {
                            Schema = r.GetString(0),
                            Name = name,
                            IsProcedure = r.GetString(1) == "p",
                            ReturnsSet = r.GetBoolean(2),
                            ReturnType = r.GetString(3)
                        };
                        var names = (string[])r.GetValue(4);
                        var modes = (string[])r.GetValue(5);
                        var types = (string[])r.GetValue(6);
                        int nIn = r.GetInt16(7), nDefaults = r.GetInt16(8);
                        int inIndex = 0;
                        for (int k = 0; k < types.Length; k++)
                        {
                            var a = new PgArg
                            {
                                Name = k < names.Length ? (names[k] ?? "") : "",
                                Mode = k < modes.Length ? modes[k][0] : 'i',
                                Type = types[k]
                            };
                            if (a.Mode == 'i' || a.Mode == 'b' || a.Mode == 'v')
                            {
                                a.HasDefault = inIndex >= nIn - nDefaults;
                                inIndex++;
                            }
                            f.Args.Add(a);
                        }
                        list.Add(f);
                    }
                }
            }
            // only the first schema that has the name counts
            if (list.Count > 0) list = list.Where(f => f.Schema == list[0].Schema).ToList();
            _functions[key] = list;
            return list;
        }

        /// <summary>The column that takes the identity (or serial) value of a table, or null.</summary>
        public string IdentityColumn(NpgsqlConnection conn, string table)
        {
            if (_identity.TryGetValue(table, out var col)) return col;
            const string sql =
                "SELECT a.attname::text FROM pg_attribute a WHERE a.attrelid = to_regclass(@t) AND a.attnum > 0 AND NOT a.attisdropped " +
                "AND pg_get_serial_sequence(a.attrelid::regclass::text, a.attname) IS NOT NULL ORDER BY a.attnum LIMIT 1";
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                cmd.Parameters.AddWithValue("t", table);
                col = cmd.ExecuteScalar() as string;
            }
            _identity[table] = col;
            return col;
        }

        /// <summary>The domain type name of a column of a table or view (name as emitted: dbo.person), or null.</summary>
        public string ColumnDomain(NpgsqlConnection conn, string table, string column)
        {
            if (!_columnDomains.TryGetValue(table, out var map))
            {
                map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                const string sql =
                    "SELECT a.attname::text, t.typname::text FROM pg_attribute a JOIN pg_type t ON t.oid = a.atttypid " +
                    "WHERE a.attrelid = to_regclass(@t) AND a.attnum > 0 AND NOT a.attisdropped AND t.typtype = 'd'";
                using (var cmd = new NpgsqlCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("t", table);
                    using (var r = cmd.ExecuteReader())
                        while (r.Read()) map[r.GetString(0)] = r.GetString(1);
                }
                _columnDomains[table] = map;
            }
            return map.TryGetValue(column.Trim('"'), out var domain) ? domain : null;
        }

        /// <summary>Domain type names of the columns of a table or view (attnum -> name), for the ones declared with a domain.</summary>
        public Dictionary<int, string> Domains(NpgsqlConnection conn, uint tableOid)
        {
            if (_domains.TryGetValue(tableOid, out var map)) return map;
            map = new Dictionary<int, string>();
            const string sql =
                "SELECT a.attnum::int, t.typname::text FROM pg_attribute a JOIN pg_type t ON t.oid = a.atttypid " +
                "WHERE a.attrelid = @o AND a.attnum > 0 AND t.typtype = 'd'";
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                cmd.Parameters.AddWithValue("o", NpgsqlTypes.NpgsqlDbType.Oid, tableOid);
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) map[r.GetInt32(0)] = r.GetString(1);
            }
            _domains[tableOid] = map;
            return map;
        }
    }
}

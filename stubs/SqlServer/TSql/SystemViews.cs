// Stand-in for SQL Server (stubs/SqlServer): the system catalog views that the product's code reads
// (sys.databases, sys.master_files, master.dbo.sysdatabases, sys.syslogins, sys.server_principals,
// sys.database_principals, sys.sysusers, sys.database_role_members, master..sysprocesses), each a subquery
// over PostgreSQL's catalogs with the columns the callers read:
// - a database is a PostgreSQL database (not the templates, not "postgres"); database_id is its oid, as
//   DB_ID() and DB_NAME() have it; it is OFFLINE while it takes no connections (ALTER DATABASE ... SET OFFLINE);
//   its files are one ROWS file (size in 8 KB pages: pg_database_size, when the login may connect) and one
//   LOG file (size unknown: PostgreSQL's write-ahead log is the cluster's); physical names lie in the data
//   directory when the login may read that setting (pg_read_all_settings); create_date is unknown (NULL);
// - a login (server principal) is a PostgreSQL role that can log in, other than an application role;
//   sysadmin means superuser;
// - the principals of a database: its owner and the logins granted CONNECT on it (users, as CREATE USER
//   grants it), the roles that can't log in (database roles) and its application roles (login roles
//   marked with ApplicationRoleComment by CREATE APPLICATION ROLE, which are no logins); role membership
//   is PostgreSQL's;
// - a process (sysprocesses) is a session of this stand-in: a PostgreSQL connection whose application_name
//   is ApplicationName(spid) of this process; dbid is the oid of its database, as DB_ID() has it.
// Names compare case-insensitively (pg_temp.tsql_ci, one of the stand-in's helpers), as in SQL Server.
// Server-wide views answer from any catalog; the database-level ones (database_principals, sysusers,
// database_role_members) answer for the catalog that the name gives ([TIMECARD].[sys].[sysusers]).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SqlServerStandIn.TSql
{
    static class SystemViews
    {
        const string Ci = " COLLATE pg_temp.tsql_ci";
        const string Databases = "pg_database d WHERE NOT d.datistemplate AND d.datname <> 'postgres'";
        /// <summary>PostgreSQL's data directory, when the login may read that setting (else NULL).</summary>
        public const string DataDir = "CASE WHEN pg_has_role('pg_read_all_settings', 'USAGE') THEN current_setting('data_directory') END";

        static readonly string ProcessId = Process.GetCurrentProcess().Id.ToString(System.Globalization.CultureInfo.InvariantCulture);

        const string ApplicationNamePrefix = "sqlserver-standin ";

        /// <summary>The application_name of the PostgreSQL connection of session spid of this process (sysprocesses, KILL).</summary>
        public static string ApplicationName(int spid) => ApplicationNamePrefix + spid + " " + ProcessId;

        /// <summary>The comment (COMMENT ON ROLE) that marks a role as an application role of a database; the database's PostgreSQL name follows.</summary>
        public const string ApplicationRoleComment = "SQL Server application role of database ";

        const string AppRole = "coalesce(shobj_description(r.oid, 'pg_authid'), '') LIKE '" + ApplicationRoleComment + "%'";

        static string Text(string expr) => "CAST(" + expr + " AS text)" + Ci;
        static string Int(string oidExpr) => "CAST(CAST(" + oidExpr + " AS bigint) AS integer)";

        static readonly string DatabasesView =
            "SELECT " + Text("d.datname") + " AS name, " + Int("d.oid") + " AS database_id, CAST(NULL AS timestamp(3)) AS create_date, " +
            Text("CASE WHEN d.datallowconn THEN 'ONLINE' ELSE 'OFFLINE' END") + " AS state_desc FROM " + Databases;

        static readonly string SysDatabasesView =
            "SELECT " + Text("d.datname") + " AS name, " + Int("d.oid") + " AS dbid, CAST(NULL AS timestamp(3)) AS crdate, " +
            "CAST(" + DataDir + " || '/base/' || d.oid AS text) AS filename FROM " + Databases;

        static readonly string MasterFilesView =
            "SELECT " + Int("d.oid") + " AS database_id, f.file_id, CAST(f.type AS smallint) AS type, " + Text("f.type_desc") + " AS type_desc, " +
            Text("d.datname || f.suffix") + " AS name, " +
            "CAST(CASE WHEN f.type = 0 THEN " + DataDir + " || '/base/' || d.oid ELSE " + DataDir + " || '/pg_wal' END AS text) AS physical_name, " +
            "CASE WHEN f.type = 0 AND has_database_privilege(d.oid, 'CONNECT') THEN CAST(pg_database_size(d.oid) / 8192 AS integer) END AS size, " +
            Text("CASE WHEN d.datallowconn THEN 'ONLINE' ELSE 'OFFLINE' END") + " AS state_desc " +
            "FROM pg_database d CROSS JOIN (VALUES (1, 0, 'ROWS', ''), (2, 1, 'LOG', '_log')) AS f(file_id, type, type_desc, suffix) " +
            "WHERE NOT d.datistemplate AND d.datname <> 'postgres'";

        const string Logins = "pg_roles r WHERE r.rolcanlogin AND r.rolname !~ '^pg_' AND NOT " + AppRole;

        static readonly string SysLoginsView =
            "SELECT " + Text("r.rolname") + " AS name, " + Text("r.rolname") + " AS loginname, " +
            "CASE WHEN r.rolsuper THEN 1 ELSE 0 END AS sysadmin, 1 AS hasaccess, 0 AS isntname, 0 AS denylogin FROM " + Logins;

        static readonly string ServerPrincipalsView =
            "SELECT " + Text("r.rolname") + " AS name, " + Int("r.oid") + " AS principal_id, " + Text("'S'") + " AS type, " +
            Text("'SQL_LOGIN'") + " AS type_desc, false AS is_disabled FROM " + Logins;

        /// <summary>The roles that are principals of database {0} (a string literal), with r and d.</summary>
        const string PrincipalsOf =
            "pg_roles r JOIN pg_database d ON d.datname = {0} WHERE r.rolname !~ '^pg_' AND (NOT r.rolcanlogin OR r.oid = d.datdba OR " +
            "EXISTS (SELECT 1 FROM aclexplode(d.datacl) a WHERE a.grantee = r.oid AND a.privilege_type = 'CONNECT'))";

        static readonly string DatabasePrincipalsView =
            "SELECT " + Text("r.rolname") + " AS name, " + Int("r.oid") + " AS principal_id, " +
            Text("CASE WHEN " + AppRole + " THEN 'A' WHEN r.rolcanlogin THEN 'S' ELSE 'R' END") + " AS type, " +
            Text("CASE WHEN " + AppRole + " THEN 'APPLICATION_ROLE' WHEN r.rolcanlogin THEN 'SQL_USER' ELSE 'DATABASE_ROLE' END") + " AS type_desc, " +
            "CASE WHEN r.rolcanlogin THEN " + Text("'dbo'") + " END AS default_schema_name FROM " + PrincipalsOf;

        static readonly string SysUsersView =
            "SELECT " + Text("r.rolname") + " AS name, " + Int("r.oid") + " AS uid, CASE WHEN r.rolcanlogin THEN 1 ELSE 0 END AS islogin, " +
            "CASE WHEN r.rolcanlogin THEN 1 ELSE 0 END AS issqluser, CASE WHEN r.rolcanlogin THEN 0 ELSE 1 END AS issqlrole, 0 AS isapprole FROM " + PrincipalsOf;

        const string RoleMembersView =
            "SELECT CAST(CAST(m.roleid AS bigint) AS integer) AS role_principal_id, CAST(CAST(m.member AS bigint) AS integer) AS member_principal_id FROM pg_auth_members m";

        static readonly string SysProcessesView =
            "SELECT CAST(substring(a.application_name from '^" + ApplicationNamePrefix + "([0-9]+) ') AS smallint) AS spid, " + Int("a.datid") + " AS dbid " +
            "FROM pg_stat_activity a WHERE a.application_name ~ '^" + ApplicationNamePrefix + "[0-9]+ " + ProcessId + "$'";

        static readonly Dictionary<string, string> ServerWide = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "databases", DatabasesView },
            { "sysdatabases", SysDatabasesView },
            { "master_files", MasterFilesView },
            { "syslogins", SysLoginsView },
            { "server_principals", ServerPrincipalsView },
            { "database_role_members", RoleMembersView },
            { "sysprocesses", SysProcessesView }
        };

        static readonly Dictionary<string, string> PerDatabase = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "database_principals", DatabasePrincipalsView },
            { "sysusers", SysUsersView }
        };

        /// <summary>
        /// The subquery for a system view name (sys.x, db.sys.x, and the compatibility views sysdatabases, syslogins,
        /// sysusers and sysprocesses also as dbo.x, db..x or x), or null when the name is no such view.
        /// </summary>
        public static string Expand(IList<Token> parts, string currentCatalog)
        {
            if (parts.Count == 0 || parts.Count > 3 || parts.Last() == null) return null;
            string name = parts.Last().Text;
            string schema = parts.Count >= 2 ? parts[parts.Count - 2]?.Text : null;
            string catalog = parts.Count == 3 && parts[0] != null ? parts[0].Text : currentCatalog;
            bool compatibility = name.Equals("sysdatabases", StringComparison.OrdinalIgnoreCase) || name.Equals("syslogins", StringComparison.OrdinalIgnoreCase) ||
                                 name.Equals("sysusers", StringComparison.OrdinalIgnoreCase) || name.Equals("sysprocesses", StringComparison.OrdinalIgnoreCase);
            bool sys = schema != null && schema.Equals("sys", StringComparison.OrdinalIgnoreCase);
            if (!sys && !(compatibility && (schema == null || schema.Equals("dbo", StringComparison.OrdinalIgnoreCase))))
                return null;
            if (ServerWide.TryGetValue(name, out var sql)) return sql;
            if (PerDatabase.TryGetValue(name, out sql))
                return string.Format(sql, Translator.Literal(catalog.ToLowerInvariant()));
            return null;
        }
    }
}

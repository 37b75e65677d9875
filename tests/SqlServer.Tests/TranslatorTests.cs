using System.Collections.Generic;
using System.Linq;
using SqlServerStandIn.Tds;
using SqlServerStandIn.TSql;
using Xunit;

namespace SqlServerStandIn.Tests
{
    /// <summary>T-SQL as EF6's SQL Server provider and the product's code send it, and what PostgreSQL gets.</summary>
    public class TranslatorTests
    {
        /// <summary>Variables come back as @v_name; string variables start with @s.</summary>
        sealed class Host : ITranslatorHost
        {
            public string Database => "TestDb";
            public string BindVariable(string name) => "@v_" + name.TrimStart('@');
            public TdsType VariableType(string name) => name.StartsWith("@s") ? new TdsType(SqlKind.NVarChar, 200) : new TdsType(SqlKind.Int);
            public string TableVariable(string name) => name == "@keys" ? "pg_temp.tsql_tv_keys_1" : null;
            public string BindValue(object value, TdsType type) => "@bound";
            public string SystemVariable(string name) => "<" + name + ">";
            public string SystemFunction(string f, List<string> args, List<List<Node>> raw) => f == "SCOPE_IDENTITY" ? "<identity>" : null;
            public IList<string> FunctionArgumentTypes(string schema, string name, int argCount) =>
                schema == "dbo" && name == "fctminutes" && argCount == 2 ? new[] { "integer", "date" } : null;
            public string ColumnDomain(string table, string column) =>
                table == "dbo.person" && column.ToLowerInvariant() == "level" ? "tinyint" :
                table == "dbo.booking" && column.ToLowerInvariant() == "at" ? "datetime" : null;
        }

        static string Tr(string tsql) => new Translator(new Host()).Translate(Lexer.Tokenize(tsql)).Sql;

        [Theory]
        // brackets fold, own aliases keep their case, TOP -> LIMIT, bit literal untyped, LIKE -> ILIKE, N'' -> ''
        [InlineData(
            "SELECT TOP (1) [Extent1].[Id] AS [Id], [Extent1].[Name] AS [Name] FROM [dbo].[Person] AS [Extent1] WHERE ([Extent1].[Active] = 1) AND ([Extent1].[Name] LIKE @p__linq__0 ESCAPE N'~')",
            "SELECT extent1.id AS \"Id\" , extent1.name AS \"Name\" FROM dbo.person AS extent1 WHERE (extent1.active = '1') AND (extent1.name ILIKE @v_p__linq__0 ESCAPE '~') LIMIT (1)")]
        // derived-table aliases fold with their references; ORDER BY gets SQL Server's NULL order; OFFSET/FETCH stays
        [InlineData(
            "SELECT [Project1].[C1] AS [C1] FROM ( SELECT [Extent1].[Id] AS [Id], 1 AS [C1] FROM [dbo].[Person] AS [Extent1] ) AS [Project1] ORDER BY [Project1].[Id] DESC, [Project1].[C1] OFFSET 10 ROWS FETCH NEXT 5 ROWS ONLY",
            "SELECT project1.c1 AS \"C1\" FROM (SELECT extent1.id AS id , 1 AS c1 FROM dbo.person AS extent1) AS project1 ORDER BY project1.id DESC NULLS LAST , project1.c1 NULLS FIRST OFFSET 10 ROWS FETCH NEXT 5 ROWS ONLY")]
        // APPLY -> LATERAL; a table-valued function's arguments are cast to its declared parameter types
        [InlineData(
            "SELECT [Limit1].[Minutes] AS [Minutes] FROM [dbo].[Person] AS [Extent1] OUTER APPLY (SELECT TOP (1) [Extent2].[Minutes] AS [Minutes] FROM [dbo].[Booking] AS [Extent2] WHERE [Extent1].[Id] = [Extent2].[PersonId]) AS [Limit1] CROSS APPLY [dbo].[fctMinutes]([Extent1].[Id], @p0) AS [F]",
            "SELECT limit1.minutes AS \"Minutes\" FROM dbo.person AS extent1 LEFT JOIN LATERAL (SELECT extent2.minutes AS minutes FROM dbo.booking AS extent2 WHERE extent1.id = extent2.personid LIMIT (1)) AS limit1 ON TRUE CROSS JOIN LATERAL dbo.fctminutes(CAST(extent1.id AS integer), CAST(@v_p0 AS date)) AS f")]
        // COUNT keeps T-SQL's int, SUM its argument's type; table hints go
        [InlineData(
            "SELECT [GroupBy1].[A1] AS [C1] FROM ( SELECT COUNT(1) AS [A1], SUM([Extent1].[Minutes]) AS [A2] FROM [dbo].[Booking] AS [Extent1] WITH (NOLOCK) ) AS [GroupBy1]",
            "SELECT groupby1.a1 AS \"C1\" FROM (SELECT CAST(count(1) AS integer) AS a1 , pg_temp.tsql_sum(extent1.minutes) AS a2 FROM dbo.booking AS extent1) AS groupby1")]
        // bit casts, EXISTS, unaliased plain column of the own select list keeps its spelling
        [InlineData(
            "SELECT [Id], CASE WHEN (EXISTS (SELECT 1 AS [C1] FROM [dbo].[Person] AS [Extent1] WHERE N'x' = [Extent1].[Name])) THEN cast(1 as bit) ELSE cast(0 as bit) END AS [C1] FROM ( SELECT 1 AS X ) AS [SingleRowTable1]",
            "SELECT id AS \"Id\" , CASE WHEN (EXISTS (SELECT 1 AS c1 FROM dbo.person AS extent1 WHERE 'x' = extent1.name)) THEN CAST(1 AS boolean) ELSE CAST(0 AS boolean) END AS \"C1\" FROM (SELECT 1 AS x) AS singlerowtable1")]
        public void Translates_EF_query_shapes(string tsql, string pg) => Assert.Equal(pg, Tr(tsql));

        [Theory]
        // + joins strings when a string stands in the chain, and adds numbers otherwise
        [InlineData(
            "SELECT [E].[FirstName] + N' ' + [E].[LastName] AS [C1], [E].[A] + [E].[B] AS [C2], RIGHT('000' + CONVERT(varchar(255), @y), 4) + '-' + @sName AS [C3] FROM [dbo].[Person] AS [E]",
            "SELECT e.firstname || ' ' || e.lastname AS \"C1\" , e.a + e.b AS \"C2\" , \"right\"('000' || CAST(@v_y AS varchar(255)), 4) || '-' || @v_sName AS \"C3\" FROM dbo.person AS e")]
        // canonical date functions, CONVERT with date styles (EF's TruncateTime of EF 6.1 included)
        [InlineData(
            "SELECT DATEADD(day, 1, [e].[Born]) AS d1, DATEDIFF(minute, [e].[Created], SysDateTime()) AS d2, DATEPART(weekday, [e].[Born]) AS d3, CONVERT(VARCHAR(20), [e].[Created], 103) AS d4, convert(datetime2, '2007-08-14 18:07:06.0000000', 121) AS d5, convert (datetime2, convert(varchar(255), [e].[Created], 102) ,  102) AS d6 FROM dbo.Person e",
            "SELECT (e.born + (1) * interval '1 day') AS \"d1\" , CAST(floor(date_part('epoch', CAST(clock_timestamp() AS timestamp)) / 60) - floor(date_part('epoch', e.created) / 60) AS integer) AS \"d2\" , CAST(date_part('dow', e.born) + 1 AS integer) AS \"d3\" , CAST(to_char(e.created, 'DD/MM/YYYY') AS varchar(20)) AS \"d4\" , CAST('2007-08-14 18:07:06.0000000' AS timestamp) AS \"d5\" , CAST(to_timestamp(CAST(to_char(e.created, 'YYYY.MM.DD') AS varchar(255)), 'YYYY.MM.DD') AS timestamp) AS \"d6\" FROM dbo.person e")]
        // names that PostgreSQL reserves are quoted in lower case; ORDER BY an own alias; ISNULL, LEN, CHARINDEX, binary literal
        [InlineData(
            "SELECT [From], [End] AS [End], ISNULL(x.[Value], 0) v, LEN(x.s) l, CHARINDEX('a', x.s) c, 0x0A0B b FROM dbo.t x ORDER BY [End]",
            "SELECT \"from\" AS \"From\" , \"end\" AS \"End\" , COALESCE(x.value, 0) v , length(rtrim(CAST(x.s AS text))) l , strpos(lower(x.s), lower('a')) c , '\\x0A0B'::bytea b FROM dbo.t x ORDER BY \"End\" NULLS FIRST")]
        public void Translates_strings_dates_and_names(string tsql, string pg) => Assert.Equal(pg, Tr(tsql));

        [Theory]
        // EF's insert: INTO added, bit literal untyped, @@ROWCOUNT and scope_identity() from the session
        [InlineData(
            "INSERT [dbo].[Person]([Name], [Active]) VALUES (@0, 1) SELECT [Id] FROM [dbo].[Person] WHERE @@ROWCOUNT > 0 AND [Id] = scope_identity()",
            "INSERT INTO dbo.person (name , active) VALUES (@v_0 , '1') SELECT id AS \"Id\" FROM dbo.person WHERE <@@ROWCOUNT> > 0 AND id = <identity>")]
        [InlineData("DELETE [dbo].[Person] WHERE ([Id] = @0)", "DELETE FROM dbo.person WHERE (id = @v_0)")]
        [InlineData(
            "UPDATE tblUSER SET Password = @pw, FailedLogins = 0 WHERE UserName = @un",
            "UPDATE tbluser SET password = @v_pw , failedlogins = '0' WHERE username = @v_un")]
        // OUTPUT -> RETURNING; OUTPUT INTO a table variable -> a data-changing CTE
        [InlineData("INSERT INTO Person (Name) OUTPUT inserted.Id VALUES (N'x')", "INSERT INTO person (name) VALUES ('x') RETURNING id AS \"Id\"")]
        [InlineData(
            "INSERT [dbo].[Posts]([Title]) OUTPUT inserted.[Id] INTO @keys VALUES (@0)",
            "WITH tsql_output AS (INSERT INTO dbo.posts (title) VALUES (@v_0) RETURNING id AS \"Id\") INSERT INTO pg_temp.tsql_tv_keys_1 SELECT * FROM tsql_output")]
        public void Translates_data_changes(string tsql, string pg) => Assert.Equal(pg, Tr(tsql));

        [Fact]
        public void Translates_the_products_checksum_query()
        {
            // 001/002 DeviceDataSource.GetABSENCEs
            Assert.Equal("SELECT bit_xor(hashtext(CAST(tblabsence AS text))) FROM tblabsence WHERE id IN ('0' , 5)",
                         Tr("SELECT CHECKSUM_AGG(CHECKSUM(*)) FROM tblABSENCE where id in (0,5)"));
        }

        [Fact]
        public void Names_of_another_catalog_are_refused_and_of_the_current_one_dropped()
        {
            var e = Assert.Throws<SqlServerError>(() => Tr("SELECT [Key] FROM [master].[dbo].[tblSETTINGS]"));
            Assert.Equal(40515, e.Number);
            Assert.Equal("SELECT name AS \"Name\" FROM dbo.person WHERE id = @v_p0", Tr("SELECT Name FROM [TESTDB].[dbo].[Person] WHERE Id = @p0"));
            // the product's schema brabenia is dbo (018 TimeCardDatabase.LoadDatabaseVersion)
            Assert.Equal("SELECT * FROM dbo.tblsettings WHERE key ILIKE 'timecard.database.version'",
                         Tr("Select * From brabenia.tblSETTINGS WHERE [Key] like 'timecard.database.version'"));
        }

        [Fact]
        public void System_views_become_subqueries_over_the_postgres_catalogs_also_of_another_catalog()
        {
            // 018 ContextTIMECARD.IsLoginOrUserNameExists, sent from the TIMECARD catalog
            var logins = new Translator(new Host()).Translate(Lexer.Tokenize("SELECT NAME FROM [master].[sys].[syslogins] WHERE NAME = @p0"));
            Assert.True(logins.NeedsHelpers);
            Assert.StartsWith("SELECT name AS \"NAME\" FROM (SELECT CAST(r.rolname AS text) COLLATE pg_temp.tsql_ci AS name", logins.Sql);
            Assert.EndsWith("FROM pg_roles r WHERE r.rolcanlogin AND r.rolname !~ '^pg_' AND NOT coalesce(shobj_description(r.oid, 'pg_authid'), '') " +
                            "LIKE 'SQL Server application role of database %') AS syslogins WHERE name = @v_p0", logins.Sql);
            // a database's own principals: those of the catalog named
            Assert.Contains("JOIN pg_database d ON d.datname = 'timecard'", Tr("SELECT NAME FROM [TIMECARD].[sys].[sysusers] WHERE NAME = @p0"));
            Assert.Contains("JOIN pg_database d ON d.datname = 'testdb'", Tr("SELECT name FROM sys.database_principals WHERE name = @loginname"));
            // the query's own alias names the subquery (018 CreateUserRW); no system view, no subquery
            Assert.EndsWith(") AS log WHERE log.name = 'x'", Tr("select loginname from master.dbo.syslogins as [log] where [log].[name] = 'x'"));
            Assert.EndsWith(") AS syslogins WHERE name = 'x'", Tr("SELECT name FROM master..syslogins WHERE name = 'x'"));
            Assert.Equal("SELECT * FROM sys.objects", Tr("SELECT * FROM sys.objects"));
        }

        static List<string> Types(string tsql) => new Translator(new Host()).Translate(Lexer.Tokenize(tsql)).ResultTypes;

        [Theory]
        // EF's Max(x => x.Level) over a tinyint column: through the aggregate and the derived table
        [InlineData("SELECT [GroupBy1].[A1] AS [C1] FROM ( SELECT MAX([Extent1].[Level]) AS [A1] FROM [dbo].[Person] AS [Extent1] ) AS [GroupBy1]", "tinyint")]
        // EF's UNION ALL of an Include: CAST(NULL AS tinyint) in one branch, the column in the other
        [InlineData("SELECT [UnionAll1].[C1] AS [C1], [UnionAll1].[Level] AS [C2] FROM (SELECT 1 AS [C1], CAST(NULL AS tinyint) AS [Level] FROM [dbo].[Booking] AS [Extent1] " +
                    "UNION ALL SELECT 2 AS [C1], [Extent2].[Level] AS [Level] FROM [dbo].[Person] AS [Extent2]) AS [UnionAll1]", "-|tinyint")]
        // ISNULL and CASE keep a datetime; COUNT and arithmetic don't keep a type; an unqualified column of the only table
        [InlineData("SELECT ISNULL(MAX(b.At), GETDATE()) AS LastAt, COUNT(*) n, CASE WHEN Minutes > 0 THEN At END, Level + 1 FROM dbo.Booking b JOIN dbo.Person p ON p.Id = b.PersonId", "datetime|-|datetime|-")]
        [InlineData("SELECT MIN(Level) FROM dbo.Person WHERE Id > 3", "tinyint")]
        // SELECT *: PostgreSQL's columns stand
        [InlineData("SELECT *, MAX(Level) FROM dbo.Person", "")]
        public void Infers_the_result_types_that_PostgreSQL_cannot_report(string tsql, string types) =>
            Assert.Equal(types, string.Join("|", Types(tsql).Select(t => t ?? "-")));

        [Fact]
        public void Session_context_keys_map_to_postgres_settings()
        {
            Assert.Equal("session_context.tcusername", Translator.SessionContextSetting("tcUserName"));
            Assert.Equal("session_context.tc_x2E_key", Translator.SessionContextSetting("tc.key"));
            Assert.Equal("SELECT NULLIF(current_setting('session_context.tc_deputy', true), '')", Tr("SELECT SESSION_CONTEXT(N'tc_deputy')"));
        }

        [Theory]
        // EF's insert batch is two statements
        [InlineData("INSERT [dbo].[X]([A]) VALUES (@0) SELECT [Id] FROM [dbo].[X] WHERE @@ROWCOUNT > 0", "INSERT|SELECT")]
        // INSERT ... SELECT and UPDATE ... SET stay one statement each; SET @x starts the next
        [InlineData("INSERT INTO t (a) SELECT b FROM u UPDATE t SET a = 1 SET @x = 2", "INSERT|UPDATE|SET")]
        // ALTER ROLE ... DROP MEMBER is one statement; IF/ELSE with blocks (018 CtxTcLogin)
        [InlineData("IF EXISTS (SELECT name FROM sys.database_principals WHERE name = @n) BEGIN ALTER ROLE [r] DROP MEMBER [x]; DROP USER [x] END ELSE PRINT 'no'", "IF(ALTER|DROP)ELSE(PRINT)")]
        // WITH ROLLBACK IMMEDIATE belongs to the ALTER DATABASE (018 TcDbRequestManager.LoadBak)
        [InlineData("IF EXISTS (SELECT name FROM master.dbo.sysdatabases WHERE name = N'X') alter database [X] set offline with rollback immediate", "IF(ALTER)")]
        // the CASE's END and ELSE don't end anything; UNION's SELECT continues
        [InlineData("SELECT CASE WHEN a = 1 THEN 2 ELSE 3 END FROM t UNION ALL SELECT 4 use x", "SELECT|USE")]
        public void Splits_batches_into_statements(string batch, string shape)
        {
            Assert.Equal(shape, Shape(BatchParser.Parse(batch)));
        }

        static string Shape(List<Stmt> list) => string.Join("|", list.Select(Shape));

        static string Shape(Stmt s)
        {
            switch (s)
            {
                case IfStmt i: return "IF(" + Shape(i.Then) + ")" + (i.Else != null ? "ELSE(" + Shape(i.Else) + ")" : "");
                case BlockStmt b: return Shape(b.Body);
                default: return ((SimpleStmt)s).Verb;
            }
        }
    }
}

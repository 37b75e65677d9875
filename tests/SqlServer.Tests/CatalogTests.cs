using System.Data.SqlClient;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.DbMgr.Direct;
using TcCore.DbConnectionString;
using Xunit;

namespace SqlServerStandIn.Tests
{
    /// <summary>The system views that the product's code reads, answered from PostgreSQL's catalogs.</summary>
    [Collection("stand-in")]
    public class CatalogTests
    {
        readonly StandIn _s;

        public CatalogTests(StandIn s)
        {
            _s = s;
        }

        [PgFact]
        public void Database_statistics_of_018_come_from_sys_databases_and_sys_master_files()
        {
            using (var db = new TimeCardDatabase(_s.ConnectionString()))
            {
                db.Connect();
                db.LoadDatabaseInfo();
                Assert.Equal(StandIn.Catalog, db.DatabaseInfo.Name);
                Assert.Equal(2, db.DatabaseInfo.Files);
                Assert.True(db.DatabaseInfo.Size > 0, db.DatabaseInfo.ToString());
            }
            using (var c = new SqlConnection(_s.ConnectionString()))
            {
                c.Open();
                // as the eAU database manager asks whether a database exists: names compare case-insensitively
                var exists = new SqlCommand("SELECT COUNT(*) FROM sys.databases WHERE name = @name", c);
                exists.Parameters.AddWithValue("@name", StandIn.Catalog.ToUpperInvariant());
                Assert.Equal(1, exists.ExecuteScalar());
                exists.Parameters[0].Value = "NoSuchCatalog";
                Assert.Equal(0, exists.ExecuteScalar());
            }
        }

        sealed class Context : ContextTIMECARD
        {
            public Context(string connection) : base(connection, false) { }
            public bool IsRole(string role, string login) => IsDbRoleByLogin(role, login);
        }

        [PgFact]
        public void Logins_users_and_role_members_are_found_also_through_another_catalogs_name()
        {
            using (var ctx = new Context(ConnectionStringFactory.Wrap(ConnectionStringFactory.TimecardModel, _s.ConnectionString())))
            {
                // [master].[sys].[syslogins], then [master].[sys].[sysusers] and [TIMECARD].[sys].[sysusers]
                Assert.True(ctx.IsLoginOrUserNameExists(StandIn.Login.ToUpperInvariant()));
                Assert.False(ctx.IsLoginOrUserNameExists("nobody_at_all"));
                // sys.database_role_members joined with sys.database_principals
                Assert.True(ctx.IsRole("STANDIN_TEST_ROLE", "Standin_Test"));
                Assert.False(ctx.IsRole("standin_test_role", "nobody_at_all"));
                Assert.Equal(DbRole.None, ctx.GetRole(StandIn.Login));
            }
        }
    }
}

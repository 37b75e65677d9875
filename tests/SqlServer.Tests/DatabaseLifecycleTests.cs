using System;
using System.Data.SqlClient;
using System.IO;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.DbMgr.Direct;
using TimeCard.Tests.Shared;
using Xunit;

namespace SqlServerStandIn.Tests
{
    /// <summary>
    /// A server of its own for the tests that create and drop TIMECARD and its logins (never those of the
    /// cluster of stubs/SqlServer/start-postgres.sh): the databases as create.sh makes them, behind the
    /// stand-in (tests/Shared), and a registry of its own (MONO_REGISTRY_PATH) for the settings that the
    /// product's TcDbRequestManager reads and writes.
    /// </summary>
    public sealed class ServerOfItsOwn : IDisposable
    {
        public readonly string Registry = Path.Combine(Path.GetTempPath(), "sqlserver-tests-registry-" + Guid.NewGuid().ToString("N"));
        public readonly TimeCardSqlServer Sql;

        public ServerOfItsOwn()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Registry);
            Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\SqlServerTests").Close();
            if (!Directory.Exists(Registry))
                throw new InvalidOperationException("Mono does not keep the registry in MONO_REGISTRY_PATH; the tests would change this machine's registry.");
            Sql = new TimeCardSqlServer(demo: false);
        }

        /// <summary>The instance as the product names it with its port (host\instance,port).</summary>
        public string Instance => "SQLTIMECARD," + Sql.Port;

        public SqlConnection Open(string catalog, string user = "sa", string password = null)
        {
            var c = new SqlConnection($@"Data Source=127.0.0.1\{Instance};Initial Catalog={catalog};User ID={user};Password={password ?? Sql.SaPassword};Pooling=false;Connect Timeout=10");
            c.Open();
            return c;
        }

        public void Dispose()
        {
            Sql.Dispose();
            try { Directory.Delete(Registry, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// CREATE/DROP DATABASE, SINGLE_USER, KILL and the logins, application role and rights of the create script, as the
    /// product's database installation and removal (018 TcDbRequestManager, DatabaseUtils) send them.
    /// </summary>
    public class DatabaseLifecycleTests : IClassFixture<ServerOfItsOwn>
    {
        readonly ServerOfItsOwn _s;

        public DatabaseLifecycleTests(ServerOfItsOwn s)
        {
            _s = s;
            _s.Sql.Check();
        }

        static object Scalar(SqlConnection c, string sql) => new SqlCommand(sql, c) { CommandTimeout = 60 }.ExecuteScalar();

        static int ErrorOf(Action a) => Assert.Throws<SqlException>(a).Number;

        static string CreateScript()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Directory.Build.props"))) dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "stubs", "InstallerHosts", "package", "Database", "TIMECARD_Create.sql");
        }

        [ClusterFact]
        public void TIMECARD_is_made_from_the_scripts_refused_twice_and_dropped_once_nobody_uses_it()
        {
            object eauTables = _s.Sql.Scalar("eau_timecard", "SELECT count(*) FROM pg_tables WHERE schemaname = 'dbo' AND tableowner = 'sa'");
            string pooled = $@"Data Source=127.0.0.1\{_s.Instance};Initial Catalog=TIMECARD;User ID=sa;Password={_s.Sql.SaPassword};Application Name=lifecycle";
            using (var sa = _s.Open("master"))
            {
                if (Scalar(sa, "SELECT DB_ID('TIMECARD')") is DBNull) Scalar(sa, "CREATE DATABASE TIMECARD");
                using (var idle = new SqlConnection(pooled))
                {
                    idle.Open();
                    Scalar(idle, "SELECT 1");
                }
                using (var other = _s.Open("TIMECARD"))
                {
                    Assert.Equal(1801, ErrorOf(() => Scalar(sa, "CREATE DATABASE TIMECARD")));
                    Assert.Equal(3702, ErrorOf(() => Scalar(sa, "DROP DATABASE TIMECARD")));

                    // 015 SQLServerInstaller.DeleteDatabase
                    Scalar(sa, "IF EXISTS (SELECT name from sys.databases WHERE name = 'TIMECARD' ) BEGIN ALTER DATABASE [TIMECARD] SET SINGLE_USER WITH ROLLBACK IMMEDIATE; END DROP DATABASE IF EXISTS TIMECARD;");

                    Assert.Throws<SqlException>(() => Scalar(other, "SELECT 1"));
                }
                Assert.Equal(0, Scalar(sa, "SELECT COUNT(*) FROM sys.databases WHERE name = 'TIMECARD'"));

                // laid out from stubs/SqlServer/databases, as the login sa
                Scalar(sa, "CREATE DATABASE TIMECARD");
                Assert.Equal("sa", _s.Sql.Scalar("timecard", "SELECT pg_get_userbyid(relowner)::text FROM pg_class WHERE oid = 'dbo.tblsettings'::regclass"));
            }

            // the pooled connection that was killed while idle is opened anew on the new TIMECARD
            using (var victim = new SqlConnection(pooled))
            {
                victim.Open();
                Assert.Equal("timecard.database.version", Scalar(victim, "SELECT KeyDbVersion FROM viewSettingsKeyname"));
                Assert.Equal(1, Scalar(victim, "SELECT COUNT(*) FROM master..SysProcesses WHERE SPId = @@SPID AND DBId = DB_ID()"));

                // its sessions killed, TIMECARD dropped, then the logins (DeinstallDatabase only logs its failures)
                new TcDbRequestManager("127.0.0.1", _s.Instance, "TIMECARD", "sa", _s.Sql.SaPassword).DeinstallDatabase();

                Assert.Throws<SqlException>(() => Scalar(victim, "SELECT 1"));
            }
            using (var sa = _s.Open("master"))
            {
                Assert.Equal(0, Scalar(sa, "SELECT COUNT(*) FROM sys.databases WHERE name = 'TIMECARD'"));
                // BrabeniaAgent's rights in eAU_TIMECARD and TIMECOLL went first, sa's tables there stay
                Assert.Equal(0, Scalar(sa, "SELECT COUNT(*) FROM sys.syslogins WHERE name IN ('BrabeniaAgent', 'BrabeniaApp')"));
            }
            Assert.Equal(eauTables, _s.Sql.Scalar("eau_timecard", "SELECT count(*) FROM pg_tables WHERE schemaname = 'dbo' AND tableowner = 'sa'"));
        }

        [ClusterFact]
        public void InstallDatabase_makes_the_logins_and_the_application_role_with_their_rights_on_dbo()
        {
            using (var sa = _s.Open("master"))
                Scalar(sa, "IF DB_ID('TIMECARD') IS NOT NULL BEGIN ALTER DATABASE [TIMECARD] SET SINGLE_USER WITH ROLLBACK IMMEDIATE; DROP DATABASE TIMECARD END");
            var manager = new TcDbRequestManager("127.0.0.1", _s.Instance, "TIMECARD", "sa", _s.Sql.SaPassword);

            DbInfo info = manager.InstallDatabase(out string agent, out string app, out string approle, CreateScript());

            Assert.Equal(new Version(26, 2, 8, 0), info.DatabaseVersion);
            using (var sa = _s.Open("TIMECARD"))
                Scalar(sa, "CREATE TABLE dbo.tblLATER (Id int NOT NULL)");
            using (var c = _s.Open("TIMECARD", "BrabeniaAgent", agent))
            {
                // the rights on the schema hold for what is made later too
                Scalar(c, "INSERT INTO tblLATER (Id) VALUES (1); UPDATE tblSETTINGS SET StringValue = StringValue WHERE [Key] = 'timecard.database.version'");
                Assert.Equal("A", Scalar(c, "SELECT type FROM sys.database_principals WHERE name = 'app_role_brabenia'"));
            }
            using (var c = _s.Open("TIMECARD", "BrabeniaApp", app))
            {
                Scalar(c, "EXEC sp_setapprole @rolename = 'app_role_brabenia', @password = '" + approle.Replace("'", "''") + "'");
                Assert.Equal(1, Scalar(c, "SELECT COUNT(*) FROM tblLATER"));
            }
        }
    }

    /// <summary>A fact that needs a PostgreSQL cluster of its own (tests/Shared); skipped with the reason when it can't be had.</summary>
    public sealed class ClusterFactAttribute : FactAttribute
    {
        public ClusterFactAttribute()
        {
            if (TimeCardSqlServer.Unavailable != null) Skip = TimeCardSqlServer.Unavailable;
        }
    }
}

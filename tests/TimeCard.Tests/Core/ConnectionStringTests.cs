/*
 * Checks the connection strings that ContextTIMECARD and ConnectionStringFactory build. Each test
 * parses the result twice: first with EntityConnectionStringBuilder for the entity wrapper
 * (provider and metadata), then with SqlConnectionStringBuilder for the inner SQL Server string.
 * Together they cover how server, instance, port, login and an initial connection string are
 * combined.
 */
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using Brabenia.TimeCard.DbMgr;
using TcCore.DbConnectionString;
using Xunit;

namespace Brabenia.TimeCard.Tests.Core
{
    public class ConnectionStringTests
    {
        [Fact]
        public void TimecardConnectionNamesTheModelTheServerAndTheLogin()
        {
            // Arguments are user, password, server, instance and catalog, in that order.
            string cs = ContextTIMECARD.CreateConnection("BrabeniaAgent", "pw", "dbhost", "SQLTIMECARD", "TIMECARD");

            var ef = new EntityConnectionStringBuilder(cs);
            Assert.Equal("System.Data.SqlClient", ef.Provider);
            // All three metadata resources are named after the model, here TIMECARD.
            Assert.Equal("res://*/TIMECARD.csdl|res://*/TIMECARD.ssdl|res://*/TIMECARD.msl", ef.Metadata);
            var sql = new SqlConnectionStringBuilder(ef.ProviderConnectionString);
            // Server and instance are joined with a backslash into one data source.
            Assert.Equal(@"dbhost\SQLTIMECARD", sql.DataSource);
            Assert.Equal("TIMECARD", sql.InitialCatalog);
            Assert.Equal("BrabeniaAgent", sql.UserID);
            Assert.Equal("pw", sql.Password);
            // The credentials given make this a SQL login, so integrated security stays off.
            Assert.False(sql.IntegratedSecurity);

            // The context takes its user name for the session context from the connection.
            using (var ctx = new ContextTIMECARD(cs, true))
            {
                Assert.Equal("BrabeniaAgent", ctx.Username);
            }
        }

        [Fact]
        public void APortReplacesTheInstance()
        {
            var sql = new SqlConnectionStringBuilder(new EntityConnectionStringBuilder(
                ContextTIMECARD.CreateConnection("sa", "pw", "127.0.0.1,14330", "SQLTIMECARD", "TIMECARD")).ProviderConnectionString);
            Assert.Equal("127.0.0.1,14330", sql.DataSource);

            string eau = ConnectionStringFactory.CreateEAUConnection(@"127.0.0.1\SQLTIMECARD", "pw", true, "14330", "EAU_User", "eAU_TIMECARD");
            var ef = new EntityConnectionStringBuilder(eau);
            Assert.Equal("res://*/eAU_TIMECARD.csdl|res://*/eAU_TIMECARD.ssdl|res://*/eAU_TIMECARD.msl", ef.Metadata);
            sql = new SqlConnectionStringBuilder(ef.ProviderConnectionString);
            Assert.Equal("127.0.0.1,14330", sql.DataSource);
            Assert.Equal("eAU_TIMECARD", sql.InitialCatalog);

            // Without the entity wrapper: the plain SQL Server connection string.
            sql = new SqlConnectionStringBuilder(ConnectionStringFactory.CreateEAUConnection("dbhost", "pw", false, null, "EAU_User", "eAU_TIMECARD"));
            Assert.Equal("dbhost", sql.DataSource);
            Assert.Equal("EAU_User", sql.UserID);
        }

        [Fact]
        public void AnInitialConnectionStringKeepsWhatTheCallerLeavesOpen()
        {
            // The initial string supplies the data source and catalog. The user and password
            // passed to CreateConnection override its login.
            string initial = "Data Source=other;Initial Catalog=TIMECARD_TEST;User ID=old;Password=old";
            var sql = new SqlConnectionStringBuilder(new EntityConnectionStringBuilder(
                ContextTIMECARD.CreateConnection("BrabeniaApp", "new", intialConnectionString: initial)).ProviderConnectionString);
            Assert.Equal("other", sql.DataSource);
            Assert.Equal("TIMECARD_TEST", sql.InitialCatalog);
            Assert.Equal("BrabeniaApp", sql.UserID);
            Assert.Equal("new", sql.Password);
        }
    }
}

using System;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;

namespace TcCore.DbConnectionString
{
    /// <summary>
    /// Builds the Entity Framework connection strings of the three database-first models: the
    /// SQL Server connection (server, login, database) wrapped with the model metadata that the
    /// shared assembly carries as resources (TIMECARD, eAU_TIMECARD, TIMECOLL).
    /// </summary>
    public static class ConnectionStringFactory
    {
        public const string Provider = "System.Data.SqlClient";
        public const string TimecardModel = "TIMECARD";
        public const string EAUModel = "eAU_TIMECARD";
        public const string TimecollModel = "TIMECOLL";

        /// <summary>
        /// The connection string of the TIMECARD model. host may carry a port ("host,port"); the
        /// instance is then not needed and left out. Values that are null are taken from
        /// intialConnectionString (an SQL Server or an Entity Framework connection string) when
        /// one is given.
        /// </summary>
        public static string CreateConnection(string login, string login_pwd, string host = null, string sqlinstance = null, string database = null, string intialConnectionString = null)
        {
            var sql = CreateSqlConnectionBuilder(login, login_pwd, host, sqlinstance, database, intialConnectionString);
            return Wrap(TimecardModel, sql.ConnectionString);
        }

        /// <summary>
        /// The connection string of the eAU_TIMECARD model (entityConnection true) or the plain
        /// SQL Server connection string of that database (false). datasource is the server (and
        /// instance); a port, when given, is put after it.
        /// </summary>
        public static string CreateEAUConnection(string datasource, string password, bool entityConnection, string port, string user, string database)
        {
            string host = datasource;
            if (!string.IsNullOrWhiteSpace(port) && host != null && !host.Contains(","))
            {
                // A port replaces the instance: SQL Server is then reached at host,port.
                int slash = host.IndexOf('\\');
                host = (slash >= 0 ? host.Substring(0, slash) : host) + "," + port.Trim();
            }
            var sql = CreateSqlConnectionBuilder(user, password, host, null, database, null);
            return entityConnection ? Wrap(EAUModel, sql.ConnectionString) : sql.ConnectionString;
        }

        /// <summary>
        /// The connection string of the old timeCard 6 database (TIMECOLL model).
        /// </summary>
        public static string CreateTimecollConnection(string login, string login_pwd, string host = null, string sqlinstance = null, string database = null)
        {
            var sql = CreateSqlConnectionBuilder(login, login_pwd, host, sqlinstance, database, null);
            return Wrap(TimecollModel, sql.ConnectionString);
        }

        /// <summary>
        /// The SQL Server part of a connection string: SQL Server authentication with the login,
        /// the server as "host\instance" (or "host,port"), the database as initial catalog.
        /// </summary>
        public static SqlConnectionStringBuilder CreateSqlConnectionBuilder(string login, string login_pwd, string host, string sqlinstance, string database, string intialConnectionString)
        {
            SqlConnectionStringBuilder sql;
            if (string.IsNullOrWhiteSpace(intialConnectionString))
            {
                sql = new SqlConnectionStringBuilder();
            }
            else if (intialConnectionString.IndexOf("provider connection string", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                sql = new SqlConnectionStringBuilder(new EntityConnectionStringBuilder(intialConnectionString).ProviderConnectionString);
            }
            else
            {
                sql = new SqlConnectionStringBuilder(intialConnectionString);
            }

            string dataSource = DataSource(host, sqlinstance);
            if (dataSource != null)
                sql.DataSource = dataSource;
            else if (string.IsNullOrEmpty(sql.DataSource))
                sql.DataSource = "localhost";

            if (database != null)
                sql.InitialCatalog = database;
            if (login != null)
                sql.UserID = login;
            if (login_pwd != null)
                sql.Password = login_pwd;

            sql.IntegratedSecurity = false;
            sql.MultipleActiveResultSets = true;
            return sql;
        }

        /// <summary>
        /// "host\instance", or host alone when it has no instance or carries a port; null when no
        /// host is given.
        /// </summary>
        public static string DataSource(string host, string sqlinstance)
        {
            if (string.IsNullOrWhiteSpace(host))
                return null;
            host = host.Trim();
            if (host.Contains(",") || host.Contains("\\") || string.IsNullOrWhiteSpace(sqlinstance))
                return host;
            return host + "\\" + sqlinstance.Trim();
        }

        /// <summary>
        /// Wraps an SQL Server connection string with the metadata resources of a model.
        /// </summary>
        public static string Wrap(string model, string providerConnectionString)
        {
            var builder = new EntityConnectionStringBuilder
            {
                Provider = Provider,
                Metadata = string.Format("res://*/{0}.csdl|res://*/{0}.ssdl|res://*/{0}.msl", model),
                ProviderConnectionString = providerConnectionString,
            };
            return builder.ConnectionString;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Brabenia.TimeCard.Core;
using NLog;
using TcCore.DbConnectionString;

namespace eAU_DbMgr.Direct
{
    /// <summary>
    /// Direct SQL on the server of the eAU database, the counterpart of TcDbRequestManager for
    /// eAU_TIMECARD: whether a database exists, and restoring a backup of it with a safety copy
    /// of its own ("eAU_temp.bak" in the backup folder, apart from TIMECARD's "temp.bak").
    /// </summary>
    public sealed class EAUDbRequestManager
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly SqlConnectionStringBuilder master;
        private readonly string database;

        /// <summary>The server and login of a SQL Server connection string (its database is the eAU database).</summary>
        public EAUDbRequestManager(string connectionString)
        {
            var builder = new SqlConnectionStringBuilder(connectionString);
            database = string.IsNullOrEmpty(builder.InitialCatalog) || builder.InitialCatalog == "master"
                ? DefaultValues.EAUTIMECARDDB_NAME
                : builder.InitialCatalog;
            master = new SqlConnectionStringBuilder(connectionString) { InitialCatalog = "master" };
        }

        public EAUDbRequestManager(string host, string instance, string db, string user, string pwd)
            : this(ConnectionStringFactory.CreateSqlConnectionBuilder(user, pwd, host, instance, db, null).ConnectionString)
        {
        }

        /// <summary>The safety copy taken before a restore.</summary>
        public static string TempBackupFile
        {
            get { return Path.Combine(new ApplicationProperties().Get(Settings.BackupPath), "eAU_temp.bak"); }
        }

        public bool DbExists(string dbName)
        {
            using (var connection = new SqlConnection(master.ConnectionString))
            using (var command = new SqlCommand("SELECT COUNT(*) FROM sys.databases WHERE name = @name", connection))
            {
                command.Parameters.AddWithValue("@name", dbName);
                connection.Open();
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Restores the backup file as the eAU database. The database as it was is saved to the
        /// safety copy first and comes back from it when the restore fails.
        /// </summary>
        public void RestoreBackup(string backupFile)
        {
            bool saved = false;
            if (DbExists(database))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(TempBackupFile));
                Execute("BACKUP DATABASE @db TO DISK = @file WITH FORMAT", new Dictionary<string, object> { { "@db", database }, { "@file", TempBackupFile } });
                saved = true;
            }
            try
            {
                LoadBackup(backupFile, database);
            }
            catch (Exception)
            {
                if (saved)
                {
                    try
                    {
                        LoadBackup(TempBackupFile, database);
                    }
                    catch (Exception e)
                    {
                        Log.Fatal(e, "Die Sicherheitskopie der eAU-Datenbank kann nicht zurückgeladen werden");
                    }
                }
                throw;
            }
        }

        /// <summary>Loads the safety copy of the last restore into the database.</summary>
        public void RestoreFromTempBAK(string dbName)
        {
            LoadBackup(TempBackupFile, dbName);
        }

        /// <summary>
        /// RESTORE … WITH REPLACE, the backup's data and log files moved into the instance's
        /// default data folder under the database's name; the database is taken offline first and
        /// is online again afterwards, also when the restore fails.
        /// </summary>
        private void LoadBackup(string backupFile, string dbName)
        {
            using (var connection = new SqlConnection(master.ConnectionString))
            {
                connection.Open();
                string dataPath;
                using (var command = new SqlCommand("SELECT CONVERT(nvarchar(4000), SERVERPROPERTY('InstanceDefaultDataPath'))", connection))
                    dataPath = Convert.ToString(command.ExecuteScalar());

                var files = new List<KeyValuePair<string, string>>();
                using (var command = new SqlCommand("RESTORE FILELISTONLY FROM DISK = @file", connection))
                {
                    command.Parameters.AddWithValue("@file", backupFile);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string type = Convert.ToString(reader["Type"]);
                            files.Add(new KeyValuePair<string, string>(Convert.ToString(reader["LogicalName"]),
                                dataPath + dbName + (type == "L" ? "_log.ldf" : ".mdf")));
                        }
                    }
                }

                var parameters = new Dictionary<string, object> { { "@db", dbName }, { "@file", backupFile } };
                string moves = string.Empty;
                for (int i = 0; i < files.Count; i++)
                {
                    moves += string.Format(", MOVE @logical{0} TO @physical{0}", i);
                    parameters.Add("@logical" + i, files[i].Key);
                    parameters.Add("@physical" + i, files[i].Value);
                }

                Execute(connection, "IF DB_ID(@db) IS NOT NULL BEGIN DECLARE @sql nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@db) + N' SET OFFLINE WITH ROLLBACK IMMEDIATE'; EXEC(@sql); END",
                    new Dictionary<string, object> { { "@db", dbName } });
                try
                {
                    Execute(connection, "RESTORE DATABASE @db FROM DISK = @file WITH REPLACE" + moves, parameters);
                }
                finally
                {
                    Execute(connection, "IF DB_ID(@db) IS NOT NULL BEGIN DECLARE @sql nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@db) + N' SET ONLINE'; EXEC(@sql); END",
                        new Dictionary<string, object> { { "@db", dbName } });
                }
            }
        }

        private void Execute(string sql, Dictionary<string, object> parameters)
        {
            using (var connection = new SqlConnection(master.ConnectionString))
            {
                connection.Open();
                Execute(connection, sql, parameters);
            }
        }

        private static void Execute(SqlConnection connection, string sql, Dictionary<string, object> parameters)
        {
            using (var command = new SqlCommand(sql, connection))
            {
                command.CommandTimeout = 3600;
                foreach (var parameter in parameters)
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value);
                command.ExecuteNonQuery();
            }
        }
    }
}

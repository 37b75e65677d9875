using System;
using System.Data.SqlClient;
using System.Linq;
using Brabenia.TimeCard.Core;
using eAU_Entity.EntityFramework;
using NLog;

namespace eAU_DbMgr
{
    /// <summary>
    /// Creating the eAU database and keeping its version, the counterpart of DbMgr's DatabaseUtils
    /// for TIMECARD. The eAU schema itself comes from the eAU update scripts
    /// (EAUGenerateUpdateSkripts), which run from version 00.00.00.00 on an empty database.
    /// </summary>
    public static class DatabaseUtils
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public const string VersionKey = "eau.database.version";

        /// <summary>
        /// Creates the empty database eAU_TIMECARD on the server of the connection (to master)
        /// unless it exists; true when it exists afterwards.
        /// </summary>
        public static bool DeployEAUDatabase(string masterConnection)
        {
            try
            {
                using (var connection = new SqlConnection(masterConnection))
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "IF DB_ID(@name) IS NULL BEGIN DECLARE @sql nvarchar(max) = N'CREATE DATABASE ' + QUOTENAME(@name); EXEC(@sql); END";
                    command.Parameters.AddWithValue("@name", DefaultValues.EAUTIMECARDDB_NAME);
                    connection.Open();
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Fatal(e, "Die eAU-Datenbank kann nicht angelegt werden");
                return false;
            }
        }

        /// <summary>
        /// Stores the version in the configuration row eau.database.version (added when missing);
        /// false when it cannot be saved.
        /// </summary>
        public static bool UpdateEAUDatabaseVersion(string version, string connection)
        {
            try
            {
                using (var ctx = new ContextEAU(connection))
                {
                    tblCONFIGURATION row = ctx.tblCONFIGURATIONs.FirstOrDefault(c => c.Key == VersionKey);
                    if (row == null)
                        ctx.tblCONFIGURATIONs.Add(new tblCONFIGURATION { Key = VersionKey, StringValue = version });
                    else
                        row.StringValue = version;
                    ctx.SaveChangesWithoutNotify();
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Fatal(e, "Die Version der eAU-Datenbank kann nicht gespeichert werden");
                return false;
            }
        }
    }
}

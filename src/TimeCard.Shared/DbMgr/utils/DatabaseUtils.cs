/*
 * Static helpers for installing and maintaining the application database. Through the Entity
 * Framework context they check whether persons exist and read or write the database-version
 * setting, turning any error into false or null. Deployment runs fixed server setup statements on
 * a master connection and then a script file through SMO, logging failures instead of throwing
 * them. Other helpers probe fixed install paths for SQL Server client tools, and CreateBackup
 * builds a connection from stored settings and writes a backup file stamped with the time and
 * version.
 */
using System;
using Brabenia.TimeCard.EntityFramework;
using System.Data.SqlClient;
using System.Linq;
using System.IO;
using System.Data.Common;
using System.Diagnostics;
using Microsoft.SqlServer.Management.Common;
using Brabenia.TimeCard.Core;
using Microsoft.SqlServer.Management.Smo;
using System.Net.Http.Headers;
using System.Net.Http;
using NLog;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

namespace Brabenia.TimeCard.DbMgr.utils
{
    public class DatabaseUtils
    {
        private static ILogger Log = NLog.LogManager.GetCurrentClassLogger();

        //##################################################################################################
        public static bool CheckIFDatabaseIsPopulated(string connectionString)
        {
            // Returns true only when tblPERSON holds more than one row, so a single person still
            // counts as unpopulated; any error, including a failed connection, yields false.
            try
            {
                var isPop = false;
                using (ContextTIMECARD cc = new ContextTIMECARD(connectionString, true))
                {
                    try
                    {
                        if (cc.tblPERSON.Count() > 1)
                        {
                            // Personen in der DB ->DB ist Befüllt
                            isPop = true;
                        }
                    }
                    catch (Exception ce)
                    {
                        // Closes the connection before rethrowing, and the outer catch then
                        // discards the error; the other context helpers here follow the same
                        // pattern.
                        cc.Database.Connection.Close();
                        throw ce;
                    }
                    cc.Database.Connection.Close();
                    return isPop;
                }
            }catch(Exception ex)
            {

            }
            return false;
        }
        public static bool UpdateDatabaseVersion(string version, string connectionString)
        {
            // Updates the version setting row, or adds it if none exists, then saves; any
            // exception is swallowed.
            try
            {
                bool result = false;
                using (ContextTIMECARD ctx = new ContextTIMECARD(connectionString, true))
                {
                    try
                    {
                        // Matches the key exactly, whereas GetDatabaseVersion compares it in lower
                        // case.
                        var dbVersion = ctx.tblSETTINGS.FirstOrDefault(set => set.Key.Equals("timecard.database.version"));
                        if (dbVersion != null)
                        {
                            dbVersion.StringValue = version;
                        }
                        else
                        {
                            ctx.tblSETTINGS.Add(new tblSETTINGS() { Key = "timecard.database.version", StringValue = version });
                        }
                        ctx.SaveChangesWithoutNotify();
                    }
                    catch (Exception ce)
                    {
                        ctx.Database.Connection.Close();
                        throw ce;
                    }
                    ctx.Database.Connection.Close();
                    return result;
                }
            }
            catch (Exception e) { }
            return false;
        }
        public static string GetDatabaseVersion(string connectionString)
        {
            // Returns null when no row matches, because reading StringValue of the missing row
            // throws and is caught. It also returns null when more than one key matches, since
            // SingleOrDefault throws, and on any connection error.
            string result = null;
            try
            {
                using (ContextTIMECARD ctx = new ContextTIMECARD(connectionString, true))
                {
                    try
                    {
                        result = ctx.tblSETTINGS.SingleOrDefault(x => x.Key.ToLower().Equals("timecard.database.version")).StringValue;
                    }
                    catch (Exception ce)
                    {
                        ctx.Database.Connection.Close();
                        throw ce;
                    }
                    ctx.Database.Connection.Close();
                }
            }
            catch (Exception e) { }
            return result;
        }
        public static bool DeployTcDatabase(SqlConnection connectionToMaster, string sqlFile)
        {
            // Runs the setup statements one at a time on the given master connection, executes the
            // script file through SMO, then closes the connection. A failed setup statement is
            // logged at Debug and skipped, so a rerun against an existing database still reaches
            // the script; script and other errors are logged as Fatal rather than thrown.
            try
            {
                // Order matters: show advanced options is enabled before clr strict security,
                // which is an advanced option and cannot be changed without it; reconfigure
                // applies each setting.
                var setupCommands = new string[]
                {
                    "CREATE DATABASE TIMECARD;",
                    "EXEC sp_configure 'show advanced options' , '1'; reconfigure;",
                    "USE [TIMECARD]; EXEC sp_configure 'clr enabled' , '1'; reconfigure;",
                    "USE [TIMECARD]; EXEC sp_configure 'clr strict security', 0; reconfigure;",
                    "USE [TIMECARD]; EXEC sp_changedbowner 'sa';",
                    "USE [TIMECARD]; ALTER DATABASE [TIMECARD] SET TRUSTWORTHY ON;"
                };
                foreach (var setupCommand in setupCommands)
                {
                    try
                    {
                        using (SqlCommand cmd = new SqlCommand(setupCommand, connectionToMaster))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception setupError)
                    {
                        Log.Debug(Newtonsoft.Json.JsonConvert.SerializeObject(setupError));
                    }
                }

                // SMO's ServerConnection executes the script with GO batch separators handled,
                // which a plain SqlCommand would reject.
                Microsoft.SqlServer.Management.Smo.Server server = new Microsoft.SqlServer.Management.Smo.Server(new ServerConnection(connectionToMaster));
                try
                {
                    string query = System.IO.File.ReadAllText(sqlFile);
                    server.ConnectionContext.ExecuteNonQuery(query);
                }
                catch (Exception scriptError)
                {
                    Log.Fatal(Newtonsoft.Json.JsonConvert.SerializeObject(scriptError));
                }

                // Closes the caller's connection; in the string overload, the using block disposes
                // it afterwards.
                connectionToMaster.Close();
            }
            catch (Exception fatal)
            {
                Log.Fatal(Newtonsoft.Json.JsonConvert.SerializeObject(fatal));
            }
            return false;
        }

        //##################################################################################################
        public static string CheckMSSQLCmdLnUtils()
        {
            // Probes client SDK folders newest first and returns the first SQLCMD.EXE found, e.g.
            // with only 150 installed the 150 path; throws FileNotFoundException when none exists.
            var pathList = new string[] { "170", "150", "130" };
            var checkPath = "C:\\Program Files\\Microsoft SQL Server\\Client SDK\\ODBC\\{0}\\Tools\\Binn\\SQLCMD.EXE";
            foreach (var sqlpath in pathList)
            {
                string checkLibpath = string.Format(checkPath, sqlpath);
                if (File.Exists(checkLibpath))
                {
                    return checkPath = checkLibpath;
                }
            }
            throw new FileNotFoundException("No MSSQLCmdLnUtils installed");
        }
        /// <summary>
        /// Opens its own master connection for the deployment; InstallPath is passed on as the
        /// script file to read.
        /// </summary>
        public static bool DeployTcDatabase(string masterconnectionString, string InstallPath)
        {
            using (SqlConnection connectionToMaster = new SqlConnection(masterconnectionString))
            {
                connectionToMaster.Open();
                return DeployTcDatabase(connectionToMaster, InstallPath);
            }
        }
        //##################################################################################################
        public static string CreateBackup(string path)
        {
            
            // A null or empty path is rejected before any connection is made.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path is null or empty");
            }
            try
            {
                //###########################################################################################################
                Log.Info("Verbindung zur Datenbank wird aufgebaut...");
                // Host, instance, database and login come from stored application settings, and
                // the password from the secret settings.
                ApplicationProperties ap = new ApplicationProperties();
                var app = new Direct.TcDbRequestManager(ap.Get(Core.Settings.database_host),
                    ap.Get(Core.Settings.database_instance),
                    ap.Get(Core.Settings.database_name),
                    ap.Get(Core.Settings.database_login),
                    ap.Get(Core.SecretSettings.database_password));

                var databaseVersion = app.LoadDatabaseVersion();

                var fileWithPath = Path.Combine(path, "TIMECARD_" + String.Format("{0:yyyyMMdd_HHmmss}", DateTime.Now) + "_" + databaseVersion + ".bak"); ;
                app.CreateBackup(fileWithPath);
                Log.Info("Datensicherung erfolgreich erstellt. [{0}]", path);

                return fileWithPath;
            }
            catch (Exception e)
            {
                // Logged with the serialized exception details and rethrown to the caller.
                Log.Fatal(e, "Error creating backup: " + Newtonsoft.Json.JsonConvert.SerializeObject(e));
                throw e;
            }
        }

        //##################################################################################################

        public static string CheckSQLODBC()
        {
            // Checks ODBC SDK folder 170 and then 130. The number in the lib name is 17 for folder
            // 170 and switches to 13 when the loop reaches 130, giving
            // ...\ODBC\130\SDK\Lib\x64\msodbcsql13.lib; throws FileNotFoundException if neither
            // file exists.
            var pathList = new string[] { "170", "130" };
            var checkPath = "C:\\Program Files\\Microsoft SQL Server\\Client SDK\\ODBC\\{0}\\SDK\\Lib\\x64\\msodbcsql{1}.lib";
            var index = 17;
            foreach (var sqlpath in pathList)
            {
                if (sqlpath.Equals(pathList[1]))
                {
                    index = 13;
                }
                string checkLibpath = string.Format(checkPath, sqlpath, index);
                if (File.Exists(checkLibpath))
                {
                    return checkPath = checkLibpath;
                }
            }
            throw new FileNotFoundException("No MSODBCSQL installed");
        }
    }
}

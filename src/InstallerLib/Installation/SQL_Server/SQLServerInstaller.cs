using Brabenia.TimeCard.Installer;
using Brabenia.TimeCard.Installer.Installation;
using Brabenia.TimeCard.DatabaseUpdate;

using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Threading;
using System.IO;
using NLog;

namespace Brabenia.TimeCard.InstallerLib.Installation.SQL_Server
{
    /// <summary>
    /// Static helpers that install the SQL Server instance and create, upgrade, version and remove
    /// the TIMECARD and eAU_TIMECARD databases. Instance name, install path and connection strings
    /// come from InstallerNew.
    /// </summary>
    public class SQLServerInstaller
    {
        /// <summary>
        /// Shared by every method here; caught exceptions are mostly serialized with
        /// Newtonsoft.Json before logging, so the log holds the whole exception object graph.
        /// </summary>
        static Logger Log = NLog.LogManager.GetCurrentClassLogger();

        /////<summary>
        /////Install SQL Server via the setup in the installation directory
        /////</summary>
        /////<param name="text">Out. result text</param>
        /////<returns>bool</returns>
        public static bool InstallSQL(out string text, bool ignore_warnings = false)
        {

            // The configured instance name serves twice: to find an existing install in the
            // registry and to build the service name started below.
            string instancename = InstallerNew.Config.Get (Brabenia.TimeCard.Core.Settings.SQLServer);
            text = "";
            bool found = false;


            Microsoft.Win32.RegistryKey key;
            // Opened in the default registry view of the running process. If the key is absent,
            // key is null and the GetValue call below throws. The error is logged, and the null
            // check then routes into setup.
            key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SQL Server");

            try
            {
                // InstalledInstances is a multi-string value of instance names; the match below is
                // an exact, case-sensitive comparison with the configured name.
                string[] values = (string[])key.GetValue("InstalledInstances");
                foreach (string instance in values)
                {
                    if (instance.Equals(instancename))
                        found = true;
                }
            }
            catch (Exception e)
            {
                Log.Fatal("Error querying Registry for SQL Server: " + Newtonsoft.Json.JsonConvert.SerializeObject(e));
            }

            //Prerequisites
            if (key == null || !found)
            {
                try
                {
                    // If setup reports failure, the method returns false at once, with setup's
                    // output in text, and no service start is attempted.
                    if (!InstallSQLViaProcess(out text))
                        return false;
                }
                catch (Exception ex)
                {
                    // An exception here is recorded in text and logged, but the flow goes on to
                    // the service start, so the result then depends on whether the service starts.
                    text += "Die Datenbankinstallation endete mit dem Exitcode: \n";
                    text += Newtonsoft.Json.JsonConvert.SerializeObject(ex);
                    try
                    {
                        Log.Fatal(Newtonsoft.Json.JsonConvert.SerializeObject(ex));
                    }
                    catch { }
                }

                    List<string> servicesToStartAutomatic = new List<string>();

                    //Start Services Manually (probably things have changed)
                    servicesToStartAutomatic.Add("MSSQL$"+ instancename);

                    try
                    {
                        foreach (string service in servicesToStartAutomatic)
                        {
                            TcCore.utils.ServiceUtils.StartService(service);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Fatal(ex,"Error starting service mssql:\n" + Newtonsoft.Json.JsonConvert.SerializeObject(ex));
                        // A service that cannot be started makes the installation report false,
                        // even when setup itself succeeded.
                        return false;
                    }

                text += "Die Datenbankinstallation endete.\n";
                return true;
            }
            else
            {
                // When the instance is already registered, setup and the service start are skipped
                // and the call succeeds at once.
                text += "Die Datenbank war bereits installiert\n";
                return true;
            }
        }

        /// <summary>
        /// Builds an unattended command line for setup.exe, runs it, and returns the runner's
        /// success flag with its output in text. Any exception becomes false, with the output so
        /// far and the serialized exception in text.
        /// </summary>
        public static bool InstallSQLViaProcess(out string text)
        {
            text = string.Empty;
            string result = string.Empty;
            
            try
            {
                //Create a command line for setup.exe
                string instancename = InstallerNew.Config.Get(Brabenia.TimeCard.Core.Settings.SQLServer);
                // The sa password for the new instance is read from the secret settings and handed
                // to setup as SAPWD.
                string sapwd = InstallerNew.Config.Get(Brabenia.TimeCard.Core.SecretSettings.AppId);
                
                // The first part already ends in a backslash, so an install path of C:\App gives
                // C:\App\Database\setup.exe.
                string setupPath = Path.Combine(InstallerNew.Config.Get(Brabenia.TimeCard.Core.Settings.InstallPath) + @"\Database\", "setup.exe");
	            // Quiet install of only the database engine feature as the named instance. It
	            // enables SQL authentication alongside Windows authentication, makes the local
	            // Administrators group sysadmin, runs the agent as System, enables TCP and turns
	            // error reporting off.
	            string cmdParams = string.Format("/Q /ACTION=Install /SkipRules=VSShellInstalledRule RebootRequiredCheck /FEATURES=SQL /INSTANCENAME=\"{0}\" /SECURITYMODE=SQL /SAPWD=\"{1}\" /SQLSYSADMINACCOUNTS=BUILTIN\\Administrators /ENABLERANU=1 /AGTSVCACCOUNT=NT AUTHORITY\\System /TCPENABLED=1 /ERRORREPORTING=0 /X86=0 /HIDECONSOLE /IACCEPTSQLSERVERLICENSETERMS /INDICATEPROGRESS", instancename, sapwd);

                bool returnvalue = Sys.ProcessAndServices.PerformApplicationFromPath(out result, setupPath, cmdParams);
                text += result;

                return returnvalue;
            }
            catch (Exception ex)
            {
                // result is still empty if the exception happened before the setup process
                // produced output.
                text += "Error Status: " + result + "\n";
                text += " Exception: " + Newtonsoft.Json.JsonConvert.SerializeObject(ex);
                return false;
            }
        }

        /// <summary>
        /// Errors from connecting or from the statement are only logged, so the caller cannot tell
        /// whether TIMECARD was dropped.
        /// </summary>
        public static void DeleteDatabase()
        {
            try
            {
                using (var con = new SqlConnection(InstallerNew.PlainConnection))
                {
                    con.Open();
                    try
                    {
                        // SINGLE_USER WITH ROLLBACK IMMEDIATE rolls back and disconnects every
                        // other session, since DROP DATABASE fails while the database is in use.
                        // The IF EXISTS guards make the batch do nothing when the database is
                        // absent.
                        using (var command = new SqlCommand("IF EXISTS (SELECT name from sys.databases WHERE name = 'TIMECARD' ) " +
                                                            "BEGIN " +
                                                            "ALTER DATABASE [TIMECARD] " +
                                                            "SET SINGLE_USER WITH ROLLBACK IMMEDIATE; " +
                                                            "END " +
                                                            "DROP DATABASE IF EXISTS TIMECARD;", con))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Fatal(Newtonsoft.Json.JsonConvert.SerializeObject(ex));
                    }
                    con.Close();
                }

            }
            catch (Exception ex)
            {
                Log.Fatal(Newtonsoft.Json.JsonConvert.SerializeObject(ex));

            }
        }

        /// <summary>
        /// Same sequence as DeleteDatabase, applied to eAU_TIMECARD.
        /// </summary>
        public static void DeleteEAUDatabase()
        {
            try
            {
                using (var con = new SqlConnection(InstallerNew.PlainConnection))
                {
                    con.Open();
                    try
                    {
                        using (var command = new SqlCommand("IF EXISTS (SELECT name from sys.databases WHERE name = 'eAU_TIMECARD' ) " +
                                                            "BEGIN " +
                                                            "ALTER DATABASE [eAU_TIMECARD] " +
                                                            "SET SINGLE_USER WITH ROLLBACK IMMEDIATE; " +
                                                            "END " +
                                                            "DROP DATABASE IF EXISTS eAU_TIMECARD;", con))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Fatal(Newtonsoft.Json.JsonConvert.SerializeObject(ex));
                    }
                    con.Close();
                }

            }
            catch (Exception ex)
            {
                Log.Fatal(Newtonsoft.Json.JsonConvert.SerializeObject(ex));
            }
        }

        /// <summary>
        /// Returns true only when master's sysdatabases holds a database with exactly this name. A
        /// null name is sent as DBNull, matches nothing and gives false. Any connection or query
        /// error is logged at Debug level and also gives false.
        /// </summary>
        public static bool CheckIfDatabaseIsRegistred(string databasename)
        {
            try
            {
                using (var con = new SqlConnection(InstallerNew.PlainConnection))
                {
                    con.Open();
                    using (var command = new SqlCommand("IF EXISTS " +
                        "(" +
                        "SELECT name FROM master.dbo.sysdatabases " +
                        "WHERE name = @databasename " +
                        ") " +
                        "BEGIN " +
                        "SELECT 1 as 'Result'; " +
                        "END " +
                        "ELSE " +
                        "BEGIN " +
                        "SELECT 0 as 'Result'; " +
                        "END", con))
                    {
                        command.Parameters.AddWithValue("@databasename", (object)databasename ?? DBNull.Value);
                        // The batch returns exactly one int row, 1 or 0, from whichever branch
                        // runs.
                        var result = (int)command.ExecuteScalar();
                        if (result > 0)
                            return true;

                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Debug(Newtonsoft.Json.JsonConvert.SerializeObject(ex));
                return false;
            }
        }

        /// <summary>
        /// Compares dbName against the SQL Server instance names registered under Instance
        /// Names\SQL and returns false when that key is missing. On a 64-bit OS the 64-bit registry
        /// view is opened, so a 32-bit process still sees 64-bit instances.
        /// </summary>
        public static bool CheckIfDatabaseIsInstalled(string dbName)
        {
            var architecture = Environment.Is64BitOperatingSystem ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32;
            using (Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, architecture))
            {
                Microsoft.Win32.RegistryKey instanceKey = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL", false);
                if (instanceKey != null)
                {
                    foreach (var instanceName in instanceKey.GetValueNames())
                    {
                        if (instanceName == dbName)
                            return true;
                    }

                }
            }
            return false;
        }


        /// <summary>
        /// Detects a leftover TIMECARD data file in the default data directory of the
        /// MSSQL14.SQLTIMECARD instance under Program Files, whether or not the database is
        /// attached.
        /// </summary>
        public static bool CheckOldMDFFiles()
        {
            string programfiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string dbPath = @"Microsoft SQL Server\MSSQL14.SQLTIMECARD\MSSQL\DATA\TIMECARD.mdf";
            if (System.IO.File.Exists(System.IO.Path.Combine(programfiles, dbPath)))
                return true;
            return false;
        }

        /// <summary>
        /// Same file check for eAU_TIMECARD.mdf.
        /// </summary>
        public static bool CheckOldEAUMDFFiles()
        {
            string programfiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string dbPath = @"Microsoft SQL Server\MSSQL14.SQLTIMECARD\MSSQL\DATA\eAU_TIMECARD.mdf";
            if (System.IO.File.Exists(System.IO.Path.Combine(programfiles, dbPath)))
                return true;
            return false;
        }

        /// <summary>
        /// Drops the database first so SQL Server lets go of its files, then deletes the .mdf and
        /// _log.ldf files from the default data directory. Any failure to delete is swallowed.
        /// </summary>
        public static void DeleteOldMDFFiles(string path = null)
        {
            //try to delete database
            DeleteDatabase();

            //DeleteFiles
            var filename = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Microsoft SQL Server\MSSQL14.SQLTIMECARD\MSSQL\DATA\TIMECARD.mdf";
            var filename2 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Microsoft SQL Server\MSSQL14.SQLTIMECARD\MSSQL\DATA\TIMECARD_log.ldf";

            // When a path is given, both deletions target that one path, so only that file is
            // removed and the default files are left alone.
            if (path != null)
            {
                filename = path;
                filename2 = path;
            }

            try { System.IO.File.Delete(filename); }
            catch { }

            try { System.IO.File.Delete(filename2); }
            catch { }
        }

        /// <summary>
        /// Same sequence as DeleteOldMDFFiles for eAU_TIMECARD, including the single-path override.
        /// </summary>
        public static void DeleteOldEAUMDFFiles(string path = null)
        {
            //try to delete database
            DeleteEAUDatabase();

            //DeleteFiles
            var filename = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Microsoft SQL Server\MSSQL14.SQLTIMECARD\MSSQL\DATA\eAU_TIMECARD.mdf";
            var filename2 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Microsoft SQL Server\MSSQL14.SQLTIMECARD\MSSQL\DATA\eAU_TIMECARD_log.ldf";

            if (path != null)
            {
                filename = path;
                filename2 = path;
            }

            try { System.IO.File.Delete(filename); }
            catch { }

            try { System.IO.File.Delete(filename2); }
            catch { }
        }

        /// <summary>
        /// Treats TIMECARD as populated only when tblPERSON has at least one row. A query failure
        /// is logged as a warning and gives false; an error while creating the context also gives
        /// false, with nothing logged.
        /// </summary>
        public static bool CheckIFDatabaseIsPopulated()
        {
            try
            {
                bool result = false;
          
                using (var ctx = new DbMgr.ContextTIMECARD(InstallerNew.Connection))
                {
                    try
                    {
                        int tableCount = ctx.tblPERSON.Count();

                        if (tableCount > 0)
                        {
                            result = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(Newtonsoft.Json.JsonConvert.SerializeObject(ex));

                        return false;
                    }

                    return result;
                }
            }
            catch (Exception e)
            {


            }
            return false;
        }

        /// <summary>
        /// Writes the version into the timecard.database.version row of tblSETTINGS. If that row is
        /// missing or duplicated, or the save fails, the inner catch closes the connection and
        /// rethrows. The outer catch then returns false without logging.
        /// </summary>
        public static bool UpdateTcDatabaseVersion(string version)
        {
            try
            {
                bool result = false;

                using (var ctx = new DbMgr.ContextTIMECARD(InstallerNew.Connection))
                {
                    try
                    {

                        // The key is matched exactly here, unlike the lower-cased comparison in
                        // GetDatabaseVersion.
                        var dbVersion = ctx.tblSETTINGS.SingleOrDefault(x => x.Key == "timecard.database.version");

                        dbVersion.StringValue = version;
                        ctx.SaveChangesWithoutNotify();
                        result = true;

                    }
                    catch (Exception ex)
                    {
                        ctx.Database.Connection.Close();
                        throw ex;
                    }
                    ctx.Database.Connection.Close();

                    return result;
                }
            }
            catch (Exception e)
            {


            }
            return false;
        }

        /// <summary>
        /// Same as UpdateTcDatabaseVersion for the eau.database.version row of tblCONFIGURATIONs on
        /// the eAU connection, except that a failure is logged at Fatal level.
        /// </summary>
        public static bool UpdateEAUDatabaseVersion(string version)
        {
            try
            {
                bool result = false;

                using (var ctx = new eAU_DbMgr.ContextEAU(InstallerNew.EAUconnection))
                {
                    try
                    {

                        var dbVersion = ctx.tblCONFIGURATIONs.SingleOrDefault(x => x.Key == "eau.database.version");

                        dbVersion.StringValue = version;
                        ctx.SaveChangesWithoutNotify();
                        result = true;

                    }
                    catch (Exception ex)
                    {
                        ctx.Database.Connection.Close();
                        throw ex;
                    }
                    ctx.Database.Connection.Close();

                    return result;
                }
            }
            catch (Exception e)
            {
                Log.Fatal("Versionsupdate fehlgeschlagen: \n"+ Newtonsoft.Json.JsonConvert.SerializeObject(e));
            }
            return false;
        }

        public static string GetDatabaseVersion()
        {
            string result = null;
            try
            {
                // Existence is checked over the plain server connection before the TIMECARD
                // context is opened.
                var tcdbm = new DbMgr.Direct.TcDbRequestManager(InstallerNew.PlainConnection);
                if (tcdbm.DbExists(InstallerNew.Config.Get(Brabenia.TimeCard.Core.Settings.SQLDatabase)))
                {
                    using (var ctx = new DbMgr.ContextTIMECARD(InstallerNew.Connection))
                    {
                        try
                        {

                            result = ctx.tblSETTINGS.SingleOrDefault(x => x.Key.ToLower().Equals("timecard.database.version")).StringValue;

                        }
                        catch (Exception ex)
                        {
                            Log.Fatal("Error getting version from tblSettings: "+ Newtonsoft.Json.JsonConvert.SerializeObject(ex));
                            ctx.Database.Connection.Close();
                            result = "10.00.00.00";
                        }
                        ctx.Database.Connection.Close();
                    }
                }
                else
                {
                    Log.Fatal("Version ist 00.00.00.00");
                    result = "00.00.00.00";
                }
                return result;
            }
            catch (Exception e)
            {
                Log.Fatal("Versionsupdate fehlgeschlagen: \n" + Newtonsoft.Json.JsonConvert.SerializeObject(e));
                throw e;
            }
        }

        private static void StopExplorer()
        {
            var process = new ProcessStartInfo("cmd", "taskkill /f /im explorer.exe");
            process.CreateNoWindow = true;
            process.UseShellExecute = false;
            process.Verb = "runas";
            var pr = new Process { StartInfo = process };
            pr.Start();
            pr.WaitForExit();
        }

        private static void StartExplorer()
        {
            var process = new ProcessStartInfo("cmd", "start explorer.exe");
            process.CreateNoWindow = true;
            process.UseShellExecute = false;
            process.Verb = "runas";
            var pr = new Process { StartInfo = process };
            pr.Start();
            pr.WaitForExit();
        }

        /// <summary>
        /// Ends the explorer.exe processes and then starts explorer again. Each step goes through a
        /// cmd process that is waited on before the next step.
        /// </summary>
        private static void RestartExplorer()
        {
            StopExplorer();
            StartExplorer();
        }


        /// <summary>
        /// Runs CreateAndUpdateTcDatabase on a thread-pool thread and returns its result. An
        /// awaiting caller is therefore not blocked through the deploy, the pause and the update
        /// scripts.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> CreateAndUpdateTcDatabaseAsync(string connection)
        {
            return await System.Threading.Tasks.Task.Run(() =>
            {
                return CreateAndUpdateTcDatabase(connection);
            });
        }

        public static bool CreateAndUpdateTcDatabase(string connection)
        {
            // Called outside the try blocks, so an exception from the version read reaches the
            // caller instead of becoming false.
            string dbVersion = GetDatabaseVersion();
            string currentVersion = TcCore.utils.Versioning.Version;
            try
            {
                if (dbVersion == "00.00.00.00")
                {
                    // Deployment stops this method only by throwing; the bool it returns is
                    // discarded.
                    DeployTcDatabase();
                    Thread.Sleep(5000);

                }
            }
            catch (Exception e)
            {
                Log.Fatal(e, "Error deploying tc database: " + Newtonsoft.Json.JsonConvert.SerializeObject(e));
                return false;
            }

            try
            {
                TCGenerateUpdateSkripts.Instance().StartUpdate(dbVersion, currentVersion);
                // The version is written through the connection argument, not through
                // InstallerNew.Connection, which GetDatabaseVersion reads from.
                DbMgr.utils.DatabaseUtils.UpdateDatabaseVersion(currentVersion, connection);
                // Recorded in the installer config only after the scripts and the database version
                // update have both succeeded.
                InstallerNew.Config.Add(Brabenia.TimeCard.Core.Settings.Version, TcCore.utils.Versioning.Version);
            }
            catch (Exception e)
            {
                Log.Fatal(e, "Error updating tc database: " + Newtonsoft.Json.JsonConvert.SerializeObject(e));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Thread-pool wrapper for CreateAndUpdateeAUDatabase, as for the TIMECARD variant.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> CreateAndUpdateeAUDatabaseAsync(string connection)
        {
            return await System.Threading.Tasks.Task.Run(() =>
            {
                return CreateAndUpdateeAUDatabase(connection);
            });
        }

        /// <summary>
        /// Same order as CreateAndUpdateTcDatabase, but for eAU_TIMECARD. Deployment here checks
        /// for no script file. The update scripts run against a ContextEAU opened on the connection
        /// argument, which is disposed after the version is written.
        /// </summary>
        public static bool CreateAndUpdateeAUDatabase(string connection)
        {
            string dbVersion = GeteAUDatabaseVersion();
            string currentVersion = eAU_Manager.core.Versioning.Version;

            try
            {
                if (dbVersion == "00.00.00.00")
                {
                    DeployeAUDatabase();
                    Thread.Sleep(5000);

                }
            }
            catch (Exception e)
            {
                Log.Fatal(e, "Error deploying eau database: " + Newtonsoft.Json.JsonConvert.SerializeObject(e));
                return false;
            }

            try
            {
                using (eAU_DbMgr.ContextEAU ctx = new eAU_DbMgr.ContextEAU(connection))
                {

                    eAU_DatabaseUpdate.EAUGenerateUpdateSkripts.Instance().StartUpdate(dbVersion, currentVersion, ctx);
                    eAU_DbMgr.DatabaseUtils.UpdateEAUDatabaseVersion(eAU_Manager.core.Versioning.Version, connection);
                    InstallerNew.Config.Add(Brabenia.TimeCard.Core.Settings.Version_eAU, eAU_Manager.core.Versioning.Version);
                }
            }
            catch (Exception e)
            {
                Log.Fatal(e, "Error updating eau database: " + Newtonsoft.Json.JsonConvert.SerializeObject(e));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Throws when TIMECARD_Create.sql is missing from the Database subfolder of the install
        /// path; CreateAndUpdateTcDatabase reports that as a deployment failure.
        /// </summary>
        private static bool DeployTcDatabase()
        {
            var sqlfilepath = Path.Combine(InstallerNew.Config.Get(Brabenia.TimeCard.Core.Settings.InstallPath) + "\\Database\\", "TIMECARD_Create.sql");

            if (!File.Exists(sqlfilepath))
                throw new Exception("sqlfile missing");

            return DbMgr.utils.DatabaseUtils.DeployTcDatabase(InstallerNew.PlainConnection, sqlfilepath);
        }

        private static bool DeployeAUDatabase()
        {
            return eAU_DbMgr.DatabaseUtils.DeployEAUDatabase(InstallerNew.PlainConnection);
        }

        public static string GeteAUDatabaseVersion()
        {
            string result = null;
            try
            {
                string nmCon = InstallerNew.EAUconnection;

                var eauDbm = new eAU_DbMgr.Direct.EAUDbRequestManager(InstallerNew.PlainConnection);
                if (eauDbm.DbExists("eAU_TIMECARD"))
                {
                    using (var ctx = new eAU_DbMgr.ContextEAU(nmCon))
                    {
                        try
                        {
                            result = ctx.tblCONFIGURATIONs.SingleOrDefault(x => x.Key.ToLower().Equals("eau.database.version")).StringValue;

                        }
                        catch (Exception ex)
                        {
                            Log.Fatal("Error getting version from tblconfiguration: "+ Newtonsoft.Json.JsonConvert.SerializeObject(ex));
                            ctx.Database.Connection.Close();
                            result = "22.00.00.00";
                        }
                        ctx.Database.Connection.Close();
                    }
                }
                else
                {
                    Log.Fatal("Version ist 00.00.00.00");
                    result = "00.00.00.00";
                }
            }
            catch (Exception e)
            {
                Log.Fatal($"Error reading eAU version\n" + e.ToString());
                throw e;
            }

            return result;
        }


    }
}

/*
 * Wraps one TimeCardDatabase connection for SQL Server administration: application roles, logins,
 * version checks, backup and restore, and installing or removing the database. Most methods first
 * reconnect (ReConnectIfClosed, or Connect(true) for master), switch the session with "use", and
 * then send SQL built with string.Format. Values go through SqlLiteral and bracketed identifiers
 * through SqlName. Restores run RestoreBackupAsDB, which can take a safety copy at TEMPBAK, then
 * LoadBak, a version check, and a rollback from that copy on failure. Installation deploys a
 * script, rotates passwords, and verifies by connecting as the agent login.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using NLog;
using TcCore.utils;


namespace Brabenia.TimeCard.DbMgr.Direct
{
    public sealed class TcDbRequestManager : IDisposable
    {
        /// <summary>
        /// Read once when the type is first used and shared by all instances.
        /// </summary>
        private static readonly string backuppath = new Core.ApplicationProperties().Get(Core.Settings.BackupPath);
        /// <summary>
        /// The single safety-copy file; each restore that takes a copy overwrites it, because the
        /// backup uses WITH FORMAT.
        /// </summary>
        private static readonly string TEMPBAK = backuppath  + "\\temp.bak";

        internal readonly TimeCardDatabase DB;
        private readonly Logger log;

        public DbInfo DbStatistic
        {
            get
            {
                // Loads lazily. If loading fails, the error is logged and null is returned, so the
                // next access tries again.
                if (DB.DatabaseInfo == null)
                {
                    try
                    {
                        DB.ReConnectIfClosed();
                        DB.LoadDatabaseInfo();
                    }
                    catch
                    {
                        log.Error("Verbindung zur Datenbank kann nicht initialisiert werden.");
                    }
                }
               

                return DB.DatabaseInfo;
            }
        }

        /// <summary>
        /// Mainrequest connection Use in singleton ony!!!!!
        /// use this only for utilities or tests in different programs
        /// </summary>
        public TcDbRequestManager(string host, string instance, string db, string user, string pwd)
        {
            log = LogManager.GetCurrentClassLogger();
            DB = new TimeCardDatabase(host, instance, db, user, pwd);
        }

        /// <summary>
        /// Request Con with ConnectionString
        /// </summary>
        public TcDbRequestManager(string connectionString)
        {
            log = LogManager.GetCurrentClassLogger();
            DB = new TimeCardDatabase(connectionString);
        }

        /// <summary>
        /// For Backup restore in Tcserver
        /// </summary>
        internal TcDbRequestManager(ContextTIMECARD mgr)
        {
            // Shares the context's Database object rather than opening a separate connection from
            // credentials.
            log = LogManager.GetLogger(GetType().Name);
            DB = new TimeCardDatabase(mgr.Database);
        }

        public void CheckConnection(bool isMaster = false)
        {
            DB.Connect(isMaster);
        }


        #region user

        /// <summary>
        /// Activates the application role with sp_setapprole and, when a user is given, switches to
        /// that user with EXECUTE AS. Both stay in effect on this session until it is closed.
        /// </summary>
        public void SetRole(string role, string pwd, string executeUser = null)
        {
            DB.ReConnectIfClosed();
            DB.ExecuteSQL(@"use TIMECARD");
            DB.ExecuteSQL(string.Format(
                @"EXEC sp_setapprole @rolename='{0}', @password='{1}'", SqlLiteral(role), SqlLiteral(pwd)), true);
            if (executeUser != null)
            {
                DB.ExecuteSQL(string.Format(
                    @"EXEC AS USER ='{0}'", SqlLiteral(executeUser)), true);
            }
        }

        public void AlterRole(string role, string pwd)
        {
            DB.ReConnectIfClosed();
            DB.ExecuteSQL(@"use TIMECARD");
            // The role is a bracketed identifier, so it is escaped with SqlName; the password sits
            // in quotes, so it uses SqlLiteral.
            DB.ExecuteSQL(string.Format(
                @"ALTER APPLICATION ROLE [{0}] WITH PASSWORD='{1}'", SqlName(role), SqlLiteral(pwd)), true);
        }

        #endregion

        public DbInfo GetDbInfo()
        {
            // Returns whatever is cached without loading it, so this can be null where DbStatistic
            // would try to load.
            return DB.DatabaseInfo;
        }


        //Restore
        #region backup / restore

        public void checkIfPathExistsAndCreate(string path)
        {
            // xp_fileexist and xp_cmdshell run on the SQL Server machine, so the folder is created
            // there. Double quotes are removed from the path because it sits inside MD "...".
            DB.ReConnectIfClosed();
            DB.ExecuteSQL("use master");
            DB.ExecuteSQL(
                string.Format(
                    "DECLARE @result INT; EXEC master.dbo.xp_fileexist '{0}', @result OUTPUT;  IF(@result = 0) BEGIN EXEC xp_cmdshell 'MD \"{0}\"'; END",
                    SqlLiteral(path == null ? null : path.Replace("\"", ""))));
        }

        public bool CheckServerRoleIsSysAdmin(string user)
        {
            return CheckServerRole("sysadmin", user);
        }

        public void CreateUserRW(string user, string password)
        {
            DB.ReConnectIfClosed();
            DB.ExecuteSQL("use TIMECARD");
            // Creates the login if missing, otherwise resets its password and unlocks it. It then
            // creates the database user or relinks an existing one with sp_change_users_login, and
            // grants connect, db_owner and VIEW SERVER STATE. {0} is the quoted name used in
            // comparisons and {2} is the bracketed identifier.
            DB.ExecuteSQL(string.Format("If not Exists(select loginname from master.dbo.syslogins as [log] where [log].[name] = '{0}') BEGIN CREATE LOGIN [{2}] WITH PASSWORD = '{1}'; END ELSE BEGIN  ALTER LOGIN [{2}] WITH PASSWORD = '{1}' UNLOCK; END IF NOT EXISTS(SELECT * FROM sys.database_principals WHERE name = N'{0}')  BEGIN CREATE USER [{2}] FOR LOGIN [{2}]; END ELSE BEGIN EXEC sp_change_users_login 'Update_One', N'{0}', N'{0}';END GRANT CONNECT TO [{2}]; EXECUTE sp_addrolemember db_owner, [{2}]; USE master; GRANT VIEW SERVER STATE TO [{2}]; ", SqlLiteral(user), SqlLiteral(password), SqlName(user)));
            // The batch ends in master, so the session is switched back here.
            DB.ExecuteSQL("use TIMECARD");
        }

        public bool CheckServerVersionGreaterThan13()
        {

            DB.ReConnectIfClosed();
            DB.ExecuteSQL("use master");
            // For example, "15" returns true. "13", no row, or non-numeric text all return false.
            var version= DB.ExecuteSQLWithResultset("SELECT TOP 1 SERVERPROPERTY('ProductMajorVersion') AS ProductMajorVersion", "ProductMajorVersion").FirstOrDefault();
            if (version != null)
            {
                int v = 0;
                if (int.TryParse(version, out v))
                {
                    if (v > 13)
                    {
                        return true;
                    }

                    return false;

                }
                return false;
            }
            else
            {
                return false;
            }

        }

        private bool CheckServerRole(string serverrole, string user)
        {
            var returnParam = "IsRequestedRole";
            DB.ExecuteSQL("use master");
            // IS_SRVROLEMEMBER can return 1, 0 or NULL, and only the string "1" counts as
            // membership. This method does not reconnect, so callers need an open connection.
            if (DB.ExecuteSQL(
                        string.Format(
                            "Select IS_SRVROLEMEMBER ('{0}', '{1}') as '{2}' ", SqlLiteral(serverrole), SqlLiteral(user), returnParam),
                        returnParam).Equals("1"))
            {


                return true;
            }

            return false;
        }

        public void CreateBackup(string backupFile)
        {
            DB.ReConnectIfClosed();
            DB.ExecuteSQL("use master");
            // WITH FORMAT overwrites any existing backup media at that path instead of appending
            // to it.
            DB.ExecuteSQL(string.Format("BACKUP DATABASE [TIMECARD] TO DISK='{0}' with format", SqlLiteral(backupFile)));
            DB.ExecuteSQL("use [TIMECARD]");
        }

        public void RestoreBackup(string backupFile, bool withBackupbefore= true)
        {

            // Takes a safety copy by default, whereas RestoreBackupAsDB defaults to none.
            RestoreBackupAsDB(backupFile,"TIMECARD",withBackupbefore);
        }

        public void RestoreBackupAsDB(string backupFile, string dbName, bool withbackupbefore =false)
        {
            DB.Connect(true);
            try
            {
                try
                {
                    // File.Exists is false for a directory, so CreateDirectory runs on every call;
                    // it does nothing when the folder already exists. Failures are logged and
                    // ignored.
                    if (!File.Exists(backuppath))
                    {
                        Directory.CreateDirectory(backuppath);
                    }

                }
                catch (Exception ex)
                {
                    log.Fatal(ex);
                    
                }
               
                // A failed safety copy is logged and the restore continues without one. TEMPBAK is
                // then removed and no rollback is attempted in this call.
                if (withbackupbefore)
                {
                    try
                    {
                        DB.ExecuteSQL("use master");
                        DB.ExecuteSQL(string.Format("BACKUP DATABASE [{1}] TO DISK='{0}' with format", SqlLiteral(TEMPBAK), SqlName(dbName)));
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                        // Clearing the flag stops the later rollback steps from restoring a copy
                        // that was never written.
                        withbackupbefore = false;
                        DelFile(TEMPBAK);
                    }
                }

                LoadBak(backupFile,dbName);


                // A database newer than this application is rolled back to the safety copy when one
                // was taken in this call. The exception message is shown to the user.
                if (Versioning.GetVersionAsInt(DB.LoadDatabaseVersion()) > Versioning.GetVersionAsInt())
                {
                    if (withbackupbefore)
                    {
                        LoadBak(TEMPBAK,dbName);
                    }
                    throw new Exception("Die geladenen Datenbank ist neuer als Ihre timeCard Version, möchten Sie diese Datensicherung laden stellen Sie sicher das Sie die timeCard 10 aktuallisieren.");
                }

            }
            catch (Exception e)
            {
                 // Runs for any failure, including the version exception thrown after its own
                 // rollback, so a second restore from TEMPBAK can follow. Errors during this
                 // rollback are swallowed and the original exception is rethrown.
                 if (withbackupbefore)
                 {
                    try
                    {
                        LoadBak(TEMPBAK,dbName);
                    }
                    catch (Exception)
                    {
                    }
                 }

                throw e;
            }
        }

        public void RestoreFromTempBAK(string dbName)
        {
            // Restores whatever file currently sits at TEMPBAK, which is the copy from the latest
            // restore that took one.
            LoadBak(TEMPBAK,dbName);
        }

        private void DelFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
                
                // Delete failures are only logged and never propagate.
                log.Error(path + " could not be deleted!!!");
            }
           
        }

        // load internal backup file
        private void LoadBak(string backupFile ,string dbName)
        {
            // The instance default data path and the database name are joined with no separator
            // added. For example, "D:\Data\" and "TIMECARD" give D:\Data\TIMECARD.mdf and
            // D:\Data\TIMECARD_log.ldf.
            var defaultBackupPath = GetTimecardSQLPath() + dbName;
            // load backup
            DB.ExecuteSQL("use master");
            // Takes the target offline and rolls back open transactions immediately so REPLACE can
            // overwrite it. A database that does not exist yet is skipped.
            DB.ExecuteSQL(string.Format("IF EXISTS (SELECT name FROM master.dbo.sysdatabases WHERE name = N'{0}') alter database [{1}] set offline with rollback immediate",SqlLiteral(dbName),SqlName(dbName)));
            var fileListCmd = string.Format(
                    "RESTORE FILELISTONLY FROM DISK='{0}'",
                    SqlLiteral(backupFile));
            var logicalNames = DB.ExecuteSQLWithResultset(fileListCmd, "LogicalName");
            // The same file list is read twice, once per column, and the two lists are
            // index-aligned. With types ["D","L"] and names ["Tc","Tc_log"], the data name is "Tc"
            // and the log name is "Tc_log". A missing type falls back to dbName or dbName +
            // "_Log".
            var fileTypes = DB.ExecuteSQLWithResultset(fileListCmd, "Type");
            var dataName = fileTypes.Contains("D") ? logicalNames[fileTypes.IndexOf("D")] : dbName;
            var logName = fileTypes.Contains("L") ? logicalNames[fileTypes.IndexOf("L")] : dbName + "_Log";
            try
            {
                // The MOVE clauses use the logical data and log file names read from the backup's
                // file list.
                var restoreCmd =  string.Format(
                        "RESTORE DATABASE [{3}] FROM DISK='{0}' WITH REPLACE, MOVE '{2}' TO '{1}.mdf', MOVE '{4}' TO '{1}_log.ldf';",
                        SqlLiteral(backupFile),SqlLiteral(defaultBackupPath),SqlLiteral(dataName),SqlName(dbName),SqlLiteral(logName));

                DB.ExecuteSQL(restoreCmd);
               
                  
            }
            catch (Exception exception)
            {
               try
               {
                   // Tries to bring the database back online before rethrowing the restore error;
                   // if that fails too, it is only logged.
                   DB.ExecuteSQL(string.Format("ALTER DATABASE [{0}] SET ONLINE",SqlName(dbName)));

               }
               catch (Exception)
               {
                   log.Fatal("Cant set Database online");
               }
               throw exception;
            }
            DB.ExecuteSQL(string.Format("ALTER DATABASE [{0}] SET ONLINE",SqlName(dbName)));
            // Leaves the session connected to the restored database.
            DB.ExecuteSQL("use ["+SqlName(dbName)+"]");
        }

        public void GetTimeCardDBPaths(out string ldfpath, out string mdfpath)
        {
            DB.Connect();
            // Connects without master. The out values are the first .mdf and first .ldf physical
            // paths, and either one is null when no match is found.
            var res = DB.ExecuteSQLWithResultset("select DB.name, F.physical_name from sys.databases DB join sys.master_files F on DB.database_id=F.database_id where DB.name='TIMECARD'",
                "physical_name");

            if (res != null)
            {
                mdfpath = res.FirstOrDefault(p => p.EndsWith(".mdf"));
                ldfpath = res.FirstOrDefault(p => p.EndsWith(".ldf"));

            }
            else
            {
                ldfpath = null;
                mdfpath = null;
            }

        

        }

        public string GetTimecardSQLPath()
        {
            // Reconnects to master on every call, which also resets the session's current
            // database.
            DB.Connect(true);
            return DB.ExecuteSQL("Select CONVERT(sysname, serverproperty('InstanceDefaultDataPath')) as 'DefaultPath'","DefaultPath");
        }

        #endregion


        /// <summary>
        /// Sequence: connect to master, deploy the script, rotate the passwords, disconnect, and
        /// then open a separate connection as the agent login to prove the new password works. The
        /// handler is attached to DB.RaiseActionEvent and is not detached here.
        /// </summary>
        public DbInfo InstallDatabase(out string agent, out string app, out string approle, string sqlFile, ActionEventHandler actionEventHandler = null)
        {
            DB.Connect(true);
            log.Debug("Datenbank wird angelegt...");
            if(actionEventHandler!=null)
                DB.RaiseActionEvent += actionEventHandler;

            var appProperties = new Core.ApplicationProperties();

            
            
            DB.DeployDatabase(sqlFile);

            ChangeAllPasswords(out agent ,out app, out approle);

            DB.Disconnect();

            log.Info("BrabeniaAgent neue Verbindungsaufbau wird überprüft...");
            // test new database conn and check db version
            using (
                var conn = new TimeCardDatabase(DB.Host, DB.Instance, "TIMECARD", "BrabeniaAgent",
                    agent))
            {
                conn.Connect();
                conn.LoadDatabaseInfo();
                conn.LoadDatabaseVersion();
                return conn.DatabaseInfo;
            }
        }

        public void ChangeAllPasswordsWithDBCon(out string agent, out string app, out string approle)
        {
            DB.Connect(true);
            ChangeAllPasswords(out agent, out app, out approle);
            DB.Disconnect();
        }

        private void ChangeAllPasswords(out string agent, out string app, out string approle)
        {
            agent = null;
            app = null;
            approle = null;
            // One 32-character password is generated and given to all three accounts. The out
            // values are assigned only after each change has run.
            var pwd = RandomDomainsavePasswordGenerator.GetSavePassword(32);
            DB.ChangePwd("BrabeniaAgent", pwd, "<DEFAULT_PASSWORD>");
            agent = pwd;
            DB.ChangePwd("BrabeniaApp", pwd, "<DEFAULT_PASSWORD>");
            app = pwd;
            DB.Disconnect();
            // Reconnects with Connect() instead of Connect(true) before changing the application
            // role password; the method ends disconnected.
            DB.Connect();
            DB.ChangePwd("app_role_brabenia", pwd, "<DEFAULT_PASSWORD>", true);
            approle = pwd;
            DB.Disconnect();
        }

        public bool DbExists(string dbName)
        {
            DB.Connect(true);
            System.Threading.Thread.Sleep(1000);
            // Returns no row when the database is missing, so ret is null and the result is false.
            var ret = DB.ExecuteSQL(string.Format("IF EXISTS(SELECT * FROM sys.databases WHERE name = '{0}') select 'true' as [Value]",SqlLiteral(dbName)),"Value");

            DB.Disconnect();
            return ret != null && ret.Equals("true");
        }

        public string LoadDatabaseVersion(SqlTransaction transaction=null)
        {

            // Only reconnects; the transaction argument is not passed on.
            DB.ReConnectIfClosed();
            return DB.LoadDatabaseVersion();
        }

        public bool CheckNetFramework48OrGreaterOnSQLMaschineInstalled()
        {
            DB.Connect(true);
            const string cmd = @" 
            IF OBJECT_ID(N'tempdb..#NetFrameworkVersionsInstalled', N'U') IS NOT NULL
            DROP TABLE #NetFrameworkVersionsInstalled;
            CREATE TABLE #NetFrameworkVersionsInstalled
            (
                ReleaseNum int NOT NULL
                , VersionNum varchar(100) NOT NULL
                , IsFullInstall bit NOT NULL
            );
            DECLARE @valint int;
            DECLARE @valstr nvarchar(100);
 
            SET @valint = NULL;
            SET @valstr = NULL;
            EXEC sys.xp_regread 'HKEY_LOCAL_MACHINE', 'SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Client', 'Release', @valint OUTPUT;
            IF @valint IS NOT NULL 
            BEGIN
                EXEC sys.xp_regread 'HKEY_LOCAL_MACHINE', 'SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Client', 'Version', @valstr OUTPUT;
                INSERT INTO #NetFrameworkVersionsInstalled (ReleaseNum, VersionNum, IsFullInstall)
                SELECT @valint, @valstr, 0;
            END
 
            SET @valint = NULL;
            SET @valstr = NULL;
            EXEC sys.xp_regread 'HKEY_LOCAL_MACHINE', 'SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full', 'Release', @valint OUTPUT;
            IF @valint IS NOT NULL 
            BEGIN
                EXEC sys.xp_regread 'HKEY_LOCAL_MACHINE', 'SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full', 'Version', @valstr OUTPUT;
                INSERT INTO #NetFrameworkVersionsInstalled (ReleaseNum, VersionNum, IsFullInstall)
                SELECT @valint, @valstr, 1;
            END
 
            DECLARE @WindowsRelease varchar(100);
            SET @WindowsRelease  = 'unknown';
            IF EXISTS (SELECT 1 FROM master.sys.all_objects ao WHERE ao.name = 'dm_os_windows_info')
            BEGIN
                SET @WindowsRelease = (SELECT TOP(1) dowi.windows_release FROM sys.dm_os_windows_info dowi);
            END
 
            SELECT TOP(1) ServerName = @@SERVERNAME
                , SQLServerBuildCLR = SERVERPROPERTY('BuildClrVersion')
                , nfvi.VersionNum  
                , nfvi.IsFullInstall
                , WindowsRelease = @WindowsRelease
                , ProductVersion = SERVERPROPERTY('ProductVersion')
            FROM #NetFrameworkVersionsInstalled nfvi
                --LEFT JOIN #NetFrameworkVersions nfv ON nfvi.ReleaseNum = nfv.ReleaseNum
            ORDER BY nfvi.IsFullInstall DESC;";
            // xp_regread reads the registry of the SQL Server host, not the client. Full installs
            // sort first, and only VersionNum is taken.
            var ret = DB.ExecuteSQLWithResultset(cmd,"VersionNum").FirstOrDefault();

            //check if it is muss follow the syntax of the version like 4.8.1234 
            return ret != null && ret.StartsWith("4.8");

        }

        public void DeinstallDatabase(bool connect =true)
        {
            try
            {
                DB.Connect(true);
                log.Debug("Datenbank wird angelegt...");
                // Kills every other session on the database, forces single-user mode, then drops
                // it, so connected clients lose their work. The whole statement is skipped when
                // the database is absent.
                DB.ExecuteSQL(@"IF EXISTS(SELECT * FROM sys.databases WHERE name='TIMECARD') 
                begin
                    Use Master
                    DECLARE @DatabaseName nvarchar(50)
                    SET @DatabaseName = N'TIMECARD'
                  
                    DECLARE @SQL varchar(max)

                    SELECT @SQL = COALESCE(@SQL,'') + 'Kill ' + Convert(varchar, SPId) + ';'
                    FROM MASTER..SysProcesses
                    WHERE DBId = DB_ID(@DatabaseName) AND SPId <> @@SPId

                    EXEC(@SQL)      

                    ALTER DATABASE [TIMECARD] SET SINGLE_USER WITH ROLLBACK IMMEDIATE

                    DROP DATABASE [TIMECARD]
                end");

                DB.ExecuteSQL(@"IF  EXISTS (SELECT * FROM sys.syslogins  WHERE name = N'BrabeniaApp') drop login BrabeniaApp");

                DB.ExecuteSQL(@"IF  EXISTS (SELECT * FROM sys.syslogins  WHERE name = N'BrabeniaAgent') drop login BrabeniaAgent");

                // The flag only decides whether to disconnect at the end; the connection is opened
                // regardless.
                if (connect)
                {
                    DB.Disconnect();
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged at debug level as serialized JSON and swallowed, so
                // callers never see it.
                log.Debug("Error deinstalling database" + Newtonsoft.Json.JsonConvert.SerializeObject(ex));
            }
        }

        private static string SqlLiteral(string value)
        {
            // Doubles single quotes so the value stays inside a quoted literal: "it's" becomes
            // "it''s". Null stays null, which string.Format writes as an empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        private static string SqlName(string value)
        {
            // Doubles closing brackets for use inside [...]: "a]b" becomes "a]]b".
            return value == null ? null : value.Replace("]", "]]");
        }


        public void Dispose()
        {
            try
            {
                // Exceptions thrown while disposing are swallowed.
                DB?.Dispose();
            }
            catch
            {
            }
        }

       
    }
}

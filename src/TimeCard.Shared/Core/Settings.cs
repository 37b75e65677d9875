using System;
using System.IO;

namespace Brabenia.TimeCard.Core
{
    /// <summary>
    /// The plain settings of timeCard. Each member is the name of a string value under
    /// HKLM\SOFTWARE\Northwind Systems\timeCard (RegistryUtils.TIMECARD_KEY), which
    /// ApplicationProperties loads once and hands out by member.
    /// </summary>
    public enum Settings
    {
        // Program, working and backup folders.
        InstallPath,
        AppDirectory,
        WorkingPath,
        WorkingDataPath,
        WorkingLogPath,
        WorkingArchivePath,
        BackupPath,
        TEMPPATH,

        // Language, log level and versions.
        Locale,
        LogLevel,
        Version,
        Version_eAU,
        InstallState,
        ReleaseColorEnabled,
        IntegrationTest,
        WithRandomWaitForLicenseTask,

        // The remoting connection to the agent and the callback channel of its clients.
        RemoteHost,
        RemotePort,
        RemoteType,
        CallbackPort,

        // The SQL Server of the agent, the installer and the web applications.
        SQLHost,
        SQLServer,
        SQLPort,
        SQLDatabase,
        SQLDbUser,
        SQLDbUserRW,
        EAUDatabase,

        // The SQL Server as the database update scripts name it.
        Hostname,
        Instance,
        Database,
        ReportDatabase,
        Username,

        // The SQL Server as the database utilities name it.
        database_host,
        database_instance,
        database_name,
        database_login,

        // The database users the web server keeps apart from the persons' logins.
        db_adminUsername,
        db_username,

        // The SQL Server of the terminal server.
        CONNECTION_DB_SERVER,
        CONNECTION_DB_INSTANCE,
        CONNECTION_DB_NAME,
        CONNECTION_DB_USER,

        // The SQL Server of the eAU agent.
        DATASOURCE,
        DATABASE_PORT,
        DATABASE_USER,
        AUTO_ALARM_INTERVAL,

        // The folders of the terminal server.
        System_ClientUpdates,
        System_DataDirectory,
        System_TerminalLogs,

        // The proxy of the licence server connection.
        ProxyHost,
        ProxyPort,
        ProxyUsername,
        ProxyPassword,

        // The address of the licence server (LicenceHttpClient.baseurl when not set).
        LicenceServerUrl,
    }

    /// <summary>
    /// The secret settings. They live beside the plain settings under the same registry key, but
    /// encrypted with CryptoUtils.EncryptString; ApplicationProperties decrypts them on loading.
    /// </summary>
    public enum SecretSettings
    {
        /// <summary>The password of the SQL login SQLDbUser.</summary>
        SQLDbPwd,
        /// <summary>The password of the SQL Server administrator (sa).</summary>
        AppId,
        User_2,
        User_3,

        // The passwords the database update scripts set and use.
        Password,
        AgentPassword,
        AppUserPassword,
        AppRolePassword,
        PGTC_Report_UserUserPassword,

        // The passwords of the direct database access.
        database_password,
        /// <summary>The password of the agent's SQL login BrabeniaAgent, with which the Agent connects; the database
        /// installation and the password change of the update scripts store the new one here.</summary>
        timecard_agent_database_password,
        timecard_app_database_password,
        timecard_frontend_database_password,

        // The passwords of the terminal server's SQL logins.
        CONNECTION_DB_PASSWORD,
        CONNECTION_DB_AGENT_PASSWORD,

        // The password of the eAU agent's SQL login.
        DATABASEPASSWD,
    }

    /// <summary>
    /// What ApplicationProperties.GetDefaultValue hands out for a setting that the registry does
    /// not hold.
    /// </summary>
    public static class DefaultValues
    {
        /// <summary>The vendor and product folder, as in the registry key.</summary>
        private static readonly string ProductFolder = Path.Combine("Northwind Systems", "timeCard");

        /// <summary>Below the program files folder ("/opt" where the system has none, as under Mono on Linux).</summary>
        public static readonly string InstallPath = Path.Combine(ProgramFiles(), ProductFolder);
        public static readonly string WorkingPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ProductFolder);
        public static readonly string WorkingDataPath = Path.Combine(WorkingPath, "Data");
        public static readonly string WorkingLogPath = Path.Combine(WorkingPath, "Log");
        public static readonly string WorkingArchivePath = Path.Combine(WorkingPath, "Archive");
        public static readonly string BackupPath = Path.Combine(WorkingPath, "Backup");

        private static string ProgramFiles()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            return string.IsNullOrEmpty(folder) ? "/opt" : folder;
        }

        public const string Locale = "de-DE";
        public const string LogLevel = "Error";
        public const string ReleaseColorEnabled = "false";
        public const string WithRandomWaitForLicenseTask = "true";

        public const string RemoteHost = "localhost";
        public const string RemotePort = "8090";
        public const string RemoteType = "tcp";
        /// <summary>0: the first free port from 49152 up (ApplicationProperties.SearchCallbackPort).</summary>
        public const string CallbackPort = "0";

        public const string SQLHost = "localhost";
        public const string SQLServer = "SQLTIMECARD";
        /// <summary>Empty: the instance name (SQLServer) finds the port.</summary>
        public const string SQLPort = "";
        public const string SQLDbUser = "sa";
        public const string SQLDbUserRW = "rscttcreadwriteinternaldatabaseuser";

        public const string TIMECARDDB_NAME = "TIMECARD";
        public const string EAUTIMECARDDB_NAME = "eAU_TIMECARD";
        public const string SQLDatabase = TIMECARDDB_NAME;
        public const string EAUDatabase = EAUTIMECARDDB_NAME;
    }
}

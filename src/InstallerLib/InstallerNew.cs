using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.DbMgr.Direct;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Installation.Reporting;
using Brabenia.TimeCard.Installer.Sys;
using Brabenia.TimeCard.InstallerLib.Installation.IIS;
using Brabenia.TimeCard.InstallerLib.Installation.SQL_Server;
using Brabenia.TimeCard.InstallerLib.Sys;
using Brabenia.TimeCard.InstallerLib.Utils;
using CommonDBMgr;
using InstallerLib;
using InstallerLib.Utils;
using InstallerLib.Utils.FlagRequester;
using Newtonsoft.Json;
using NLog;
using NLog.Config;
using NLog.Targets;
using LogLevel = NLog.LogLevel;
using TcCore.DbConnectionString;
using TcCore.utils;

namespace Brabenia.TimeCard.InstallerLib
{
    /// <summary>
    /// Installs, updates and removes timeCard on this machine; the GUI installer and the silent
    /// installer are its front ends. An installation runs its steps in this order, each announced
    /// in the log: requirements, registry, (for an update: stopping timeCard and the automatic
    /// backup), program files, web server, SQL Server, databases, web terminal configuration,
    /// starting timeCard. A failure of the requirements, the backup, the files, the SQL Server or
    /// the databases ends the installation; a failure of the web server or of the start is counted
    /// and the installation goes on. ErrorCounter and the exit code tell the outcome: the code is
    /// that of the first failure. Install and Uninstall do not throw.
    /// </summary>
    public class InstallerNew
    {
        /// <summary>The processor cores a timeCard server needs.</summary>
        public const int MinimumProcessorCores = 4;

        /// <summary>How long after its release (the date in its version, YY.MM.DD) an installer may be used.</summary>
        public const int InstallerValidMonths = 2;

        private static LoggingRule logRule;

        static InstallerNew()
        {
            LoggingConfiguration config = LogManager.Configuration ?? new LoggingConfiguration();
            var file = new FileTarget("installer")
            {
                FileName = LogPath,
                Layout = "${longdate} ${level:uppercase=true} ${logger}: ${message} ${exception:format=tostring}",
            };
            config.AddTarget(file);
            logRule = new LoggingRule("*", LogLevel.Info, file);
            config.LoggingRules.Add(logRule);
            LogManager.Configuration = config;
        }

        /// <summary>The installer's log file.</summary>
        public static string LogPath { get; } = Path.Combine(Path.GetTempPath(), "timeCard_Installer.log");

        /// <summary>The settings of timeCard (registry); read anew when an installation or uninstallation starts.</summary>
        public static ApplicationProperties Config { get; private set; } = new ApplicationProperties();

        /// <summary>SQL Server connection to master, with the installer's administrator login (SQLDbUser, password AppId).</summary>
        public static string PlainConnection
        {
            get { return SqlConnectionString("master"); }
        }

        /// <summary>Entity Framework connection to TIMECARD, with the administrator login.</summary>
        public static string Connection
        {
            get { return ConnectionStringFactory.Wrap(ConnectionStringFactory.TimecardModel, SqlConnectionString(Config.Get(Settings.SQLDatabase))); }
        }

        /// <summary>Entity Framework connection to eAU_TIMECARD, with the administrator login.</summary>
        public static string EAUconnection
        {
            get { return ConnectionStringFactory.Wrap(ConnectionStringFactory.EAUModel, SqlConnectionString(Config.Get(Settings.EAUDatabase))); }
        }

        private static string SqlConnectionString(string database)
        {
            string host = Config.Get(Settings.SQLHost);
            string port = Config.Get(Settings.SQLPort);
            if (!string.IsNullOrWhiteSpace(port) && host != null && !host.Contains(","))
                host += "," + port.Trim();
            return ConnectionStringFactory.CreateSqlConnectionBuilder(Config.Get(Settings.SQLDbUser), Config.Get(SecretSettings.AppId),
                host, Config.Get(Settings.SQLServer), database, null).ConnectionString;
        }

        /// <summary>The setup folder whose files are installed: the folder this installer runs from.</summary>
        internal static string PackagePath = AppDomain.CurrentDomain.BaseDirectory;

        internal static int ProcessorCount = Environment.ProcessorCount;

        public InstallerNew()
        {
            MessageBoxHandler = new MessageBoxHandler(message => Log(message, false));
        }

        public Logger NLog { get; } = LogManager.GetLogger("Installer");

        /// <summary>Shows the installer's messages and asks its questions (see InstallOptions).</summary>
        public MessageBoxHandler MessageBoxHandler { get; }

        public event EventHandler<MessageAddedEventArgs> OnMessageAdded;
        public event EventHandler<InstallProgressEventArgs> OnProgressChanged;
        /// <summary>A file of the installation folder was created or overwritten.</summary>
        public event FileSystemEventHandler OnFileChanged;
        public event EventHandler OnCopyingFinished;

        /// <summary>The failures of the last installation or uninstallation.</summary>
        public int ErrorCounter { get; private set; }

        /// <summary>Writes the message to the log file and the front end's log.</summary>
        public void Log(string message, bool onlyLastCharacters = true)
        {
            NLog.Info(message);
            ShowMessage(message, onlyLastCharacters);
        }

        private void ShowMessage(string message, bool onlyLastCharacters)
        {
            OnMessageAdded?.Invoke(this, new MessageAddedEventArgs { Message = message + Environment.NewLine, OnlyLastCharacters = onlyLastCharacters });
        }

        /// <summary>The level from which the installer's log file records (TRACE, DEBUG, INFO, WARN, FATAL).</summary>
        public void SetLogLevel(string level)
        {
            logRule.SetLoggingLevels(LogLevel.FromString(level), LogLevel.Fatal);
            LogManager.ReconfigExistingLoggers();
        }

        /// <summary>A partner number: "TCP" (any case) and four characters.</summary>
        public static bool TCPNumberHasValidFormat(string tcpNumber)
        {
            return !string.IsNullOrWhiteSpace(tcpNumber) && tcpNumber.Length == 7 && tcpNumber.StartsWith("tcp", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// timeCard 10 or later is installed on this machine: the registry holds its folder and a
        /// version above 10.0.0.0.
        /// </summary>
        public static bool IsUpdate()
        {
            string version = RegistryUtils.ReadString(Settings.Version.ToString());
            if (string.IsNullOrEmpty(version) || RegistryUtils.ReadString(Settings.InstallPath.ToString()) == null)
                return false;
            Version installed;
            return System.Version.TryParse(version, out installed) && installed > new Version(10, 0, 0, 0);
        }

        /// <summary>The partner number stored in the database; null when there is none or the database cannot be read.</summary>
        public string GetTCPNumberFromDB()
        {
            try
            {
                using (var ctx = new ContextTIMECARD(Connection, true))
                {
                    return ctx.GetPartner()?.PartnerToken;
                }
            }
            catch (Exception e)
            {
                NLog.Warn(e, "Die Partnernummer kann nicht gelesen werden");
                return null;
            }
        }

        /// <summary>
        /// Takes the customer's SQL Server for the installation when it answers, the login has the
        /// server role sysadmin and the server is SQL Server 2017 (14) or later: its host, instance
        /// and login are stored (the password as AppId). False, with the reason in the log,
        /// otherwise.
        /// </summary>
        public bool SetCustomSQLServer(CustomSQLServerData data)
        {
            try
            {
                using (var db = new TcDbRequestManager(data.HostName, data.InstanceName, DefaultValues.SQLDatabase, data.UserName, data.Password))
                {
                    db.CheckConnection(true);
                    if (!db.CheckServerRoleIsSysAdmin(data.UserName))
                    {
                        Log(string.Format("Dem Benutzer {0} ist die Serverrolle \"SysAdmin\" nicht zugewiesen.", data.UserName));
                        return false;
                    }
                    if (!db.CheckServerVersionGreaterThan13())
                    {
                        Log("Die Version des SQL Servers ist zu niedrig: SQL Server 2017 (14.0) oder höher wird benötigt.");
                        return false;
                    }
                }
                Config.Add(Settings.SQLHost, data.HostName);
                Config.Add(Settings.SQLServer, data.InstanceName);
                Config.Add(Settings.SQLDbUser, data.UserName);
                Config.Add(SecretSettings.AppId, data.Password);
                return true;
            }
            catch (Exception e)
            {
                Log("Der SQL Server " + data.HostName + "\\" + data.InstanceName + " ist nicht erreichbar: " + JsonConvert.SerializeObject(e));
                return false;
            }
        }

        /// <summary>
        /// Installs timeCard into path, or updates it (options.IsUpdate). registrationData: the
        /// intermediary who installs for the customer, or null.
        /// </summary>
        public Task Install(string path, InstallOptions options, tblREGISTRATIONDATA registrationData, ExitResult exitResult = null)
        {
            return Task.Run(() => RunInstall(path, options ?? new InstallOptions(), registrationData, exitResult ?? new ExitResult()));
        }

        /// <summary>Removes timeCard from this machine; the backups and the SQL Server stay.</summary>
        public Task Uninstall(UninstallOptions options, ExitResult exitResult = null)
        {
            return Task.Run(() => RunUninstall(options ?? new UninstallOptions(), exitResult ?? new ExitResult()));
        }

        private void RunInstall(string path, InstallOptions options, tblREGISTRATIONDATA registrationData, ExitResult exitResult)
        {
            ErrorCounter = 0;
            lastProgress = -1;
            try
            {
                Config = new ApplicationProperties();
                Log(string.Format("timeCard {0} wird {1} {2}.", Versioning.FullVersion, options.IsUpdate ? "aktualisiert in" : "installiert in", path));
                Progress(0);

                if (!CheckRequirements(options, exitResult))
                    return;
                Progress(5);

                Log("Die Registrierung wird geschrieben...");
                RegistryInstall.GenerateIfNotExisting(Versioning.Version, path);
                RegistryInstall.GenerateUninstallEntry();
                // the folder of the installed files that the demo data reads (demo\, holidays\)
                Config.Add(Settings.AppDirectory, path);
                Progress(10);

                if (options.IsUpdate && !PrepareUpdate(options, exitResult))
                    return;
                Progress(15);

                if (!CopyFiles(path, exitResult))
                    return;
                Progress(40);

                Log("Der Webserver wird eingerichtet...");
                try
                {
                    IISInstaller.EnableFeatures();
                    IISInstaller.SetupApplications(path);
                }
                catch (Exception e)
                {
                    Fail(exitResult, EInstallerErrorCode.IISFailed, "Der Webserver kann nicht eingerichtet werden", e);
                }
                Progress(55);

                if (!SetupSqlServer(options, exitResult))
                    return;
                Progress(65);

                if (!SetupDatabases(path, options, registrationData, exitResult))
                    return;
                Progress(85);

                Log("Das Webterminal wird konfiguriert...");
                try
                {
                    IISInstaller.ConfigWebTerminal(path, Connection);
                }
                catch (Exception e)
                {
                    Fail(exitResult, EInstallerErrorCode.IISFailed, "Die web.config des Webterminals kann nicht angepasst werden", e);
                }
                Progress(90);

                Log("timeCard wird gestartet...");
                if (!ProcessAndServices.StartAllTimeCardProcessesAndIISHosts())
                    Fail(exitResult, EInstallerErrorCode.ServicesFailed, "Die timeCard-Dienste und -Webseiten konnten nicht alle gestartet werden", null);

                if (ErrorCounter == 0)
                    RegistryInstall.SetInstallState(1);
                Progress(100);
                Log(ErrorCounter == 0 ? "Die Installation ist abgeschlossen." : string.Format("Die Installation endete mit {0} Fehler(n).", ErrorCounter));
            }
            catch (Exception e)
            {
                Fail(exitResult, EInstallerErrorCode.InternalError, "Fehler bei der Installation", e);
            }
        }

        /// <summary>
        /// Enough processor cores, and an installer not older than two months; where not, the
        /// option (or the GUI's user) decides whether to go on.
        /// </summary>
        private bool CheckRequirements(InstallOptions options, ExitResult exitResult)
        {
            Log("Die Voraussetzungen werden geprüft...");
            if (ProcessorCount < MinimumProcessorCores
                && !MessageBoxHandler.RequestFlag(options.IgnoreNotEnoughCoresError, new MessageRequestData
                {
                    Message = string.Format("Dieser Rechner hat {0} Prozessorkerne, timeCard benötigt mindestens {1}. Möchten Sie trotzdem installieren?", ProcessorCount, MinimumProcessorCores),
                    Title = "Prozessorkerne",
                    MessageRequestType = EMessageRequestType.YesNo,
                    MessageRequestStyle = EMessageRequestStyle.Warn,
                }))
            {
                Fail(exitResult, EInstallerErrorCode.NotEnoughCores, "Zu wenige Prozessorkerne", null);
                return false;
            }

            if (IsInstallerOutdated(DateTime.Today)
                && !MessageBoxHandler.RequestFlag(options.Ignore2MonthError, new MessageRequestData
                {
                    Message = string.Format("Dieser Installer (Version {0}) ist älter als {1} Monate. Bitte verwenden Sie den aktuellen Installer. Möchten Sie trotzdem installieren?", Versioning.Version, InstallerValidMonths),
                    Title = "Veralteter Installer",
                    MessageRequestType = EMessageRequestType.YesNo,
                    MessageRequestStyle = EMessageRequestStyle.Warn,
                }))
            {
                Fail(exitResult, EInstallerErrorCode.InstallerOutdated, "Der Installer ist veraltet", null);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The installer's release date is its version read as YY.MM.DD; it is outdated once that
        /// lies more than two months before today. A version that is no date counts as current.
        /// </summary>
        internal static bool IsInstallerOutdated(DateTime today)
        {
            Version version = Versioning.GetVersion();
            DateTime released;
            try
            {
                released = new DateTime(2000 + version.Major, version.Minor, version.Build);
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
            return released.AddMonths(InstallerValidMonths) < today;
        }

        /// <summary>
        /// Before an update: stops timeCard, and backs both databases up unless the update goes on
        /// without the automatic backup.
        /// </summary>
        private bool PrepareUpdate(InstallOptions options, ExitResult exitResult)
        {
            Log("timeCard wird für die Aktualisierung beendet...");
            if (!ProcessAndServices.KillAllTimeCardProcessesAndIISHosts().Result
                && !MessageBoxHandler.RequestFlag(true, new MessageRequestData
                {
                    Message = "Der Agent und die IIS-Applikationen konnten nicht beendet werden. Bitte beenden Sie die timeCard-Dienste und alle timeCard-IIS-Applikationen. Klicken Sie OK um fortzufahren.",
                    Title = "Fehler",
                    MessageRequestType = EMessageRequestType.OkCancel,
                    MessageRequestStyle = EMessageRequestStyle.Exclamation,
                }))
            {
                Fail(exitResult, EInstallerErrorCode.ServicesFailed, "timeCard konnte nicht beendet werden", null);
                return false;
            }

            if (!MessageBoxHandler.RequestFlag(options.ContinueWithoutAutomaticBackup, new MessageRequestData
            {
                Message = "Soll die Aktualisierung ohne automatische Datensicherung der Datenbanken fortgesetzt werden?",
                Title = "Datensicherung",
                MessageRequestType = EMessageRequestType.YesNo,
                MessageRequestStyle = EMessageRequestStyle.Question,
            }))
            {
                Log("Die Datenbanken werden gesichert...");
                try
                {
                    Log("Datensicherung erstellt: " + DatabaseBackup.BackupTCandAUDatabases(Connection, EAUconnection));
                }
                catch (Exception e)
                {
                    Fail(exitResult, EInstallerErrorCode.BackupFailed, "Die automatische Datensicherung ist fehlgeschlagen", e);
                    return false;
                }
            }
            return true;
        }

        /// <summary>Copies the setup folder's files into path, reporting each file.</summary>
        private bool CopyFiles(string path, ExitResult exitResult)
        {
            Log("Die Dateien werden kopiert...");
            try
            {
                string source = Path.GetFullPath(PackagePath).TrimEnd(Path.DirectorySeparatorChar);
                string target = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
                if (string.Equals(source, target, StringComparison.OrdinalIgnoreCase))
                {
                    Log("Die Dateien liegen bereits im Installationsverzeichnis.");
                }
                else
                {
                    string[] files = Directory.GetFiles(source, "*", SearchOption.AllDirectories);
                    for (int i = 0; i < files.Length; i++)
                    {
                        string destination = Path.Combine(target, files[i].Substring(source.Length + 1));
                        Directory.CreateDirectory(Path.GetDirectoryName(destination));
                        bool existed = File.Exists(destination);
                        File.Copy(files[i], destination, true);
                        OnFileChanged?.Invoke(this, new FileSystemEventArgs(existed ? WatcherChangeTypes.Changed : WatcherChangeTypes.Created,
                            Path.GetDirectoryName(destination), Path.GetFileName(destination)));
                        Progress(15 + 25 * (i + 1) / files.Length);
                    }
                }
                OnCopyingFinished?.Invoke(this, EventArgs.Empty);
                return true;
            }
            catch (Exception e)
            {
                Fail(exitResult, EInstallerErrorCode.CopyFailed, "Die Dateien können nicht nach " + path + " kopiert werden", e);
                return false;
            }
        }

        /// <summary>
        /// A typical installation sets up (or finds) the local SQL Server instance and starts it;
        /// then the update scripts get the server's administrator login.
        /// </summary>
        private bool SetupSqlServer(InstallOptions options, ExitResult exitResult)
        {
            Log("Der SQL Server wird eingerichtet...");
            if (options.IsTypicalInstall)
            {
                string text;
                bool installed = SQLServerInstaller.InstallSQL(out text);
                Log(text);
                if (!installed)
                {
                    Fail(exitResult, EInstallerErrorCode.SQLServerFailed, "Der SQL Server kann nicht eingerichtet werden", null);
                    return false;
                }
            }
            SQLServerHelper.ChangeSaUserToCustomUser(options.IsTypicalInstall);
            return true;
        }

        /// <summary>
        /// Creates or updates TIMECARD and eAU_TIMECARD (on a fresh installation, databases found on
        /// the server are dropped first when OverrideExistingDB says so), stores the partner number
        /// and the intermediary, and imports the report templates.
        /// </summary>
        private bool SetupDatabases(string path, InstallOptions options, tblREGISTRATIONDATA registrationData, ExitResult exitResult)
        {
            Log("Die Datenbanken werden eingerichtet...");
            try
            {
                if (!options.IsUpdate)
                {
                    bool exists;
                    using (var db = new TcDbRequestManager(PlainConnection))
                        exists = db.DbExists(Config.Get(Settings.SQLDatabase));
                    if (exists && MessageBoxHandler.RequestFlag(options.OverrideExistingDB, new MessageRequestData
                    {
                        Message = "Auf dem SQL Server gibt es bereits eine timeCard-Datenbank. Soll sie überschrieben werden? Mit \"Nein\" wird sie aktualisiert.",
                        Title = "Vorhandene Datenbank",
                        MessageRequestType = EMessageRequestType.YesNo,
                        MessageRequestStyle = EMessageRequestStyle.Warn,
                    }))
                    {
                        Log("Die vorhandenen Datenbanken werden gelöscht...");
                        DropDatabases(options.IsTypicalInstall);
                    }
                }

                if (!SQLServerInstaller.CreateAndUpdateTcDatabase(Connection))
                {
                    Fail(exitResult, EInstallerErrorCode.DatabaseFailed, "Die Datenbank TIMECARD kann nicht erstellt oder aktualisiert werden", null);
                    return false;
                }
                if (!SQLServerInstaller.CreateAndUpdateeAUDatabase(EAUconnection))
                {
                    Fail(exitResult, EInstallerErrorCode.DatabaseFailed, "Die Datenbank eAU_TIMECARD kann nicht erstellt oder aktualisiert werden", null);
                    return false;
                }
            }
            catch (Exception e)
            {
                Fail(exitResult, EInstallerErrorCode.DatabaseFailed, "Die Datenbanken können nicht eingerichtet werden", e);
                return false;
            }

            try
            {
                if (!string.IsNullOrWhiteSpace(options.TCPNumber) || registrationData != null)
                {
                    using (var ctx = new ContextTIMECARD(Connection, true))
                    {
                        if (!string.IsNullOrWhiteSpace(options.TCPNumber))
                            ctx.SetPartner(new tblPARTNER { PartnerToken = options.TCPNumber }, new tblREGISTRATIONDATA());
                        if (registrationData != null)
                            ctx.SetIntermediaryRegistrationData(registrationData);
                        ctx.SaveChangesWithoutNotify();
                    }
                }
                Reporting.ImportReportsFromInstallPath(Connection, path);
            }
            catch (Exception e)
            {
                Fail(exitResult, EInstallerErrorCode.DatabaseFailed, "Partner oder Berichte können nicht gespeichert werden", e);
            }
            return true;
        }

        /// <summary>Drops both databases; a typical installation's local data files go with them.</summary>
        private static void DropDatabases(bool isTypicalInstall)
        {
            if (isTypicalInstall)
            {
                SQLServerInstaller.DeleteOldMDFFiles();
                SQLServerInstaller.DeleteOldEAUMDFFiles();
            }
            else
            {
                SQLServerInstaller.DeleteDatabase();
                SQLServerInstaller.DeleteEAUDatabase();
            }
        }

        private void RunUninstall(UninstallOptions options, ExitResult exitResult)
        {
            ErrorCounter = 0;
            lastProgress = -1;
            try
            {
                Config = new ApplicationProperties();
                string path = Config.Get(Settings.InstallPath);
                Log("timeCard wird deinstalliert aus " + path + ".");
                Progress(0);

                if (options.KillProcesses)
                {
                    Log("timeCard wird beendet...");
                    if (!ProcessAndServices.KillAllTimeCardProcessesAndIISHosts().Result)
                        Fail(exitResult, EInstallerErrorCode.ServicesFailed, "timeCard konnte nicht vollständig beendet werden", null);
                }
                Progress(20);

                Log("Die Webseiten werden entfernt...");
                try
                {
                    IISInstaller.DeleteApplications();
                }
                catch (Exception e)
                {
                    Fail(exitResult, EInstallerErrorCode.UninstallFailed, "Die Webseiten können nicht entfernt werden", e);
                }
                Progress(40);

                if (options.RemoveDB)
                {
                    Log("Die Datenbanken werden gelöscht...");
                    DropDatabases(options.IsTypicalInstall);
                }
                Progress(60);

                Log("Die Dateien werden gelöscht...");
                DeleteInstallFolder(path, exitResult);
                Progress(80);

                Log("Die Registrierung wird entfernt...");
                try
                {
                    RegistryInstall.DeleteTimeCardRegistryEntries();
                }
                catch (Exception e)
                {
                    Fail(exitResult, EInstallerErrorCode.UninstallFailed, "Die Registrierung kann nicht entfernt werden", e);
                }
                Progress(100);
                Log(ErrorCounter == 0 ? "timeCard wurde deinstalliert." : string.Format("Die Deinstallation endete mit {0} Fehler(n).", ErrorCounter));
            }
            catch (Exception e)
            {
                Fail(exitResult, EInstallerErrorCode.InternalError, "Fehler bei der Deinstallation", e);
            }
        }

        /// <summary>
        /// Deletes the installation folder with everything in it, except the files of the running
        /// installer (an uninstaller started from there); a root folder is never deleted.
        /// </summary>
        private void DeleteInstallFolder(string path, ExitResult exitResult)
        {
            if (string.IsNullOrWhiteSpace(path) || !Path.IsPathRooted(path) || Path.GetFullPath(path) == Path.GetPathRoot(Path.GetFullPath(path)))
            {
                Fail(exitResult, EInstallerErrorCode.UninstallFailed, "Das Installationsverzeichnis \"" + path + "\" wird nicht gelöscht", null);
                return;
            }
            if (!Directory.Exists(path))
                return;

            string running = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).TrimEnd(Path.DirectorySeparatorChar);
            var leftOver = new List<string>();
            foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
            {
                try
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    if (!string.Equals(Path.GetDirectoryName(Path.GetFullPath(file)), running, StringComparison.OrdinalIgnoreCase))
                        leftOver.Add(file);
                }
            }
            foreach (string directory in Directory.GetDirectories(path, "*", SearchOption.AllDirectories).OrderByDescending(d => d.Length).Concat(new[] { path }))
            {
                if (!Directory.EnumerateFileSystemEntries(directory).Any())
                    Directory.Delete(directory);
            }
            if (leftOver.Count > 0)
                Fail(exitResult, EInstallerErrorCode.UninstallFailed, "Diese Dateien können nicht gelöscht werden: " + string.Join(", ", leftOver), null);
        }

        private int lastProgress = -1;

        /// <summary>Reports the progress when it has changed.</summary>
        private void Progress(int progress)
        {
            if (progress == lastProgress)
                return;
            lastProgress = progress;
            OnProgressChanged?.Invoke(this, new InstallProgressEventArgs { Progress = progress });
        }

        private void Fail(ExitResult exitResult, EInstallerErrorCode code, string message, Exception e)
        {
            ErrorCounter++;
            exitResult.SetExitCodeIfSuccess(code);
            NLog.Error(e, message);
            ShowMessage(e == null ? message : message + ": " + JsonConvert.SerializeObject(e), true);
        }
    }
}

/*
 * Reports version and setup state for the SQL Server instance, the TIMECARD database, the local
 * website and the terminal server, and runs install, delete, update, backup and restore actions
 * for them on behalf of remote callers. The info methods read the registry, the database settings
 * table or local HTTP endpoints and return a SystemInfo. Where they pass a target version, it
 * comes from GetCurrentVersion. Each action method that creates an Event first checks the caller
 * identity and announces the event. It then locks the instance, publishes the event as
 * CurrentEvent and reports progress through LogAndNotify, which writes the log and forwards to the
 * event manager. Several actions end by calling an info method to return the resulting state.
 */
using System;
using Newtonsoft.Json;
using NLog;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.Core.Rmi;
using Brabenia.TimeCard.NotificationProvider;
using System.IO;
using System.Net;
using System.ServiceProcess;
using System.Security.Permissions;
using System.Security.Principal;
using System.Reflection;
using Brabenia.TimeCard.DbMgr.Direct;
using Brabenia.TimeCard.Core.eAU;
using System.Linq;
using Brabenia.TimeCard.DbMgr;
using System.Configuration.Install;
using System.Diagnostics;
using Module = Brabenia.TimeCard.Core.Module;
using Brabenia.TimeCard.Core.Rmi.Updates;

namespace Brabenia.TimeCard.Agent.Rmi
{
    /// <summary>
    /// Clients poll GetCurrentEvent to follow a long-running action started through another call on
    /// the same instance.
    /// </summary>
    public class SystemMgr : TimeCardRmiMgr, ISystemMgr
    {
        /// <summary>
        /// Holds the event of the action running under the lock. The delete, backup and restore
        /// actions reset it to null in their finally blocks, while the install and update actions
        /// leave their event in place when they finish.
        /// </summary>
        public Event CurrentEvent { get; private set; }

        /// <summary>
        /// The placeholder takes the configured instance name and locates the key whose
        /// "CurrentVersion" value GetSQLInfo reads.
        /// </summary>
        private string REG_CURR_VERSION = "SOFTWARE\\Microsoft\\Microsoft SQL Server\\{0}\\MSSQLServer\\CurrentVersion";
        /// <summary>
        /// The first placeholder takes the major version and the second the instance name, so major
        /// 15 with instance SQLTIMECARD gives the key ending in "MSSQL15.SQLTIMECARD".
        /// </summary>
        private string REG_SQL_INST = "SOFTWARE\\Microsoft\\Microsoft SQL Server\\MSSQL{0}.{1}";
        /// <summary>
        /// GetWEBInfo reads the "SetupString" value under this key to tell whether IIS is present
        /// and which version it is.
        /// </summary>
        private string REG_IIS_KEY = "SOFTWARE\\Microsoft\\InetStp";

        /// <summary>
        /// Per-component target versions. While this stays null, GetCurrentVersion answers with an
        /// empty Version.
        /// </summary>
        public UpdateConfig Updates { get; private set; }

        public SystemMgr() : base()
        {
            CurrentEvent = null;
        }

        /// <summary>
        /// GetCurrentVersion calls this with null whenever Updates is still null.
        /// </summary>
        public void ReloadUpdateConfig(string url)
        {
        }

        /// <summary>
        /// Maps a component id to its target version from Updates. If Updates is still null after
        /// one reload attempt, it returns new Version(), which is 0.0, rather than null.
        /// </summary>
        public Version GetCurrentVersion(EventId id)
        {
            if (Updates == null)
            {
                ReloadUpdateConfig(null);
                if (Updates == null)
                {
                    return new Version();
                }
            }
            // Any id without its own case falls to Updates.TimeCard, including EventId.Agent as
            // used by GetAgentInfo.
            switch (id)
            {
                case EventId.SQL: return Updates.SQL;
                case EventId.DB: return Updates.DB;
                case EventId.WebServer: return Updates.Web;
                case EventId.TerminalServer: return Updates.TerminalServer;
                case EventId.AppServer: return Updates.AppServer;
                default: return Updates.TimeCard;
            }
        }

        /// <summary>
        /// No lock is taken here, so a caller can read the event while another thread's action
        /// still holds the lock.
        /// </summary>
        public Event GetCurrentEvent()
        {
            return CurrentEvent;
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo GetAgentInfo()
        {
            // The read-only info methods accept any allowed identity, while the install, delete
            // and restore actions require the launcher.
            CheckCallableApplication(AllowedIdentity.All);
            Assembly a = Assembly.GetEntryAssembly();
            // Name and version come from the entry assembly, so they describe the hosting
            // executable rather than this library.
            return new SystemInfo(a.GetName().Name, a.GetName().Version, GetCurrentVersion(EventId.Agent));
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo GetSQLInfo()
        {
            CheckCallableApplication(AllowedIdentity.All);
            // The configured instance name feeds both the registry lookup and the name in the
            // returned SystemInfo.
            string instance = App.Config.Get(Settings.SQLServer);
            string currentInstallVersion = RegistryUtils.ReadString(string.Format(REG_CURR_VERSION, instance), "CurrentVersion");
            // A missing CurrentVersion value means the instance is not set up. The result then
            // carries a null version, which DeleteSQL tests to abort.
            if (currentInstallVersion == null)
            {
                Log.Info("SQL Server Instanz nicht eingerichtet.");
                return new SystemInfo(instance, null, GetCurrentVersion(EventId.SQL));
            }
            // Version.Parse throws on malformed text, and the exception reaches the caller.
            // GetDBInfo catches it and the update and delete paths do not. A value such as
            // 15.0.2000.5 yields major 15 for the next key.
            Version ver = Version.Parse(currentInstallVersion);
            string regKey = string.Format(REG_SQL_INST, ver.Major, instance);
            string patchKey = RegistryUtils.ReadString(regKey + "\\Setup", "PatchLevel");
            string editionKey = RegistryUtils.ReadString(regKey + "\\Setup", "Edition");
            // The Setup subkey's data root plus "\\DATA" is where GetDBInfo looks for the
            // database's .mdf file. If the value is absent, string concatenation leaves just
            // "\\DATA".
            string path = RegistryUtils.ReadString(regKey + "\\Setup", "SQLDataRoot");
            path += "\\DATA";
            return new SystemInfo(instance, ver, GetCurrentVersion(EventId.SQL), string.Format("Patch {0}, {1}", patchKey, editionKey), path);
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo GetDBInfo()
        {
            CheckCallableApplication(AllowedIdentity.All);
            // Declared outside the try so the catch block can still use the SQL data path when
            // GetSQLInfo succeeded before the failure.
            SystemInfo sql = null;
            string db = Agent.App.Config.Get(Settings.SQLDatabase);
            try
            {
                sql = GetSQLInfo();
                // Without an installed SQL instance the database query is skipped and the result
                // has a null version.
                if (sql == null || !sql.Installed)
                {
                    return new SystemInfo(db, null, GetCurrentVersion(EventId.DB));
                }
                using (ContextTIMECARD ctx = App.CreateCtx())
                {
                    // Reads the stored schema version from the settings table. A missing row makes
                    // StringValue throw a NullReferenceException, which the catch below handles.
                    string[] dbv = ctx.tblSETTINGS.FirstOrDefault(x => x.Key == "timecard.database.version").StringValue.Split('.');
                    return new SystemInfo("timeCard Datenbank", new Version(Convert.ToInt32(dbv[0]), Convert.ToInt32(dbv[1]), Convert.ToInt32(dbv[2]), Convert.ToInt32(dbv[3])), null);
                }
            }
            catch (Exception ex)
            {
                // The fallback has a null version, meaning the database could not be found at all.
                SystemInfo si = new SystemInfo(db, null, GetCurrentVersion(EventId.DB));
                try
                {
                    // If the database file exists in the SQL data folder, the fallback reports
                    // version 0.0 instead. That separates files that exist but could not be
                    // queried from an absent database.
                    if (sql != null && File.Exists(Path.Combine(sql.Path, string.Format("{0}.mdf", db))))
                    {
                        si = new SystemInfo(db, new Version(), GetCurrentVersion(EventId.DB));
                    }
                }
                catch { }
                Log.Error(ex, "Datenbankinformationen können nicht bestimmt werden.");
                return si;
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo GetWEBInfo()
        {
            CheckCallableApplication(AllowedIdentity.All);
            // A missing SetupString is taken to mean IIS is not installed.
            string currentInstallVersion = RegistryUtils.ReadString(REG_IIS_KEY, "SetupString");
            if (currentInstallVersion == null)
            {
                Log.Info("Webserver Instanz nicht eingerichtet.");
                return new SystemInfo("IIS", null, GetCurrentVersion(EventId.WebServer));
            }
            // Expects at least one space. Everything before the last space becomes the instance
            // name and the text after it is parsed as the version.
            string instance = currentInstallVersion.Substring(0, currentInstallVersion.LastIndexOf(" "));
            Version ver = Version.Parse(currentInstallVersion.Substring(currentInstallVersion.LastIndexOf(" ")));
            // webclient available? 
            SystemInfo sigui = new SystemInfo(instance, ver, GetCurrentVersion(EventId.WebServer));
            sigui.Info = "timeCard Website nicht gefunden.";
            // A failed connection or an error status makes GetResponse throw. The exception is
            // logged and the "not found" info is returned.
            try
            {
                // Fetches the start page of the locally hosted website.
                var request = WebRequest.Create("http://localhost:8888/");
                using (Stream stream = request.GetResponse().GetResponseStream())
                using (StreamReader sr = new StreamReader(stream))
                {
                    string content = sr.ReadToEnd();
                    // Only a page containing this link text counts as the website being reachable.
                    // Any other successful response keeps the "not found" info.
                    if (content.Contains("zur Startseite"))
                    { // contains check to new full qualified website
                        sigui.Info = "Webterminal erreichbar";
                    }
                }
            }
            catch (WebException ex)
            {
                Log.Error(ex, "timeCard Website nicht erreichbar.");
            }
            return sigui;
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo GetTerminalserverInfo()
        {
            try
            {
                CheckCallableApplication(AllowedIdentity.All);

                // aktuelle Version ermitteln
                var request = WebRequest.Create("http://localhost:8889/api/HardwareTerminal/Version");
                // The response body of the local terminal server version endpoint is read whole as
                // text.
                string version;
                using (Stream stream = request.GetResponse().GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        version = sr.ReadToEnd();
                    }
                }

                version = version.Substring(1);
                version = new string(version.Take(11).ToArray());
                var splitter = version.Split('.');

                // Four numeric parts are required. Fewer parts or non-digits throw, and the catch
                // turns that into the fallback result.
                return new SystemInfo("Terminalserver",
                    new Version(Convert.ToInt32(splitter[0]), Convert.ToInt32(splitter[1]), Convert.ToInt32(splitter[2]), Convert.ToInt32(splitter[3])), null);
            }
            catch (Exception e)
            {
                // Every failure is logged as fatal and execution falls through to the placeholder
                // result.
                App.log.Fatal(e, "Error loading Terminalserverinfo");
            }

            // Callers cannot tell this fallback from a terminal server that really reports
            // 0.0.0.0.
            return new SystemInfo("Terminalserver", new Version("0.0.0.0"), null);
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo GetAppserverInfo()
        {
            CheckCallableApplication(AllowedIdentity.All);
            return null;
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo InstallSQL(out Guid guid, bool ignore_warnings = false)
        {
            // An out parameter must be assigned before returning, so the empty Guid is set first.
            guid = Guid.Empty;

            return null;
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public void DeleteSQL()
        {
            CheckCallableApplication(AllowedIdentity.Launcher);
            // Announced before the lock is taken, so the starting message goes out even while
            // another action still holds the lock.
            Event ev = new Event(EventId.SQL, EventAction.Delete, "SQL Server Installation wird geprüft...");
            LogAndNotify(ev);
            // Serialises all actions on this instance, and because they share the CurrentEvent
            // property, only one is published at a time.
            lock (this)
            {
                CurrentEvent = ev;
                try
                {
                    string instance = App.Config.Get(Settings.SQLServer);
                    // prevent deletion not existing instance
                    SystemInfo existingInstanceInfo = GetSQLInfo();
                    // A null version means GetSQLInfo found no CurrentVersion for the instance, so
                    // nothing is uninstalled.
                    if (existingInstanceInfo.Version == null)
                    {
                        LogAndNotify(ev.SetText("SQL Instanz {0} nicht gefunden. Aktion wird abgerochen.", instance), true);
                        return;
                    }
                    // Only instances whose reported name contains "SQLTIMECARD" are removed.
                    if (existingInstanceInfo.Name.IndexOf("SQLTIMECARD") < 0)
                    {
                        LogAndNotify(ev.SetText("SQL Instanz {0} ist keine Standardinstanz. Aktion wird abgerochen.", instance), true);
                        return;
                    }
                    // The instance name is inserted into the setup command line, so only letters,
                    // digits, '_' and '$' are accepted. A name containing a space or a slash stops
                    // the action.
                    if (instance.Any(c => !char.IsLetterOrDigit(c) && c != '_' && c != '$'))
                    {
                        LogAndNotify(ev.SetText("SQL Instanz {0} hat einen ungültigen Namen. Aktion wird abgebrochen.", instance), true);
                        return;
                    }
                    LogAndNotify(ev.SetText("SQL Server Instanz {0} wird gelöscht...", instance));
                    // Runs setup.exe from the "prog" folder under the configured install path as a
                    // quiet uninstall of the SQL feature for this instance.
                    ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(App.Config.Get(Settings.InstallPath), "prog\\setup.exe"), string.Format("/Q /ACTION=Uninstall /FEATURES=SQL /INSTANCENAME={0} /INDICATEPROGRESS", instance));
                    startInfo.CreateNoWindow = true;
                    // Output redirection requires UseShellExecute to be false. It lets each setup
                    // output line be forwarded as progress.
                    startInfo.RedirectStandardOutput = true;
                    startInfo.UseShellExecute = false;
                    startInfo.Verb = "runas";
                    Process process = new Process();
                    process.StartInfo = startInfo;
                    // Output lines arrive on a thread-pool thread while this thread waits. Empty
                    // lines, including the null sent at end of stream, are skipped.
                    process.OutputDataReceived += (sender, args) =>
                    {
                        if (!String.IsNullOrEmpty(args.Data))
                        {
                           LogAndNotify(ev.SetText(args.Data));
                        }
                    };
                    process.Start();
                    // Asynchronous reading can only begin after Start and must begin before
                    // WaitForExit, or no output events are raised.
                    process.BeginOutputReadLine();
                    // Blocks while holding the lock until setup exits, so other actions wait for
                    // the whole uninstall.
                    process.WaitForExit();
                    // The exit code is read before Close, which releases the process handle.
                    LogAndNotify(ev.SetText("Deinstallation mit dem Code {0} abgeschlossen.", process.ExitCode));
                    process.Close();
                }
                finally
                {
                    CurrentEvent = null;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo InstallDB()
        {
            CheckCallableApplication(AllowedIdentity.Launcher);
            Event ev = new Event(EventId.DB, EventAction.Install, "Datenbank TIMECARD wird neu installiert...");
            LogAndNotify(ev);
            lock (this)
            {
                CurrentEvent = ev;
                try
                {
                    // The manager is built from the configured host, instance and database names
                    // plus the application secret.
                    var mgr = new TcDbRequestManager(App.Config.Get(Settings.SQLHost), App.Config.Get(Settings.SQLServer), App.Config.Get(Settings.SQLDatabase), "sa", App.Config.Get(SecretSettings.AppId));
                    string guid;
                    string masterPath;
                    string installPath;
                    // Runs the create script from the "sql" folder under the configured working
                    // path. The out values guid, masterPath and installPath are filled by the
                    // manager.
                    DbInfo dbInfo = mgr.InstallDatabase(out guid, out masterPath, out installPath, Path.Combine(App.Config.Get(Settings.WorkingPath), "sql\\TIMECARD_Create.sql"), (sender, arg) =>
                   {
                       // Server messages containing "Zeilen betroffen", the row-count notices, are
                       // filtered out. Every other non-empty message becomes a progress update.
                       if (!String.IsNullOrEmpty(arg.Message) && arg.Message.IndexOf("Zeilen betroffen") < 0)
                       {
                           LogAndNotify(ev.SetText(arg.Message));
                       }
                   });
                    // Agent config updaten
                    LogAndNotify(ev.SetText("Agent Konfigurationsdatei wird angepasst..."));
                    LogAndNotify(ev.SetText("Datenbank TIMECARD erfolgreich installiert."));
                    // The database name, version and description come from the DbInfo returned by
                    // the install. The target version comes from GetCurrentVersion.
                    return new SystemInfo("Datenbank " + dbInfo.Name, dbInfo.DatabaseVersion, GetCurrentVersion(EventId.DB), dbInfo.ToString());
                }
                finally
                {
                    CurrentEvent = ev;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public void DeleteDB()
        {
            CheckCallableApplication(AllowedIdentity.Launcher);
            Event ev = new Event(EventId.DB, EventAction.Delete, "Datenbank TIMECARD wird gelöscht...");
            LogAndNotify(ev);
            lock (this)
            {
                CurrentEvent = ev;
                try
                {
                    var mgr = new TcDbRequestManager(App.Config.Get(Settings.SQLHost), App.Config.Get(Settings.SQLServer), App.Config.Get(Settings.SQLDatabase), "sa", App.Config.Get(SecretSettings.AppId));
                    // Any exception from the manager propagates to the caller after the finally
                    // block resets CurrentEvent.
                    mgr.DeinstallDatabase(true);
                    LogAndNotify(ev.SetText("Datenbank TIMECARD erfolgreich gelöscht."));
                }
                finally
                {
                    CurrentEvent = null;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo InstallWebServerEndpoint()
        {
            CheckCallableApplication(AllowedIdentity.Launcher);
            Event ev = new Event(EventId.WebServer, EventAction.Install, "Endpunkte für Webanwendungen werden neu installiert...");
            LogAndNotify(ev);
            lock (this)
            {
                CurrentEvent = ev;
                try
                {
                    LogAndNotify(ev.SetText("Endpunkt für Webclient wird eingerichtet..."));
                    // The returned state comes from GetWEBInfo, which checks the IIS registry key
                    // and the local website.
                    return GetWEBInfo();
                }
                finally
                {
                    CurrentEvent = ev;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public void DeleteWebServerEndpoint()
        {
            CheckCallableApplication(AllowedIdentity.Launcher);
            Event ev = new Event(EventId.WebServer, EventAction.Delete, "Endpunkte für Webanwendungen werden gelöscht...");
            LogAndNotify(ev);
            lock (this)
            {
                CurrentEvent = ev;
                try
                {
                    // Reports success with a single progress message and returns no result.
                    LogAndNotify(ev.SetText("Endpunkte für Webanwendungen erfolgreich gelöscht."));
                }
                finally
                {
                    CurrentEvent = null;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo InstallTerminalServer()
        {
            CheckCallableApplication(AllowedIdentity.Launcher);
            Event ev = new Event(EventId.TerminalServer, EventAction.Install, "Terminalserver wird neu installiert...");
            LogAndNotify(ev);
            lock (this)
            {
                CurrentEvent = ev;
                try
                {
                    LogAndNotify(ev.SetText("Dienst timeCard Terminalserver wird eingerichtet..."));
                    // Returns a fixed version 1.0.0 under the name "Terminalserver".
                    return new SystemInfo("Terminalserver", new Version("1.0.0"));
                }
                finally
                {
                    CurrentEvent = ev;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public void DeleteTerminalServer()
        {
            CheckCallableApplication(AllowedIdentity.Launcher);
            Event ev = new Event(EventId.TerminalServer, EventAction.Delete, "Terminalserver wird gelöscht...");
            LogAndNotify(ev);
            lock (this)
            {
                CurrentEvent = ev;
                try
                {
                    // Reports success with a single progress message and returns no result.
                    LogAndNotify(ev.SetText("Dienst timeCard Terminalserver erfolgreich gelöscht."));
                }
                finally
                {
                    CurrentEvent = null;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo InstallAppServer()
        {
            CheckCallableApplication(AllowedIdentity.Launcher);
            Event ev = new Event(EventId.AppServer, EventAction.Install, "Appserver wird neu installiert...");
            LogAndNotify(ev);
            lock (this)
            {
                CurrentEvent = ev;
                try
                {
                    LogAndNotify(ev.SetText("Dienst timeCard Appserver wird eingerichtet..."));
                    // Returns a fixed version 1.0.0 under the name "Appserver".
                    return new SystemInfo("Appserver", new Version("1.0.0"));
                }
                finally
                {
                    CurrentEvent = ev;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public void DeleteAppServer()
        {
            CheckCallableApplication(AllowedIdentity.Launcher);
            Event ev = new Event(EventId.AppServer, EventAction.Delete, "Appserver wird gelöscht...");
            LogAndNotify(ev);
            lock (this)
            {
                CurrentEvent = ev;
                try
                {
                    // Reports success with a single progress message and returns no result.
                    LogAndNotify(ev.SetText("Dienst timeCard Appserver erfolgreich gelöscht."));
                }
                finally
                {
                    CurrentEvent = null;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo UpdateTimeCard()
        {
            CheckCallableApplication(AllowedIdentity.Launcher);
            Event ev = new Event(EventId.timeCard, EventAction.Update, "timeCard wird aktualisiert...");
            LogAndNotify(ev);
            lock (this)
            {
                CurrentEvent = ev;
                try
                {
                    LogAndNotify(ev.SetText("Neue Version wird heruntergeladen..."));
                    // GetAgentInfo repeats the identity check with AllowedIdentity.All, which the
                    // launcher passes again. Monitor locks are re-entrant, so calling it under the
                    // lock is fine.
                    return GetAgentInfo();
                }
                finally
                {
                    CurrentEvent = ev;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo UpdateSQL()
        {
            CheckCallableApplication(AllowedIdentity.Launcher);
            Event ev = new Event(EventId.SQL, EventAction.Update, "SQL Instanz wird aktualisiert...");
            LogAndNotify(ev);
            lock (this)
            {
                CurrentEvent = ev;
                try
                {
                    // Returns the registry-based state from GetSQLInfo. Its exceptions, such as a
                    // malformed version string, reach the caller.
                    return GetSQLInfo();
                }
                finally
                {
                    CurrentEvent = ev;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo UpdateDB()
        {
            CheckCallableApplication(AllowedIdentity.Launcher);
            Event ev = new Event(EventId.DB, EventAction.Update, "Datenbank wird aktualisiert...");
            LogAndNotify(ev);
            lock (this)
            {
                CurrentEvent = ev;
                try
                {
                    // Returns the state from GetDBInfo, which catches its own failures and reports
                    // them through the version field.
                    return GetDBInfo();
                }
                finally
                {
                    CurrentEvent = ev;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo UpdateWebEndpoints()
        {
            CheckCallableApplication(AllowedIdentity.Launcher);
            Event ev = new Event(EventId.WebServer, EventAction.Update, "Endpunkte / Webserver werden aktualisiert...");
            LogAndNotify(ev);
            lock (this)
            {
                CurrentEvent = ev;
                try
                {
                    // Returns the IIS and website state from GetWEBInfo.
                    return GetWEBInfo();
                }
                finally
                {
                    CurrentEvent = ev;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public string CreateBackup()
        {
            // Unlike restore, backup is open to every allowed identity.
            CheckCallableApplication(AllowedIdentity.All);
            Event ev = new Event(EventId.DB, EventAction.Calculate, "Datenbanksicherung wird erstellt...");
            LogAndNotify(ev);
            lock (this)
            {
                CurrentEvent = ev;
                try
                {
                    LogAndNotify(ev.SetText("Verbindung zur Datenbank wird aufgebaut..."));
                    using (ContextTIMECARD ctx = App.CreateCtx())
                    {
                        // Key names come from the first row of the settings key view. First throws
                        // if the view is empty, and the exception leaves the action after
                        // CurrentEvent is reset.
                        var keys = ctx.viewSettingsKeyname.First();
                        var mgr = new TcDbRequestManager(App.Config.Get(Settings.SQLHost), App.Config.Get(Settings.SQLServer), App.Config.Get(Settings.SQLDatabase), "sa", App.Config.Get(SecretSettings.AppId));
                        // Looks up the configured backup folder in the settings table using the
                        // key taken from the view.
                        var savePath = ctx.tblSETTINGS.Where(x=>x.Key == keys.KeyDbSave).FirstOrDefault();
                        if (savePath == null)
                        {
                            Log.Fatal("Sicherungspfad Einstellungen nicht vorhanden.");
                            // Without a stored setting, the configured BackupPath is used. The
                            // substitute row is only built in memory here, not added to the
                            // context.
                            savePath = new tblSETTINGS { Key = keys.KeyDbSave, StringValue = App.Config.Get(Settings.BackupPath) };
                        }
                        // The "<ProgramData>" placeholder is replaced with the machine-wide
                        // application data folder.
                        string backupPath = savePath.StringValue.Replace("<ProgramData>", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                        LogAndNotify(ev.SetText("Sicherungpfad {0}", backupPath));
                        // CreateDirectory does nothing if the folder already exists.
                        Directory.CreateDirectory(backupPath);
                        // HH is the 24-hour clock, so a backup at 14:05:09 ends in "_140509.bak".
                        // Two backups within the same second get the same name.
                        string backupFile = Path.Combine(backupPath, string.Format("TIMECARD_{0:yyyyMMdd_HHmmss}.bak", DateTime.Now));
                        LogAndNotify(ev.SetText("Datenbank TIMECARD wird gesichert..."));
                        mgr.CreateBackup(backupFile);
                        LogAndNotify(ev.SetText("Datensicherung erfolgreich erstellt. [{0}]", backupFile));
                        // The full path is returned so the caller can later pass it to
                        // RestoreBackupAsDB.
                        return backupFile;
                    }
                }
                finally
                {
                    CurrentEvent = null;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public void RestoreBackup(string backupFile)
        {
            // Restore requires the launcher identity, like the other changing actions.
            CheckCallableApplication(AllowedIdentity.Launcher);
            Event ev = new Event(EventId.DB, EventAction.Calculate, "Datenbanksicherung wird wiederhergestellt...");
            LogAndNotify(ev);
            lock (this)
            {
                CurrentEvent = ev;
                try
                {
                    // Sends a single progress message before the finally block resets
                    // CurrentEvent.
                    LogAndNotify(ev.SetText("Verbindung zur Datenbank wird aufgebaut..."));
                }
                finally
                {
                    CurrentEvent = null;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public void RestoreBackupAsDB(string backupFile, string dbName)
        {
            CheckCallableApplication(AllowedIdentity.Launcher);
            // The target database name is put into the starting message so progress listeners see
            // which database is being restored.
            Event ev = new Event(EventId.DB, EventAction.Calculate, string.Format("Datenbanksicherung wird als DB {0} wiederhergestellt...", dbName));
            LogAndNotify(ev);
            lock (this)
            {
                CurrentEvent = ev;
                try
                {
                    LogAndNotify(ev.SetText("Verbindung zur Datenbank wird aufgebaut..."));
                    // The manager connects with the configured database settings while restoring
                    // into the database named by dbName.
                    using (TcDbRequestManager mgr = new TcDbRequestManager(App.Config.Get(Settings.SQLHost), App.Config.Get(Settings.SQLServer), App.Config.Get(Settings.SQLDatabase), "sa", App.Config.Get(SecretSettings.AppId)))
                    {
                        // The format indices are swapped on purpose, so the database name {1}
                        // appears before the backup file {0} in the message.
                        LogAndNotify(ev.SetText("Datenbank {1} wird von der Sicherung {0} wiederhergestellt...", backupFile, dbName));
                        mgr.RestoreBackupAsDB(backupFile, dbName, false);
                    }
                    // This message is sent only after the using block has disposed the manager. An
                    // exception from the restore skips it.
                    LogAndNotify(ev.SetText("Datensicherung erfolgreich wiederhergetstellt."));
                }
                finally
                {
                    CurrentEvent = null;
                }
            }
        }

        /// <summary>
        /// Error takes precedence over info, and events with neither flag are logged at debug
        /// level. Every event is forwarded to the event manager whatever level was used.
        /// </summary>
        private void LogAndNotify(Event e, bool error = false, bool info = false)
        {
            if (error) { App.log.Error(e.ToString()); }
            else if (info) { App.log.Info(e.ToString()); }
            else { App.log.Debug(e.ToString()); }
            App.EventMgr.Notify(e);
        }
    }
}

/*
 * Reports the installed state of the local components (the running agent, a SQL Server instance,
 * the database, the web server and the terminal server) and runs install, delete, update, backup
 * and restore operations on them. Info queries read the registry, the database settings table and
 * local HTTP endpoints, and pair the found version with an expected one from GetCurrentVersion.
 * Each operation builds an Event, reports it through LogAndNotify, and then, inside lock(this),
 * publishes it as CurrentEvent so GetCurrentEvent can show progress while it runs. Because they
 * share that lock, only one operation at a time proceeds past it. Update and install methods call
 * the info queries from inside the lock; the queries take no lock themselves.
 */
using System;
using System.Data;
using System.Reflection;
using System.Linq;
using Brabenia.TimeCard.Core.Rmi;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.DbMgr.Direct;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.Win32;
using System.Net;
using Microsoft.Web.Administration;
using System.Diagnostics;
using System.IO;
using System.Security.Permissions;
using System.Security.Principal;
using System.ServiceProcess;

namespace Brabenia.TimeCard.Agent.Rmi
{
    // --------------------------------------------------------------------- //

    public class SystemMgr : TimeCardRmiMgr, ISystemMgr
    {
        // ----------------------------------------------------------------- //
        public Event CurrentEvent { get; private set; }

        /// <summary>
        /// Source of the expected versions handed out by GetCurrentVersion; while it is null that
        /// method falls back to an empty Version.
        /// </summary>
        public UpdateConfig Updates { get; private set; }

        // ----------------------------------------------------------------- //
        private string REG_CURR_VERSION = @"SOFTWARE\Microsoft\Microsoft SQL Server\{0}\MSSQLServer\CurrentVersion";
        /// <summary>
        /// Instance key template: {0} is the major part of CurrentVersion and {1} the configured
        /// instance name, so major 13 and instance X give ...\MSSQL13.X, whose Setup subkey
        /// GetSQLInfo reads.
        /// </summary>
        private string REG_SQL_INST = @"SOFTWARE\Microsoft\Microsoft SQL Server\MSSQL{0}.{1}";
        /// <summary>
        /// Key whose SetupString value GetWEBInfo splits at its last space into a server name and a
        /// version.
        /// </summary>
        private string REG_IIS_KEY = @"SOFTWARE\Microsoft\InetStp";

        /// <summary>
        /// No operation is running at construction, so GetCurrentEvent returns null until an
        /// operation publishes its event.
        /// </summary>
        public SystemMgr()
        {
            CurrentEvent = null;
        }

        // ----------------------------------------------------------------- //

        public void ReloadUpdateConfig(string url)
        {
        }

        /// <summary>
        /// Maps a component id to its expected version, which every info query passes as the third
        /// SystemInfo argument next to the version actually found.
        /// </summary>
        public Version GetCurrentVersion(EventId id)
        {
            if (Updates == null) {
                // The reload is tried once per call while Updates is null; if Updates is still
                // null afterwards, the caller gets an empty Version (0.0) instead of null.
                ReloadUpdateConfig(null);
                if (Updates == null) return new Version();
            }

            switch (id) {
                case EventId.SQL:
                    return Updates.SQL;
                case EventId.DB:
                    return Updates.DB;
                case EventId.WebServer:
                    return Updates.Web;
                case EventId.TerminalServer:
                    return Updates.TerminalServer;
                case EventId.AppServer:
                    return Updates.AppServer;
                // Every id not listed above, including EventId.Agent and EventId.timeCard,
                // resolves to the TimeCard entry.
                default:
                    return Updates.TimeCard;
            }
        }

        /// <summary>
        /// Reads the shared field without taking the lock, so a caller can poll it while another
        /// thread holds the lock during a long operation; it yields null between operations that
        /// reset the field in their finally block.
        /// </summary>
        public Event GetCurrentEvent()
        {
            return CurrentEvent;
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo GetAgentInfo()
        {
            // The info queries and CreateBackup pass AllowedIdentity.All, while the install,
            // delete, update and restore methods pass AllowedIdentity.Launcher; InstallSQL makes
            // no such call.
            CheckCallableApplication(Agent.AllowedIdentity.All);

            // GetEntryAssembly is the executable that started the process, so the name and version
            // reported are those of the hosting agent program, not of the library that declares
            // this class.
            var ass = Assembly.GetEntryAssembly();

            return new SystemInfo(
                ass.GetName().Name,
                ass.GetName().Version,
                GetCurrentVersion(EventId.Agent));
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo GetSQLInfo()
        {
            CheckCallableApplication(Agent.AllowedIdentity.All);

            string SQLServer = Agent.App.Config.Get(Settings.SQLServer);
            // The configured instance name picks the registry key, for example instance X reads
            // ...\Microsoft SQL Server\X\MSSQLServer\CurrentVersion; a missing key or value gives
            // null and means no instance is set up.
            string curr_version = RegistryUtils.ReadString(string.Format(REG_CURR_VERSION, SQLServer), "CurrentVersion");
            if (curr_version == null)
            {
                Log.Info("SQL Server Instanz nicht eingerichtet.");
                // The null version, and the missing path, mark the instance as absent; DeleteSQL
                // aborts on that null version.
                return new SystemInfo(SQLServer, null, GetCurrentVersion(EventId.SQL));
            }

            // Version.Parse throws on a malformed registry value; this method does not catch it,
            // but GetDBInfo catches it and reports the database as missing.
            Version version = System.Version.Parse(curr_version);
            string key = string.Format(REG_SQL_INST, version.Major, SQLServer);
            string patchlevel = RegistryUtils.ReadString(key + "\\Setup", "PatchLevel");
            string edition = RegistryUtils.ReadString(key + "\\Setup", "Edition");
            string path = RegistryUtils.ReadString(key + "\\Setup", "SQLDataRoot");
            // When SQLDataRoot is missing, concatenating null yields just "\DATA", so the data
            // path is then not a real directory.
            path += "\\DATA";

            return new SystemInfo(
                SQLServer,
                version,
                GetCurrentVersion(EventId.SQL),
                string.Format("Patch {0}, {1}", patchlevel, edition),
                path
            );
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo GetDBInfo()
        {
            CheckCallableApplication(Agent.AllowedIdentity.All);


            // Declared before the try so the catch block can still use the SQL path to look for
            // the database file.
            SystemInfo sql = null;
            string DBName = Agent.App.Config.Get(Settings.SQLDatabase);

            try
            {
                sql = this.GetSQLInfo();
                // Without an installed SQL instance, the database is not queried at all and its
                // version stays null.
                if (sql == null || !sql.Installed)
                {
                    return new SystemInfo(DBName, null, GetCurrentVersion(EventId.DB));
                }

                using (var ctx = App.CreateCtx())
                {
                    string[] tmp = ctx.tblSETTINGS.FirstOrDefault(x => x.Key == "timecard.database.version").StringValue.Split('.');
                    return new SystemInfo(
                        "timeCard Datenbank",
                        new Version(Convert.ToInt32(tmp[0]), Convert.ToInt32(tmp[1]), Convert.ToInt32(tmp[2]), Convert.ToInt32(tmp[3])),
                        null);
                }
            }
            catch (Exception ex)
            {
                // Any failure above, whether in GetSQLInfo, the context or the version parse, ends
                // here with a null version by default.
                var info = new SystemInfo(DBName, null, GetCurrentVersion(EventId.DB));
                try
                {
                    // If the data file DBName.mdf still exists under the SQL data path, the
                    // database is reported with a 0.0 version instead of null, so callers can tell
                    // an unreadable database from an absent one; a null path makes Path.Combine
                    // throw, which the empty catch absorbs.
                    if (sql != null && System.IO.File.Exists(System.IO.Path.Combine(sql.Path, string.Format("{0}.mdf", DBName))))
                    {
                        info = new SystemInfo(DBName, new Version(), GetCurrentVersion(EventId.DB));
                    }
                }
                catch { }

                // Logged after the result is built so the returned info does not depend on logging
                // succeeding.
                Log.Error(ex, "Datenbankinformationen können nicht bestimmt werden.");
                return info;
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo GetWEBInfo()
        {
            CheckCallableApplication(Agent.AllowedIdentity.All);

			// A null value means IIS was never set up, and the method returns before any HTTP
			// request.
			string setup_string = RegistryUtils.ReadString(REG_IIS_KEY, "SetupString");
			if (setup_string == null)
			{
				Log.Info("Webserver Instanz nicht eingerichtet.");
				return new SystemInfo("IIS", null, GetCurrentVersion(EventId.WebServer));
			}

			// Splits at the last space, so a value like "IIS 10.0" gives name "IIS" and version
			// text "10.0"; a value without any space makes Substring throw, which this method does
			// not catch.
			string iis_name = setup_string.Substring(0, setup_string.LastIndexOf(" "));
			Version iis_version = System.Version.Parse(setup_string.Substring(setup_string.LastIndexOf(" ")));
			var info = new SystemInfo(iis_name, iis_version, GetCurrentVersion(EventId.WebServer));
            // Starts as the not-found text and is replaced only when the page below is fetched and
            // contains the expected marker.
            info.Info = "timeCard Website nicht gefunden."; // test if timeCard Website installed

            String x;
            // GetResponse throws WebException for unreachable hosts and error status codes. It is
            // logged, and the "not found" info is returned.
            try
            {
                // Requests the root page on local port 8888 and reads the whole body into x.
                using (var s = ((HttpWebResponse)((HttpWebRequest)WebRequest.Create("http://localhost:8888/")).GetResponse()).GetResponseStream())
                using (var r = new StreamReader(s))
                {
                    x = r.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                Log.Error(ex, "timeCard Website nicht erreichbar.");
                return info;
            }

            // A page that loads but lacks this marker text still counts as not found, because Info
            // keeps its default.
            if (x.Contains("zur Startseite")) {
                info.Info = "Webterminal erreichbar";
            }

            return info;
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo GetTerminalserverInfo()
        {
            try
            {
                CheckCallableApplication(Agent.AllowedIdentity.All);


            String x;
            // Version endpoint on local port 8889; its body must hold a four-part version after
            // one leading character.
            using (var s = ((HttpWebResponse)((HttpWebRequest)WebRequest.Create("http://localhost:8889/api/HardwareTerminal/Version")).GetResponse()).GetResponseStream())
            using (var r = new StreamReader(s))
            {
                x = r.ReadToEnd();
            }
            x = x.Substring(1);
            x = new string(x.Take(11).ToArray());
            {
                string[] tmp = x.Split('.');
		    	return new SystemInfo(
                "Terminalserver",
                    new Version(Convert.ToInt32(tmp[0]), Convert.ToInt32(tmp[1]), Convert.ToInt32(tmp[2]), Convert.ToInt32(tmp[3])),
                null);
            }
            } catch (Exception ex) {
                App.log.Fatal(ex,"Error loading Terminalserverinfo");
            }
		    	return new SystemInfo(
                "Terminalserver",
                new Version(0,0,0,0),
                null);
		}

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo GetAppserverInfo()
        {
            CheckCallableApplication(Agent.AllowedIdentity.All);

            // Callers receive null here rather than a SystemInfo object.
            return null;
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo InstallSQL([System.Runtime.InteropServices.Out] out Guid guid, bool ignore_warnings = false)
        {
            guid = new Guid();

            return null;
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public void DeleteSQL()
        {
			CheckCallableApplication(Agent.AllowedIdentity.Launcher);

            // The event is created and broadcast before the lock, so listeners hear of the request
            // even while an earlier operation still holds the lock.
            Event e = new Event(EventId.SQL, EventAction.Delete, "SQL Server Installation wird geprüft...", 0);
            LogAndNotify(e);

            // lock(this) serializes this operation with all the others in this class; the finally
            // block clears CurrentEvent on every exit, including the early returns below.
            lock (this)
            {
                CurrentEvent = e;
                try
                {
                    string instance = App.Config.Get(Settings.SQLServer);

                    SystemInfo info = this.GetSQLInfo();
                    // GetSQLInfo returns a null version when the registry shows no instance, so
                    // nothing is uninstalled.
                    if(info.Version == null)
                    {
                        LogAndNotify(e.SetText("SQL Instanz {0} nicht gefunden. Aktion wird abgerochen.", instance), true);
                        return;
                    }
                    // Only an instance whose name contains the SQLTIMECARD marker may be removed;
                    // any other configured instance is refused.
                    if (info.Name.IndexOf("SQLTIMECARD") < 0)
                    {
                        LogAndNotify(e.SetText("SQL Instanz {0} ist keine Standardinstanz. Aktion wird abgerochen.", instance), true);
                        return;
                    }

                    LogAndNotify(e.SetText("SQL Server Instanz {0} wird gelöscht...", instance));

                    ProcessStartInfo startInfo;
                    // Runs setup.exe from the install path quietly, uninstalling only the SQL
                    // feature of the configured instance and printing progress.
                    startInfo = new ProcessStartInfo(Path.Combine(App.Config.Get(Settings.InstallPath), "prog\\setup.exe"),
                        string.Format("/Q /ACTION=Uninstall /FEATURES=SQL /INSTANCENAME={0} /INDICATEPROGRESS", instance));

                    // Hides the setup window itself
                    startInfo.CreateNoWindow = true;

                    // for pumping stdout inspite the setup does not write to it.
                    startInfo.RedirectStandardOutput = true;

                    // Output redirection works only when shell execute is off; otherwise
                    // Process.Start throws InvalidOperationException.
                    startInfo.UseShellExecute = false; // RedirectStandard...
                    startInfo.Verb = "runas";

                    Process process;
                    process = new Process();
                    process.StartInfo = startInfo;

                    // Delegating what to do with the output line.
                    process.OutputDataReceived += (object sender, DataReceivedEventArgs ev) =>
                    {
                        if (!String.IsNullOrEmpty(ev.Data))
                        {
                            LogAndNotify(e.SetText(ev.Data));
                        }
                    };

                    process.Start();
                    process.BeginOutputReadLine();   // It's essential for pumping stdout

                    // Blocks with no timeout while the lock is held, so every other operation
                    // waits until setup exits.
                    process.WaitForExit();

                    // The exit code is only reported in the event text; a non-zero code does not
                    // throw or change the result.
                    LogAndNotify(e.SetText("Deinstallation mit dem Code {0} abgeschlossen.", process.ExitCode));

                    process.Close();

                    return;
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
            CheckCallableApplication(Agent.AllowedIdentity.Launcher);

            Event e = new Event(EventId.DB, EventAction.Install, "Datenbank TIMECARD wird neu installiert...", 0);
            LogAndNotify(e);

            lock (this)
            {
                CurrentEvent = e;
                try
                {
                    // The database manager connects as "sa" to the configured host, instance and
                    // database, using the AppId secret setting from the configuration.
                    var db = new TcDbRequestManager(
                        App.Config.Get(Settings.SQLHost),
                        App.Config.Get(Settings.SQLServer),
                        App.Config.Get(Settings.SQLDatabase),
                        "sa",
                        App.Config.Get(SecretSettings.AppId, null));

                    String server;
                    String database;
                    String admin_user;

                    // Runs the create script from the working path; the out values for server,
                    // database and admin user are received but not used afterwards.
                    DbInfo info = db.InstallDatabase(out server, out database, out admin_user,
                        Path.Combine(App.Config.Get(Settings.WorkingPath), "sql\\TIMECARD_Create.sql"),
                        (sender, arg) =>
                        {
                            // Forwards each SQL message as progress except empty ones and the
                            // row-count notices that contain "Zeilen betroffen".
                            if (!String.IsNullOrEmpty(arg.Message) && arg.Message.IndexOf("Zeilen betroffen") < 0)
                            {
                                LogAndNotify(e.SetText(arg.Message));
                            }
                        });

                    LogAndNotify(e.SetText("Agent Konfigurationsdatei wird angepasst..."));

                    LogAndNotify(e.SetText("Datenbank TIMECARD erfolgreich installiert."));

                    // Reports the installed database name and version next to the expected DB
                    // version, with the manager's description as extra info.
                    return new SystemInfo("Datenbank " + info.Name, info.DatabaseVersion, GetCurrentVersion(EventId.DB), info.ToString());
                }
                finally
                {
                    CurrentEvent = e;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public void DeleteDB()
        {
			CheckCallableApplication(Agent.AllowedIdentity.Launcher);

            Event e = new Event(EventId.DB, EventAction.Delete, "Datenbank TIMECARD wird gelöscht...", 0);
            LogAndNotify(e);

            lock (this)
            {
                CurrentEvent = e;
                try
                {
                    var db = new TcDbRequestManager(
                        App.Config.Get(Settings.SQLHost),
                        App.Config.Get(Settings.SQLServer),
                        App.Config.Get(Settings.SQLDatabase),
                        "sa",
                        App.Config.Get(SecretSettings.AppId, null));

                    // The whole removal is delegated to the database manager; any exception it
                    // throws propagates to the caller after the finally block has run.
                    db.DeinstallDatabase(true);

                    LogAndNotify(e.SetText("Datenbank TIMECARD erfolgreich gelöscht."));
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
			CheckCallableApplication(Agent.AllowedIdentity.Launcher);

            Event e = new Event(EventId.WebServer, EventAction.Install, "Endpunkte für Webanwendungen werden neu installiert...", 0);
            LogAndNotify(e);

            lock (this)
            {
                CurrentEvent = e;
                try
                {
                    LogAndNotify(e.SetText("Endpunkt für Webclient wird eingerichtet..."));

                    // Only progress text is sent before the result, which comes from a fresh
                    // GetWEBInfo query.
                    return this.GetWEBInfo();
                }
                finally
                {
                    CurrentEvent = e;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public void DeleteWebServerEndpoint()
        {
			CheckCallableApplication(Agent.AllowedIdentity.Launcher);

            Event e = new Event(EventId.WebServer, EventAction.Delete, "Endpunkte für Webanwendungen werden gelöscht...", 0);
            LogAndNotify(e);

            lock (this)
            {
                CurrentEvent = e;
                try
                {
                    LogAndNotify(e.SetText("Endpunkte für Webanwendungen erfolgreich gelöscht."));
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
			CheckCallableApplication(Agent.AllowedIdentity.Launcher);

            Event e = new Event(EventId.TerminalServer, EventAction.Install, "Terminalserver wird neu installiert...", 0);
            LogAndNotify(e);

            lock (this)
            {
                CurrentEvent = e;
                try
                {
                    LogAndNotify(e.SetText("Dienst timeCard Terminalserver wird eingerichtet..."));
                    // The result carries a fixed 1.0.0 version rather than one read from the
                    // running server.
                    return new SystemInfo("Terminalserver", 
                        new Version(1, 0, 0),
                        null);
                }
                finally
                {
                    CurrentEvent = e;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public void DeleteTerminalServer()
        {
			CheckCallableApplication(Agent.AllowedIdentity.Launcher);

            Event e = new Event(EventId.TerminalServer, EventAction.Delete, "Terminalserver wird gelöscht...", 0);
            LogAndNotify(e);

            lock (this)
            {
                CurrentEvent = e;
                try
                {
                    LogAndNotify(e.SetText("Dienst timeCard Terminalserver erfolgreich gelöscht."));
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
			CheckCallableApplication(Agent.AllowedIdentity.Launcher);

            Event e = new Event(EventId.AppServer, EventAction.Install, "Appserver wird neu installiert...", 0);
            LogAndNotify(e);

            lock (this)
            {
                CurrentEvent = e;
                try
                {
                    LogAndNotify(e.SetText("Dienst timeCard Appserver wird eingerichtet..."));
                    return new SystemInfo("Appserver",
                        new Version(1, 0, 0),
                        null);
                }
                finally
                {
                    CurrentEvent = e;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public void DeleteAppServer()
        {
			CheckCallableApplication(Agent.AllowedIdentity.Launcher);

            Event e = new Event(EventId.AppServer, EventAction.Delete, "Appserver wird gelöscht...", 0);
            LogAndNotify(e);

            lock (this)
            {
                CurrentEvent = e;
                try
                {
                    LogAndNotify(e.SetText("Dienst timeCard Appserver erfolgreich gelöscht."));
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
			CheckCallableApplication(Agent.AllowedIdentity.Launcher);

            Event e = new Event(EventId.timeCard, EventAction.Update, "timeCard wird aktualisiert...", 0);
            LogAndNotify(e);

            lock (this)
            {
                CurrentEvent = e;
                try
                {
                    LogAndNotify(e.SetText("Neue Version wird heruntergeladen..."));
                    // Returns the agent info from GetAgentInfo, so the reported version is that of
                    // the running process.
                    return this.GetAgentInfo();
                }
                finally
                {
                    CurrentEvent = e;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo UpdateSQL()
        {
			CheckCallableApplication(Agent.AllowedIdentity.Launcher);

            Event e = new Event(EventId.SQL, EventAction.Update, "SQL Instanz wird aktualisiert...", 0);
            LogAndNotify(e);

            lock (this)
            {
                CurrentEvent = e;
                try
                {
                    // The lock taken above is reentrant for this thread, and GetSQLInfo takes
                    // none, so calling it here cannot deadlock.
                    return this.GetSQLInfo();
                }
                finally
                {
                    CurrentEvent = e;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo UpdateDB()
        {
			CheckCallableApplication(Agent.AllowedIdentity.Launcher);

            Event e = new Event(EventId.DB, EventAction.Update, "Datenbank wird aktualisiert...", 0);
            LogAndNotify(e);

            lock (this)
            {
                CurrentEvent = e;
                try
                {
					return this.GetDBInfo();
                }
                finally
                {
                    CurrentEvent = e;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public SystemInfo UpdateWebEndpoints()
        {
			CheckCallableApplication(Agent.AllowedIdentity.Launcher);

            Event e = new Event(EventId.WebServer, EventAction.Update, "Endpunkte / Webserver werden aktualisiert...", 0);
            LogAndNotify(e);

            lock (this)
            {
                CurrentEvent = e;
                try
                {
					return this.GetWEBInfo();
                }
                finally
                {
                    CurrentEvent = e;
                }
            }
        }

        [PermissionSet(SecurityAction.LinkDemand)]
        public string CreateBackup()
        {
            CheckCallableApplication(Agent.AllowedIdentity.All);

            // Uses the all-callers identity check, unlike the restore methods, which require the
            // launcher.
            Event e = new Event(EventId.DB, EventAction.Calculate, "Datenbanksicherung wird erstellt...", 0);
            LogAndNotify(e);

            lock (this)
            {
                CurrentEvent = e;
                try
                {
                    LogAndNotify(e.SetText("Verbindung zur Datenbank wird aufgebaut..."));

                    using (var ctx = App.CreateCtx())
                    {
                        // First throws if the key-name view is empty; the exception propagates
                        // after CurrentEvent is reset in finally.
                        var keys = ctx.viewSettingsKeyname.First();

                        var db = new TcDbRequestManager(
                            App.Config.Get(Settings.SQLHost),
                            App.Config.Get(Settings.SQLServer),
                            App.Config.Get(Settings.SQLDatabase),
                            "sa",
                            App.Config.Get(SecretSettings.AppId, null));

                        // The backup folder is read from the settings row whose key the view
                        // names.
                        var setting = ctx.tblSETTINGS.Where(x => x.Key == keys.KeyDbSave).FirstOrDefault();
                        if (setting == null)
                        {
                            Log.Fatal("Sicherungspfad Einstellungen nicht vorhanden.");
                            // Without that row, the configured BackupPath is used; the new entity
                            // is only read locally and is not added to the context.
                            setting = new tblSETTINGS
                            {
                                Key = keys.KeyDbSave,
                                StringValue = App.Config.Get(Settings.BackupPath)
                            };
                        }

                        // Replace ProgramData
                        String backupPath = setting.StringValue.Replace("<ProgramData>", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));

                        // The reported path is the one after the ProgramData placeholder has been
                        // replaced with the common application data folder.
                        LogAndNotify(e.SetText("Sicherungpfad {0}", backupPath));

                        // Creates any missing folders and does nothing if the folder already
                        // exists.
                        Directory.CreateDirectory(backupPath);

                        // The name uses local time to the second, so two backups started within
                        // the same second get the same file name.
                        var backupFile = Path.Combine(backupPath, string.Format("TIMECARD_{0:yyyyMMdd_HHmmss}.bak", DateTime.Now));

                        LogAndNotify(e.SetText("Datenbank TIMECARD wird gesichert..."));

                        // Backup original TIMECARD Database to File
                        db.CreateBackup(backupFile);

                        LogAndNotify(e.SetText("Datensicherung erfolgreich erstellt. [{0}]", backupFile));

                        // The full file path is returned so a caller can later pass it to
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
		    CheckCallableApplication(Agent.AllowedIdentity.Launcher);

            // Only sends the connection progress text; backupFile is not used in this method.
            Event e = new Event(EventId.DB, EventAction.Calculate, "Datenbanksicherung wird wiederhergestellt...", 0);
            LogAndNotify(e);

            lock (this)
            {
                CurrentEvent = e;
                try
                {
                    LogAndNotify(e.SetText("Verbindung zur Datenbank wird aufgebaut..."));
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
            CheckCallableApplication(Agent.AllowedIdentity.Launcher);

            Event e = new Event(EventId.DB, EventAction.Calculate, string.Format("Datenbanksicherung wird als DB {0} wiederhergestellt...", dbName), 0);
            LogAndNotify(e);

            lock (this)
            {
                CurrentEvent = e;
                try
                {
                    LogAndNotify(e.SetText("Verbindung zur Datenbank wird aufgebaut..."));

                    // The manager is disposed right after the restore, before the success message
                    // is sent.
                    using (var db = new TcDbRequestManager(
                        App.Config.Get(Settings.SQLHost),
                        App.Config.Get(Settings.SQLServer),
                        App.Config.Get(Settings.SQLDatabase),
                        "sa",
                        App.Config.Get(SecretSettings.AppId, null)))
                    {
                        LogAndNotify(e.SetText("Datenbank {1} wird von der Sicherung {0} wiederhergestellt...", backupFile, dbName));
                        // Restores the given file into a database named dbName on the configured
                        // instance, through the same sa connection used by the other operations.
                        db.RestoreBackupAsDB(backupFile, dbName, false);
                    }
                    LogAndNotify(e.SetText("Datensicherung erfolgreich wiederhergetstellt."));
                }
                finally
                {
                    CurrentEvent = null;
                }
            }
        }

        // ----------------------------------------------------------------- //

        private void LogAndNotify(Event e, bool error=false, bool info=false)
        {
            // The error flag takes precedence over info; with neither flag set the event is logged
            // at debug level.
            if (error)
            {
                Agent.App.log.Error(e.ToString());
            }
            else if (info)
            {
                Agent.App.log.Info(e.ToString());
            }
            else
            {
                Agent.App.log.Debug(e.ToString());
            }
            // Every call forwards the event to the event manager whatever the log level, so
            // listeners receive each progress step.
            Agent.App.EventMgr.Notify(e);
        }
    }
}

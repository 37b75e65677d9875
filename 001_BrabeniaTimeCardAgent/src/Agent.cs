/*
 * Runs the TimeCard agent as a Windows service host and ties it to its database, logging and
 * remoting. Creating it sets the static App and probes the database; OnStart then brings up the
 * web terminal, JSON defaults, the scheduler and online devices, and OnStop stops those devices.
 * Database contexts come from factory methods that share the ConnectionString. A login failure for
 * RsctAgent triggers a password change and a reload of Config before the error is rethrown.
 * InitRmi exposes the system, event and device managers over .NET Remoting.
 */
using NLog;
using System;
using System.Linq;
using System.Net.Sockets;
using Brabenia.TimeCard.Core;
using System.IO;
using Brabenia.TimeCard.Core.Rmi;
using TcCore.utils;
using Newtonsoft.Json;
using System.Diagnostics;
using DevicePortalException = Microsoft.Tools.WindowsDevicePortal.RSCT.DevicePortalException;
using System.Runtime.Remoting;
using DataModel = TcPublicModel;
using DebugViewer = TcCore.utils.DebugViewer;
using Brabenia.TimeCard.Core.Model.Settings;
using TcCore.utils.Exceptions;
using Brabenia.TimeCard.Core.Model;
using Brabenia.TimeCard.Core.Model.Devices;
using WebTerminal.Models.Settings;
using DbMgr;
using Brabenia.TimeCard.Agent.Rmi;

namespace Brabenia.TimeCard.Agent
{
    public sealed class Agent : TimeCard.Core.Application, IRmiServerApplication, IRmiApplication
    {
        /// <summary>
        /// Each identity takes one bit, so they can be combined. All is 0xF, which is 1|2|4|8,
        /// meaning every one of the four identities.
        /// </summary>
        [FlagsAttribute]
        public enum AllowedIdentity
        {
            Agent = 0x1,
            Launcher = 0x2,
            Webclient = 0x4,
            TerminalServer = 0x8,
            All = 0xF,
        }

        private DeviceMgr _deviceMgr;
        /// <summary>
        /// Hides the base property and casts it to this assembly's EventMgr. The cast throws
        /// InvalidCastException if the base holds another type.
        /// </summary>
        public new EventMgr EventMgr
        {
            get { return (EventMgr)base.EventMgr; }
        }

        public static Agent App { get; private set; }
        /// <summary>
        /// The manager is built on first access and reused after that.
        /// </summary>
        public DeviceMgr DeviceMgr { get { if (_deviceMgr == null) _deviceMgr = new DeviceMgr(); return _deviceMgr; } }
        internal static TimeCardScheduler Scheduler { get => scheduler; set => scheduler = value; }
        private static TimeCardScheduler scheduler;
        private static volatile bool IsDeviceManagerRestarting;

        /// <summary>
        /// The base receives the class name "Agent". App is set before the database probe, so
        /// static access works during construction.
        /// </summary>
        public Agent() : base(typeof(Agent).Name)
        {
            App = this;
            // A failed probe is only logged, so construction still finishes when the database is
            // unreachable.
            InitDbConnection();
        }

        /// <summary>
        /// The method returns to the service at the first await, and the remaining steps run when
        /// the web terminal start completes. Any exception is logged, not rethrown.
        /// </summary>
        public async void OnStart(string[] args)
        {
            log.Fatal("OnStart...");

            try
            {
                await IISUtilities.StartWebterminal();

                // From here on, JsonConvert calls that use default settings leave out default
                // values and nulls and skip reference loops, including the exception dumps in
                // catch blocks.
                JsonConvert.DefaultSettings = () => new JsonSerializerSettings
                {
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    NullValueHandling = NullValueHandling.Ignore
                };

                Scheduler = new TimeCardScheduler();

                // Goes through the property, so this is the point where the device manager is
                // created.
                DeviceMgr.StartOnlineDevices(0);
            }
            catch (Exception e)
            {
                log.Fatal("Exception " + e);
            }
        }

        public void OnStop()
        {
            log.Fatal("OnStop...");
            try
            {
                // Checks the field rather than the property, so stopping never creates a manager
                // that was never started.
                if (_deviceMgr != null)
                    DeviceMgr.StopOnlineDevices(0);
            }
            catch (Exception e)
            {
                log.Fatal("Exception " + e);
            }
        }

        /// <summary>
        /// Initialisiert den Logmanager.
        /// </summary>
        /// <returns>Den Logger.</returns>
        public override Logger InitLogManager(string logDir, string logLevel)
        {
            // Any text that matches none of the five names below, compared case-insensitively,
            // keeps the Error level. For example, "warn" becomes Warn, and "verbose" stays Error.
            var level = LogLevel.Error;

            try
            {
                if (!Directory.Exists(logDir)) Directory.CreateDirectory(logDir);

                // addLogLevel
                if (logLevel.ToUpper().Equals(LogLevel.Debug.ToString().ToUpper()))
                    level = NLog.LogLevel.Debug;
                else if (logLevel.ToUpper().Equals(LogLevel.Info.ToString().ToUpper()))
                    level = NLog.LogLevel.Info;
                else if (logLevel.ToUpper().Equals(LogLevel.Warn.ToString().ToUpper()))
                    level = NLog.LogLevel.Warn;
                else if (logLevel.ToUpper().Equals(LogLevel.Fatal.ToString().ToUpper()))
                    level = NLog.LogLevel.Fatal;
                else if (logLevel.ToUpper().Equals(LogLevel.Trace.ToString().ToUpper()))
                    level = NLog.LogLevel.Trace;

                // Every logger gets its own file per day, named after the application name and
                // that logger.
                var link = Path.Combine(logDir, Name + ".${logger}.${shortdate}.txt");
                var archiveLink = Path.Combine(Path.Combine(logDir, "archived"), Name + ".${logger}.${shortdate}.txt");

                // Openning Logger
                var config = new NLog.Config.LoggingConfiguration();

                // A file is archived into the "archived" subfolder once a day or when it passes
                // 10,000,000 bytes. Archives carry the date and a two-digit sequence number and
                // are kept for 30 days.
                NLog.Targets.FileTarget fileTarget = new NLog.Targets.FileTarget
                {
                    FileName = link,
                    Layout = "${date:format=HH\\:mm\\:ss.fff} ${logger}: ${message} ${exception:format=ToString}",
                    ArchiveFileName = archiveLink,
                    ArchiveAboveSize = 10000000,
                    ArchiveSuffixFormat = "_{1:yyyyMMdd}_{0:00}",
                    KeepFileOpen = false,
                    ArchiveEvery = NLog.Targets.FileArchivePeriod.Day,
                    MaxArchiveDays = 30
                };

                config.AddTarget("FileTarget", fileTarget);
                var rule = new NLog.Config.LoggingRule("*", level, fileTarget);
                config.LoggingRules.Add(rule);

                // With a debugger attached, only the logger named "databaseLogger" also writes to
                // the console, while all loggers also write to the debugger output.
                if (Debugger.IsAttached)
                {
                    var consoleTarget = new NLog.Targets.ConsoleTarget();
                    consoleTarget.Layout = fileTarget.Layout;
                    config.AddTarget("Console", consoleTarget);
                    var ruleDashboard = new NLog.Config.LoggingRule("databaseLogger", level, consoleTarget);
                    config.LoggingRules.Add(ruleDashboard);


                    var debugTarget = new NLog.Targets.DebuggerTarget();
                    config.AddTarget("trace", debugTarget);
                    var rule1 = new NLog.Config.LoggingRule("*", level, debugTarget);
                    config.LoggingRules.Add(rule1);
                }

                // Errors inside NLog itself are thrown to the code that logs, rather than being
                // suppressed.
                NLog.LogManager.ThrowExceptions = true;
                NLog.LogManager.Configuration = config;
            }
            catch (Exception e)
            {
                // If setup fails, no configuration is installed, but a logger is still returned
                // and the level reported below may not have taken effect.
                Console.WriteLine("Error initializing logging. Exception: " + JsonConvert.SerializeObject(e));
            }

            var log = NLog.LogManager.GetLogger(this.GetType().Name);

            // Fatal is the highest level, so these startup lines are written under any configured
            // level.
            log.Fatal("Start-------------------------------------------------------");
            log.Fatal("LogLevel: {0}", level);
            log.Fatal("Version: {0}", Versioning.FullVersion);

            return log;
        }

        public override ApplicationProperties InitConfig()
        {
            try
            {
                Config = new ApplicationProperties();
                return Config;
            }
            catch (Exception e)
            {
                Console.WriteLine("Installationsfehler Fehler beim Laden der Registry-Werte. Programm kann nicht gestartet werden. " + JsonConvert.SerializeObject(e));
                // Callers receive null when the properties cannot be loaded.
                return null;
            }
        }

        public void InitDbConnection()
        {
            // Messages here use Error so they show up under the default Error level.
            log.Error("Verbindung zur DB wird aufgebaut...");
            try
            {
                log.Error("c OK");
                if (ConnectionString == null)
                    log.Error("connectionString is null");
                using (var ctx = new ContextTIMECARD(ConnectionString, true))
                {
                    ctx.LazyLoading = true;
                    ctx.ProxyCreation = false;
                    log.Error("Ctx OK");
                    // Reading at most one settings row proves the connection and login work. The
                    // result is discarded and the context is disposed.
                    var param = ctx.tblSETTINGS.Take(1).ToList();
                }
            }
            catch (Exception ex)
            {
                log.Error("Datenbank kann nicht initialisiert werden." + JsonConvert.SerializeObject(ex));
            }
        }

        /// <summary>
        /// The caller owns the returned context and must dispose it. On failure, the password check
        /// runs and the original exception still reaches the caller.
        /// </summary>
        internal ContextTIMECARD CreateCtx()
        {
            try
            {
                return new ContextTIMECARD(ConnectionString, true) { LazyLoading = true, ProxyCreation = true };
            }
            catch(Exception e)
            {
                fixPassword(e);
                throw e;
            }
        }

        internal CtxTcPublic CreatePublicCtx()
        {
            try
            {
                return new CtxTcPublic(ConnectionString, true) { LazyLoading = true, ProxyCreation = true };
            }
            catch (Exception e)
            {
                fixPassword(e);
                throw e;
            }
        }

        internal CtxTcDevice CreateDeviceCtx()
        {
            try
            {
                return new CtxTcDevice(ConnectionString) { LazyLoading = true, ProxyCreation = true };
            } 
            catch(Exception e)
            {
                fixPassword(e);
                throw e;
            }
        }

        public override void InitRmi()
        {
            try
            {
                base.InitRmi();
                // Singleton mode makes Remoting serve every client from one server object per
                // type, which it creates itself. The URIs are the interface names, such as
                // "IDeviceMgr".
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(SystemMgr), typeof(ISystemMgr).Name, WellKnownObjectMode.Singleton);
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(EventMgr), typeof(IEventMgr).Name, WellKnownObjectMode.Singleton);
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(DeviceMgr), typeof(IDeviceMgr).Name, WellKnownObjectMode.Singleton);
            }
            catch (Exception e)
            {
                log.Fatal(e);
            }
        }

        /// <summary>
        /// Acts only on the exact login-failure message for RsctAgent. It then changes the user's
        /// password and reloads Config, and any error in that process is logged and not thrown.
        /// </summary>
        private void fixPassword(Exception e)
        {
            try
            {
                if(e.Message.Equals("Login failed for user 'RsctAgent'"))
                {
                    log.Fatal("Fixing Password");
                    DatabaseUpdate.TCGenerateUpdateSkripts.Instance().ChangeUsersPassword();
                    Config = new ApplicationProperties();
                }
            } 
            catch(Exception f)
            {
                log.Fatal(f, "Error fixing password");
            }
        }

        public override string InitConnection()
        {
            // Builds the connection for the fixed login RsctAgent, using a secret setting together
            // with the host, server and database settings from Config.
            return ContextTIMECARD.CreateConnection("RsctAgent", Config.Get(SecretSettings.User_3, "<db-password>"),
                Config.Get(Settings.SQLHost), Config.Get(Settings.SQLServer), Config.Get(Settings.SQLDatabase));
        }

        /// <summary>
        /// Explicit interface member that returns the base SystemMgr.
        /// </summary>
        ISystemMgr IRmiApplication.SystemMgr
        {
            get
            {
                return SystemMgr;
            }
        }
    }
}

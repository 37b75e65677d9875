/*
 * Runs the time-card agent as an application whose constructor publishes the instance through App
 * and probes the database once. OnStart warms up the local web terminal over HTTPS, then sets JSON
 * defaults, creates the scheduler and starts online devices; OnStop stops devices only if the
 * device manager was ever fetched. Overridden hooks build the logging setup, the configuration,
 * the connection string and the remoting services. The context factories return new Entity
 * Framework contexts and, when creation fails, try a password repair before rethrowing.
 */
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using Brabenia.TimeCard.Agent.Rmi;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.Core.Rmi;
using Brabenia.TimeCard.DatabaseUpdate;
using Brabenia.TimeCard.DbMgr;
using System;
using System.Data.Entity;
using System.Linq;
using System.Net.Http;
using System.Runtime.Remoting;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Threading.Tasks;
using TcCore.utils;

namespace Brabenia.TimeCard.Agent
{
    public sealed class Agent : Application, IRmiServerApplication, IRmiApplication
    {
        #region enums

        /// <summary>
        /// Each value is a separate bit so identities combine; All is 1+2+4+8 = 15, every bit set.
        /// </summary>
        [Flags]
        public enum AllowedIdentity
        {
            Agent = 1,
            Launcher = 2,
            Webclient = 4,
            TerminalServer = 8,
            All = Agent + Launcher + Webclient + TerminalServer,
        };

        #endregion enums

        #region member

        /// <summary>
        /// Null until OnStart creates it.
        /// </summary>
        static TimeCardScheduler scheduler;
        static volatile bool IsDeviceManagerRestarting = false;

        #endregion member

        #region private vars

        /// <summary>
        /// Backing cache for DeviceMgr; stays null until the property is first read.
        /// </summary>
        private Rmi.DeviceMgr _deviceMgr;

        #endregion private vars

        #region public propterties
        /// <summary>
        /// Hides the base member and casts its result to the remoting type; a different runtime
        /// type makes the cast throw.
        /// </summary>
        public new Rmi.EventMgr EventMgr => (Rmi.EventMgr)base.EventMgr;
        /// <summary>
        /// Set in the constructor, so the most recently constructed Agent is the one exposed.
        /// </summary>
        public static Agent App {get; private set;}
        

        public Rmi.DeviceMgr DeviceMgr
        {
            get {
                // The first read resolves the remote object and casts it to the concrete class;
                // later reads reuse the cached instance.
                if (_deviceMgr == null) {
                    _deviceMgr = (Rmi.DeviceMgr)GetRemoteObject<IDeviceMgr>();
                }
                return _deviceMgr;
            }
        }
        internal static TimeCardScheduler Scheduler { get => scheduler; set => scheduler = value; }
        #endregion public propterties

        #region Anfang Methoden

        public Agent() : base(typeof(Agent).Name)
        {
            App = this;

            // Failures here are only logged, so construction completes even when the database is
            // unreachable.
            InitDbConnection();
        }

        public async void OnStart(string[] args)
        {
            log.Fatal("OnStart...");

            // Awaited first, so the JSON defaults and the scheduler are set only after the warm-up
            // request finishes or times out; StartWebterminal catches its own errors.
            await StartWebterminal();

            // Applies to later JsonConvert calls that pass no settings: default values and nulls
            // are omitted and reference loops are skipped instead of throwing.
            Newtonsoft.Json.JsonConvert.DefaultSettings = () => new Newtonsoft.Json.JsonSerializerSettings
            {
                DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore,
                ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
            };

            try
            {
                scheduler = new TimeCardScheduler();
                // Shares the try with the scheduler, so if the scheduler constructor throws,
                // devices are not started.
                DeviceMgr.StartOnlineDevices(0);
            }
            catch (Exception e)
            {
                log.Fatal(e);
            }
        }


        public void OnStop()
        {
            log.Fatal("OnStop...");

            try {
                // Tests the field rather than the property so stopping never triggers a remote
                // lookup that OnStart did not make.
                if (_deviceMgr != null) {
                    DeviceMgr.StopOnlineDevices(0);
                }
            } catch (Exception e) {
                log.Fatal("Exception " + e);
            }
        }




        public override Logger InitLogManager(string logDir, string logLevel)
        {
            // Stays Error when the text matches no level; matching is case-insensitive, so "info"
            // gives Info. A null logLevel throws inside the try, leaving the level at Error and no
            // configuration applied.
            LogLevel level = LogLevel.Error;
            try {
                if (!System.IO.Directory.Exists(logDir)) System.IO.Directory.CreateDirectory(logDir);
                #region log level
                if (logLevel.ToUpper().Equals(LogLevel.Debug.ToString().ToUpper())) {
                    level = LogLevel.Debug;
                }
                if (logLevel.ToUpper().Equals(LogLevel.Info.ToString().ToUpper())) {
                    level = LogLevel.Info;
                }
                if (logLevel.ToUpper().Equals(LogLevel.Warn.ToString().ToUpper())) {
                    level = LogLevel.Warn;
                }
                if (logLevel.ToUpper().Equals(LogLevel.Fatal.ToString().ToUpper())) {
                    level = LogLevel.Fatal;
                }
                if (logLevel.ToUpper().Equals(LogLevel.Trace.ToString().ToUpper())) {
                    level = LogLevel.Trace;
                }
                #endregion log level

                // The logger name and the short date are part of the file name, so each logger
                // writes its own daily file.
                var logfile = System.IO.Path.Combine(logDir, Name + ".${logger}.${shortdate}.txt");
                var logfileArchive = System.IO.Path.Combine(System.IO.Path.Combine(logDir, "archived"), Name + ".${logger}.${shortdate}.txt");

                var config = new LoggingConfiguration();

                // Files are archived when they pass 10,000,000 bytes or each day, numbered by date
                // and sequence, and archives older than 30 days are removed.
                var file = new FileTarget {
                    FileName = logfile,
                    Layout = new NLog.Layouts.SimpleLayout("${date:format=HH\\:mm\\:ss.fff} ${logger}: ${message} ${exception:format=ToString}"),
                    ArchiveFileName = logfileArchive,
                    ArchiveAboveSize = 10000000,
                    ArchiveNumbering = ArchiveNumberingMode.DateAndSequence,
                    ConcurrentWrites = true,
                    KeepFileOpen = false,
                    ArchiveEvery = FileArchivePeriod.Day,
                    MaxArchiveDays = 30
                };

                config.AddTarget("FileTarget", file);
                // Routes every logger at the chosen level or above to the file.
                LoggingRule rule1 = new LoggingRule("*", level, file);
                config.LoggingRules.Add(rule1);



                // Only in a debug session: the console receives just the "databaseLogger" logger,
                // while the debugger output receives all loggers.
                if (System.Diagnostics.Debugger.IsAttached) {
                    ConsoleTarget consoleTarget = new ConsoleTarget();
                    consoleTarget.Layout = file.Layout;

                    config.AddTarget("Console", consoleTarget);
                    // Console (only if debug session)
                    LoggingRule rule2 = new LoggingRule("databaseLogger", level, consoleTarget);
                    config.LoggingRules.Add(rule2);


                    // Debugger
                    DebuggerTarget debugger = new DebuggerTarget();
                    config.AddTarget("trace", debugger);
                    LoggingRule rule3 = new LoggingRule("*", level, debugger);
                    config.LoggingRules.Add(rule3);
                }


                // Makes errors inside NLog surface as exceptions instead of being swallowed.
                LogManager.ThrowExceptions = true;
                LogManager.Configuration = config;

            } catch (Exception e) {
                // The logger below is still created and returned even when configuration failed.
                Console.WriteLine("Error initializing logging. Exception: " + Newtonsoft.Json.JsonConvert.SerializeObject(e));
            }
            var l = LogManager.GetLogger(GetType().Name);
            // Written at Fatal so these header lines pass any configured minimum level.
            l.Fatal("Start-------------------------------------------------------");
            l.Fatal("LogLevel: {0}", level);
            l.Fatal("Version: {0}", Versioning.FullVersion);

            return l;
        }

        public override ApplicationProperties InitConfig()
        {
            try {
                Config = new ApplicationProperties();
                return Config;
            } catch (Exception snf) {
                Console.WriteLine("Installationsfehler Fehler beim Laden der Registry-Werte. Programm kann nicht gestartet werden. " + Newtonsoft.Json.JsonConvert.SerializeObject(snf));
                // Callers receive null on failure and must handle it.
                return null;
            }
        }

        public void InitDbConnection()
        {
            log.Error("Verbindung zur DB wird aufgebaut...");

            try {
                log.Error("c OK");
                // Only logged; the context is still created with the null value and the failure is
                // caught below.
                if (ConnectionString == null) {
                    log.Error("connectionString is null");
                }
                using (ContextTIMECARD ctx = new ContextTIMECARD(ConnectionString, true)) {
                    ctx.LazyLoading = true;
                    ctx.ProxyCreation = false;
                    log.Error("Ctx OK");
                    // The query is enumerated to force a real round trip; without ToList nothing
                    // would reach the database.
                    ctx.tblSETTINGS.Take(1).ToList();
                }
            } catch (Exception e) {
                log.Error("Datenbank kann nicht initialisiert werden." + Newtonsoft.Json.JsonConvert.SerializeObject(e));
            }
        }

        /// <summary>
        /// Each call returns a new context that the caller owns and must dispose; unlike the probe,
        /// proxy creation is on.
        /// </summary>
        internal ContextTIMECARD CreateCtx()
        {
            try {
                return new ContextTIMECARD(ConnectionString, true) { LazyLoading = true, ProxyCreation = true };
            } catch (Exception e) {
                // The repair is attempted before rethrowing, so the caller still sees the failure,
                // but a later call may succeed with the reloaded configuration.
                fixPassword(e);
                throw e;
            }
        }

        internal CtxTcPublic CreatePublicCtx()
        {
            try {
                return new CtxTcPublic(ConnectionString, true) { LazyLoading = true, ProxyCreation = true };
            } catch (Exception e) {
                fixPassword(e);
                throw e;
            }
        }

        internal CtxTcDevice CreateDeviceCtx()
        {
            try {
                // Same pattern as the other factories; this context takes only the connection
                // string.
                return new CtxTcDevice(ConnectionString) { LazyLoading = true, ProxyCreation = true };
            } catch (Exception e) {
                fixPassword(e);
                throw e;
            }
        }

        public override void InitRmi()
        {
            try {
                base.InitRmi();

                // Each service is published under its interface name, e.g. "ISystemMgr"; Singleton
                // mode means one server instance answers all clients.
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(SystemMgr), typeof(ISystemMgr).Name, WellKnownObjectMode.Singleton);
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(EventMgr), typeof(IEventMgr).Name, WellKnownObjectMode.Singleton);
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(DeviceMgr), typeof(IDeviceMgr).Name, WellKnownObjectMode.Singleton);
            } catch (Exception e) {
                // Registration errors are logged, not rethrown, so startup continues without the
                // remaining services.
                log.Fatal(e);
            }
        }

        private async Task<bool> StartWebterminal()
        {
            try {
                // Kept at 443 when no https binding is found, because the lookup's exception is
                // swallowed.
                var port = "443";

                try {
                    port = IISUtilities.GetBindings().First(x => x.Key == "https").Value;
                } catch (Exception) { }

                var appProp = new ApplicationProperties();

                HttpClientHandler clientHandler = new HttpClientHandler();
                clientHandler.ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, cetChain, policyErrors) => {
                    return true;
                };

                HttpClient client = new HttpClient(clientHandler);

                client.BaseAddress = new Uri("https://localhost:" + port + "/");
                // Two minutes, which bounds how long OnStart waits before continuing.
                client.Timeout = new TimeSpan(0, 2, 0);
                client.DefaultRequestHeaders.Add("UserAgent", "tcAgent");

                // A single GET to the login page; the response is only written to the trace log
                // and then disposed.
                using (HttpResponseMessage response = await client.GetAsync("Home/Login")) {
                    log.Trace(Newtonsoft.Json.JsonConvert.SerializeObject(response));
                }
            } catch (Exception e) {
                log.Fatal(e);
            }
            // Returns true on success and failure alike.
            return true;
        }

        //Utility
        void fixPassword(Exception e)
        {
            try {
                // Only this exact message starts the repair: the user password is changed and the
                // configuration reloaded so later reads see the new values; errors are logged and
                // swallowed.
                if (e.Message.Equals("Login failed for user 'BrabeniaAgent'")) {
                    log.Fatal("Fixing Password");

                    TCGenerateUpdateSkripts.Instance().ChangeUsersPassword();
                    Config = new ApplicationProperties();
                }
            } catch (Exception err) {
                log.Fatal(err, "Error fixing password");
            };
        }

        public override string InitConnection()
        {
            var password = Config.Get(SecretSettings.timecard_agent_database_password, "<DEFAULT_DB_PASSWORD>");
            // Host, server and database come from configuration; the password comes from the
            // secret settings.
            return ContextTIMECARD.CreateConnection("BrabeniaAgent", password, Config.Get(Settings.SQLHost), Config.Get(Settings.SQLServer), Config.Get(Settings.SQLDatabase), null);
        }


        /// <summary>
        /// Explicit interface member that exposes the inherited SystemMgr.
        /// </summary>
        ISystemMgr IRmiApplication.SystemMgr
        {
            get {
                return SystemMgr;
            }
        }
        #endregion Methoden
    }
}

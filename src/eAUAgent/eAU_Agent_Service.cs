/*
 * Hosts the agent as a single application object. The constructor publishes itself as App and
 * checks the database connection, and OnStart creates the EAUScheduler that seeds and polls the
 * schedule. The class also supplies the logging setup, a configuration object, a connection string
 * built from configuration, and factories for new database contexts. The scheduler and its jobs
 * reach the configuration, the log and the contexts through the static App.
 */
using System;
using System.Collections.Concurrent;
using System.ServiceProcess;
using Brabenia.TimeCard.Core;
using eAU_Manager.core;

namespace eAU_Agent {
    public sealed class eAU_Agent_Service : Brabenia.TimeCard.Core.Application {

        private static EAUScheduler scheduler;
        public static eAU_Agent_Service App { get; private set; }
        internal static EAUScheduler Scheduler { get => scheduler; set => scheduler = value; }

        public eAU_Agent_Service() : base(typeof(eAU_Agent_Service).Name) {
            // Set before anything else, so code running during startup can already reach this
            // instance through App.
            App = this;
            InitDbConnection();
            StartProcedures();
        }

        private void StartProcedures() {
            // Startup messages use the Error and Fatal levels, so they are written even at
            // InitLogManager's default Error threshold.
            log.Error("StartProcedures");
            try {
                var c = log.IsInfoEnabled;
            } catch (Exception ex) {
                log.Error("Error start procedures: " + ex.ToString());
            }
        }

        public void OnStart(string[] args) {
            log.Fatal("OnStart...");
            // Creating the scheduler starts the seeding and the minute-by-minute polling; the
            // static field keeps the reference.
            scheduler = new EAUScheduler();
        }

        public void OnStop() {
            log.Fatal("OnStop...");
        }

        public override NLog.Logger InitLogManager(string logDir, string logLevel) {
            // Error is the fallback when logLevel matches none of the names below.
            NLog.LogLevel logLvl = NLog.LogLevel.Error;
            try {
                if (!System.IO.Directory.Exists(logDir)) {
                    System.IO.Directory.CreateDirectory(logDir);
                }
                // The comparison ignores case, so "debug" and "DEBUG" both select Debug.
                if (logLevel.ToUpper().Equals(NLog.LogLevel.Debug.ToString().ToUpper())) {
                    logLvl = NLog.LogLevel.Debug;
                } else if (logLevel.ToUpper().Equals(NLog.LogLevel.Info.ToString().ToUpper())) {
                    logLvl = NLog.LogLevel.Info;
                } else if (logLevel.ToUpper().Equals(NLog.LogLevel.Warn.ToString().ToUpper())) {
                    logLvl = NLog.LogLevel.Warn;
                } else if (logLevel.ToUpper().Equals(NLog.LogLevel.Fatal.ToString().ToUpper())) {
                    logLvl = NLog.LogLevel.Fatal;
                } else if (logLevel.ToUpper().Equals(NLog.LogLevel.Trace.ToString().ToUpper())) {
                    logLvl = NLog.LogLevel.Trace;
                }

                // ${logger} and ${shortdate} give one file per logger name per day.
                string target = System.IO.Path.Combine(logDir, Name + ".${logger}.${shortdate}.txt");
                string archivedTarget = System.IO.Path.Combine(System.IO.Path.Combine(logDir, "archived"), Name + ".${logger}.${shortdate}.txt");

                NLog.Config.LoggingConfiguration config = new NLog.Config.LoggingConfiguration();

                // Files are archived when they exceed 10,000,000 bytes and also daily, numbered by
                // date and sequence, and archives older than 30 days are removed. The file is not
                // kept open, and concurrent writes are allowed.
                NLog.Targets.FileTarget fileTarget = new NLog.Targets.FileTarget {
                    FileName = target,
                    Layout = new NLog.Layouts.SimpleLayout("${date:format=HH\\:mm\\:ss.fff} ${logger}: ${message} ${exception:format=ToString}"),
                    ArchiveFileName = archivedTarget,
                    ArchiveAboveSize = 10000000,
                    ArchiveNumbering = NLog.Targets.ArchiveNumberingMode.DateAndSequence,
                    ConcurrentWrites = true,
                    KeepFileOpen = false,
                    ArchiveEvery = NLog.Targets.FileArchivePeriod.Day,
                    MaxArchiveDays = 30
                };
                config.AddTarget("FileTarget", fileTarget);
                NLog.Config.LoggingRule rule1 = new NLog.Config.LoggingRule("*", logLvl, fileTarget);
                config.LoggingRules.Add(rule1);

                if (System.Diagnostics.Debugger.IsAttached) {
                    NLog.Targets.ConsoleTarget consoleTarget = new NLog.Targets.ConsoleTarget();
                    consoleTarget.Layout = fileTarget.Layout;
                    config.AddTarget("Console", consoleTarget);
                    // The console receives only the logger named databaseLogger, while the
                    // debugger output receives every logger.
                    NLog.Config.LoggingRule rule2 = new NLog.Config.LoggingRule("databaseLogger", logLvl, consoleTarget);
                    config.LoggingRules.Add(rule2);

                    NLog.Targets.DebuggerTarget debuggerTarget = new NLog.Targets.DebuggerTarget();
                    config.AddTarget("trace", debuggerTarget);
                    NLog.Config.LoggingRule rule3 = new NLog.Config.LoggingRule("*", logLvl, debuggerTarget);
                    config.LoggingRules.Add(rule3);
                }

                // With ThrowExceptions set, logging failures raise exceptions instead of being
                // ignored.
                NLog.LogManager.ThrowExceptions = true;
                NLog.LogManager.Configuration = config;
            } catch (Exception ex) {
                // Setup failures go only to the console; a logger is still returned, and the
                // header lines below are still written.
                Console.WriteLine(ex.Message);
            }
            NLog.Logger logger = NLog.LogManager.GetLogger(GetType().Name);
            logger.Fatal("Start-------------------------------------------------------");
            logger.Fatal("LogLevel: {0}", logLvl);
            logger.Fatal("Version: {0}", Versioning.FullName);
            return logger;
        }

        public override ApplicationProperties InitConfig() {
            try {
                // On failure the message is written to the console and null is returned.
                Config = new ApplicationProperties();
                return Config;
            } catch (Exception ex) {
                Console.WriteLine("Installationsfehler. Programm kann nicht gestartet werden. " + ex.Message);
                return null;
            }
        }

        public void InitDbConnection() {

            log.Error("Verbindung zur DB wird aufgebaut...");
            try {
                log.Error("c OK");
                if (ConnectionString == null) {
                    log.Error("connectionString is null");
                }

                // The context is only created and disposed here. Any exception is logged as the
                // exception serialized to JSON, and startup continues.
                using (var ctx = new eAU_DbMgr.ContextEAU(ConnectionString)) {
                    ctx.LazyLoading = true;
                    ctx.ProxyCreation = false;
                    log.Error("Ctx OK");
                }
            } catch (Exception ex) {
                log.Error(
                    "Datenbank kann nicht initialisiert werden." + Newtonsoft.Json.JsonConvert.SerializeObject(ex));
            }
        }

        internal eAU_DbMgr.ContextEAU CreateCtx() {
            try {
                var c = new eAU_DbMgr.ContextEAU(ConnectionString) {
                    LazyLoading = true,
                    ProxyCreation = true
                };
                return c;
            } catch (Exception ex) {
                throw ex;
            }
        }

        internal eAU_DbMgr.CtxEAUPublic CreatePublicCtx() {
            try {
                // Each call returns a new context that the caller owns and must dispose, as the
                // scheduler does with its using blocks.
                var c = new eAU_DbMgr.CtxEAUPublic(ConnectionString) {
                    LazyLoading = true,
                    ProxyCreation = true
                };
                return c;
            } catch (Exception ex) {
                throw ex;
            }

        }

        public override string InitConnection() {
            // Data source, password, port and user come from configuration; the database name is
            // fixed.
            return TcCore.DbConnectionString.ConnectionStringFactory.CreateEAUConnection(Config.Get(Settings.DATASOURCE), Config.Get(SecretSettings.DATABASEPASSWD), true, Config.Get(Settings.DATABASE_PORT), Config.Get(Settings.DATABASE_USER), "eAU_TIMECARD");
        }
    }
}

using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Messaging;
using System.Security.Principal;
using Brabenia.TimeCard.Core.Rmi;
using Brabenia.TimeCard.EntityFramework;
using NLog;
using NLog.Config;
using NLog.Targets;
using LogLevel = NLog.LogLevel;
using TcCore.DbConnectionString;

namespace Brabenia.TimeCard.Core
{
    /// <summary>
    /// The application object that every timeCard program derives from (the agent, the eAU agent,
    /// the terminal server, the web applications). The constructor sets the program up in this
    /// order: configuration (InitConfig), logging (InitLogManager, with the log folder and level
    /// of the configuration), the database connection string (InitConnection), remoting
    /// (InitRmi). The subclass constructor runs after all four, so it can use log, Config and
    /// ConnectionString at once.
    /// </summary>
    public abstract class Application
    {
        /// <summary>The key under which a remoting call carries its LogicalCallContextData.</summary>
        public const string CallContextKey = "Brabenia.TimeCard";

        private static readonly object channelLock = new object();
        private static IChannel serverChannel;
        private static IChannel clientChannel;

        private ISystemMgr systemMgr;
        private IEventMgr eventMgr;

        /// <summary>
        /// The program's name: the prefix of its log files and, in a remoting call, the identity
        /// the agent checks (Agent, Launcher, Webclient, TerminalServer).
        /// </summary>
        public string Name { get; private set; }

        /// <summary>The settings (registry) the program runs with; InitConfig sets them.</summary>
        public ApplicationProperties Config { get; set; }

        public Logger log { get; protected set; }

        /// <summary>The Entity Framework connection string of the TIMECARD database.</summary>
        public string ConnectionString { get; protected set; }

        /// <summary>The port on which this program takes callbacks of the agent (0 for the agent).</summary>
        public int CallbackPort { get; private set; }

        protected Application(string name)
        {
            Name = name;

            ApplicationProperties config = InitConfig();
            if (config != null)
                Config = config;

            log = InitLogManager(Config?.Get(Settings.WorkingLogPath), Config?.Get(Settings.LogLevel));

            try
            {
                ConnectionString = InitConnection();
            }
            catch (Exception e)
            {
                log.Fatal(e, "Die Verbindung zur Datenbank kann nicht erstellt werden.");
            }

            InitRmi();
        }

        /// <summary>
        /// Loads the settings. A subclass that overrides it sets Config itself or returns them.
        /// </summary>
        public virtual ApplicationProperties InitConfig()
        {
            Config = new ApplicationProperties();
            return Config;
        }

        /// <summary>
        /// Logs into one file per logger and day below logDir ("Name.logger.date.txt"), at the
        /// level named by logLevel (Error when it names none).
        /// </summary>
        public virtual Logger InitLogManager(string logDir, string logLevel)
        {
            LogLevel level = LogLevel.Error;
            try
            {
                if (logLevel != null)
                {
                    foreach (LogLevel l in new[] { LogLevel.Trace, LogLevel.Debug, LogLevel.Info, LogLevel.Warn, LogLevel.Error, LogLevel.Fatal })
                    {
                        if (string.Equals(l.Name, logLevel, StringComparison.OrdinalIgnoreCase))
                            level = l;
                    }
                }

                if (!string.IsNullOrEmpty(logDir))
                {
                    if (!Directory.Exists(logDir))
                        Directory.CreateDirectory(logDir);

                    var fileTarget = new FileTarget
                    {
                        FileName = Path.Combine(logDir, Name + ".${logger}.${shortdate}.txt"),
                        Layout = "${date:format=HH\\:mm\\:ss.fff} ${logger}: ${message} ${exception:format=ToString}",
                        ArchiveFileName = Path.Combine(Path.Combine(logDir, "archived"), Name + ".${logger}.${shortdate}.{#}.txt"),
                        ArchiveAboveSize = 10000000,
                        ArchiveNumbering = ArchiveNumberingMode.DateAndSequence,
                        ArchiveEvery = FileArchivePeriod.Day,
                        MaxArchiveFiles = 30,
                        KeepFileOpen = false,
                    };

                    var config = new LoggingConfiguration();
                    config.AddTarget("FileTarget", fileTarget);
                    config.LoggingRules.Add(new LoggingRule("*", level, fileTarget));
                    LogManager.Configuration = config;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error initializing logging. Exception: " + e);
            }

            Logger logger = LogManager.GetLogger(GetType().Name);
            logger.Fatal("Start-------------------------------------------------------");
            logger.Fatal("LogLevel: {0}", level);
            logger.Fatal("Version: {0}", TcCore.utils.Versioning.FullVersion);
            return logger;
        }

        /// <summary>
        /// The connection string of the TIMECARD database, from the SQL settings (host, instance,
        /// port, database, login and its password).
        /// </summary>
        public virtual string InitConnection()
        {
            return ConnectionStringFactory.CreateConnection(
                Config.Get(Settings.SQLDbUser),
                Config.Get(SecretSettings.SQLDbPwd, Config.GetDefaultValue(SecretSettings.SQLDbPwd)),
                HostWithPort(Config.Get(Settings.SQLHost), Config.Get(Settings.SQLPort)),
                Config.Get(Settings.SQLServer),
                Config.Get(Settings.SQLDatabase));
        }

        /// <summary>
        /// The connection string of the eAU_TIMECARD database: the same server and login as the
        /// TIMECARD database, the database EAUDatabase.
        /// </summary>
        public virtual string InitConnectionEAU()
        {
            var builder = new System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder(ConnectionString);
            var sql = new System.Data.SqlClient.SqlConnectionStringBuilder(builder.ProviderConnectionString);
            return ConnectionStringFactory.CreateEAUConnection(sql.DataSource, sql.Password, true, null, sql.UserID, Config.Get(Settings.EAUDatabase));
        }

        /// <summary>
        /// A context of the TIMECARD model without the extras of ContextTIMECARD (no change
        /// notifications); the caller disposes it.
        /// </summary>
        public TIMECARDEntities CreateTIMECARDEntitiesPlain()
        {
            return new TIMECARDEntities(ConnectionString, true);
        }

        /// <summary>
        /// Opens the remoting channel: a server channel on RemotePort for an application that
        /// publishes remote objects (IRmiServerApplication), otherwise a client channel that takes
        /// the agent's callbacks on CallbackPort. Every call from this thread on carries the
        /// application's identity.
        /// </summary>
        public virtual void InitRmi()
        {
            try
            {
                bool server = this is IRmiServerApplication;
                string type = (Config?.Get(Settings.RemoteType) ?? DefaultValues.RemoteType).ToLowerInvariant();

                lock (channelLock)
                {
                    // One server channel for the publishing application; a client channel only
                    // where the process has no channel yet (a server channel also calls out).
                    if (server && serverChannel == null)
                    {
                        serverChannel = CreateChannel(type, "timeCard.server", Config.Get(Settings.RemotePort));
                        ChannelServices.RegisterChannel(serverChannel, false);
                    }
                    else if (!server && serverChannel == null && clientChannel == null)
                    {
                        CallbackPort = type == "ipc" ? 0 : Config.SearchCallbackPort();
                        clientChannel = CreateChannel(type, "timeCard.client", type == "ipc" ? Name + "." + System.Diagnostics.Process.GetCurrentProcess().Id : CallbackPort.ToString());
                        ChannelServices.RegisterChannel(clientChannel, false);
                    }
                }
                SetCallContext();
            }
            catch (Exception e)
            {
                log.Fatal(e, "Remoting kann nicht initialisiert werden.");
            }
        }

        /// <summary>
        /// A TCP channel on the given port number, or an IPC channel on the given port name, with
        /// the binary formatter (full type filter, as the events carry delegates).
        /// </summary>
        private static IChannel CreateChannel(string type, string name, string port)
        {
            IDictionary props = new Hashtable();
            props["name"] = name;
            var serverSinks = new BinaryServerFormatterSinkProvider { TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full };
            if (type == "ipc")
            {
                props["portName"] = port;
                props["authorizedGroup"] = "Everyone";
                return new IpcChannel(props, new BinaryClientFormatterSinkProvider(), serverSinks);
            }
            props["port"] = int.Parse(port);
            return new TcpChannel(props, new BinaryClientFormatterSinkProvider(), serverSinks);
        }

        /// <summary>
        /// Puts the application's identity into the logical call context of the calling thread,
        /// so the agent can check which application calls it.
        /// </summary>
        public void SetCallContext()
        {
            IPrincipal principal = new GenericPrincipal(new GenericIdentity(Name), new string[0]);
            CallContext.SetData(CallContextKey, new LogicalCallContextData(principal, GetType().Assembly.GetName(), CallbackPort));
        }

        /// <summary>
        /// The agent's system services. Each read puts the application's identity into the
        /// calling thread's call context, which the agent checks on every call.
        /// </summary>
        public ISystemMgr SystemMgr
        {
            get
            {
                SetCallContext();
                return systemMgr ?? (systemMgr = GetRemoteObject<ISystemMgr>());
            }
        }

        /// <summary>The agent's event distribution (with the identity as SystemMgr).</summary>
        public IEventMgr EventMgr
        {
            get
            {
                SetCallContext();
                return eventMgr ?? (eventMgr = GetRemoteObject<IEventMgr>());
            }
        }

        /// <summary>
        /// The agent's object published under the name of the interface T, at RemoteType://
        /// RemoteHost:RemotePort. In the application that publishes it, the proxy is of the type
        /// registered for that name, so it reaches the very object the other programs call.
        /// </summary>
        protected T GetRemoteObject<T>() where T : class
        {
            SetCallContext();
            Type proxyType = typeof(T);
            string host = Config.Get(Settings.RemoteHost);
            if (this is IRmiServerApplication)
            {
                host = "localhost";
                foreach (WellKnownServiceTypeEntry entry in RemotingConfiguration.GetRegisteredWellKnownServiceTypes())
                {
                    if (entry.ObjectUri == typeof(T).Name)
                        proxyType = entry.ObjectType;
                }
            }
            string type = (Config.Get(Settings.RemoteType) ?? DefaultValues.RemoteType).ToLowerInvariant();
            string url = type == "ipc"
                ? string.Format("ipc://{0}/{1}", Config.Get(Settings.RemotePort), typeof(T).Name)
                : string.Format("{0}://{1}:{2}/{3}", type, host, Config.Get(Settings.RemotePort), typeof(T).Name);
            return (T)Activator.GetObject(proxyType, url);
        }

        /// <summary>
        /// SQL Server's "host,port" when a port is set; the host alone otherwise.
        /// </summary>
        protected static string HostWithPort(string host, string port)
        {
            if (string.IsNullOrWhiteSpace(port) || host == null || host.Contains(","))
                return host;
            return host + "," + port.Trim();
        }
    }
}

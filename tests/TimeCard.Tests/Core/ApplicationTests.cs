/*
 * Tests for the Application base class: the order of its set-up steps, the connection strings it
 * builds, and how a server app reaches its event manager over .NET Remoting. The constructor saves
 * the registry values of the settings the tests touch, and Dispose writes them back, deleting any
 * key that had no value before. RecordingApp overrides each set-up step to log the order of the
 * calls. ServerApp publishes RecordingEventMgr as a singleton, and the second test drives it
 * through app.EventMgr. The Registry collection makes these tests run one after another with other
 * tests that write the registry.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.Core.Rmi;
using Xunit;

namespace Brabenia.TimeCard.Tests.Core
{
    /// <summary>
    /// The application base every program starts from: the order of its set-up, the connection
    /// built from the SQL settings, and the agent's remote objects reached over .NET Remoting.
    /// </summary>
    [Collection("Registry")]
    public class ApplicationTests : IDisposable
    {
        private static readonly Settings[] Touched = { Settings.SQLHost, Settings.SQLServer, Settings.SQLPort, Settings.SQLDatabase, Settings.SQLDbUser, Settings.RemotePort, Settings.RemoteHost };
        private readonly Dictionary<Settings, string> saved = new Dictionary<Settings, string>();
        /// <summary>
        /// The password belongs to SecretSettings, a separate enum, so it is saved apart from the
        /// Touched settings.
        /// </summary>
        private readonly string savedPwd = RegistryUtils.ReadString(SecretSettings.SQLDbPwd.ToString());

        public ApplicationTests()
        {
            foreach (Settings s in Touched)
                saved[s] = RegistryUtils.ReadString(s.ToString());
        }

        public void Dispose()
        {
            foreach (var s in saved)
            {
                if (s.Value == null) RegistryUtils.DeleteKey(s.Key.ToString());
                else RegistryUtils.WriteString(s.Key.ToString(), s.Value);
            }
            if (savedPwd == null) RegistryUtils.DeleteKey(SecretSettings.SQLDbPwd.ToString());
            else RegistryUtils.WriteString(SecretSettings.SQLDbPwd.ToString(), savedPwd);
        }

        private class RecordingApp : Application
        {
            /// <summary>
            /// The list is static because the base constructor calls the overrides before
            /// RecordingApp's own constructor body runs, so "ctor" is recorded last. The test must
            /// assign it before constructing the app.
            /// </summary>
            public static List<string> Steps;

            public RecordingApp() : base("RecordingApp") { Steps.Add("ctor"); }

            public override ApplicationProperties InitConfig() { Steps.Add("config"); return base.InitConfig(); }

            /// <summary>
            /// Each step records whether the previous step's result is already set, so "log:True"
            /// shows that Config exists by the time logging starts.
            /// </summary>
            public override NLog.Logger InitLogManager(string logDir, string logLevel) { Steps.Add("log:" + (Config != null)); return base.InitLogManager(null, logLevel); }

            public override string InitConnection() { Steps.Add("connection:" + (log != null)); return base.InitConnection(); }

            /// <summary>
            /// The override does not call base.InitRmi, so this app opens no remoting channel.
            /// </summary>
            public override void InitRmi() { Steps.Add("rmi:" + (ConnectionString != null)); }
        }

        [Fact]
        public void SetUpRunsConfigLoggingConnectionRemotingAndBuildsTheConnectionFromTheSqlSettings()
        {
            var config = new ApplicationProperties();
            config.Add(Settings.SQLHost, "127.0.0.1");
            config.Add(Settings.SQLServer, "SQLTIMECARD");
            config.Add(Settings.SQLPort, "14330");
            config.Add(Settings.SQLDatabase, "TIMECARD");
            config.Add(Settings.SQLDbUser, "BrabeniaApp");
            config.Add(SecretSettings.SQLDbPwd, "app-pw");

            RecordingApp.Steps = new List<string>();
            var app = new RecordingApp();

            Assert.Equal(new[] { "config", "log:True", "connection:True", "rmi:True", "ctor" }, RecordingApp.Steps);
            // ConnectionString is an Entity Framework connection string, so its provider part is
            // parsed again as a SQL Server string.
            var sql = new SqlConnectionStringBuilder(new EntityConnectionStringBuilder(app.ConnectionString).ProviderConnectionString);
            Assert.Equal("127.0.0.1,14330", sql.DataSource);
            Assert.Equal("TIMECARD", sql.InitialCatalog);
            Assert.Equal("BrabeniaApp", sql.UserID);
            Assert.Equal("app-pw", sql.Password);

            // The eAU database: same server and login, the database of the EAUDatabase setting.
            var eau = new SqlConnectionStringBuilder(new EntityConnectionStringBuilder(app.InitConnectionEAU()).ProviderConnectionString);
            Assert.Equal("127.0.0.1,14330", eau.DataSource);
            Assert.Equal(DefaultValues.EAUDatabase, eau.InitialCatalog);
            Assert.Equal("BrabeniaApp", eau.UserID);
        }

        /// <summary>
        /// The type is public and derives from MarshalByRefObject so that remoting can publish it.
        /// Remoting creates the singleton itself, so Callers is static to let the test read it.
        /// </summary>
        public class RecordingEventMgr : MarshalByRefObject, IEventMgr
        {
            public static readonly List<string> Callers = new List<string>();
            private readonly List<EventListener> listeners = new List<EventListener>();

            public void RegisterListener(EventListener listener) { listeners.Add(listener); }
            public void UnregisterListener(EventListener listener) { listeners.Remove(listener); }
            public bool IsAlive() { return true; }

            public void Notify(Event e)
            {
                // The principal read here comes from the call context under
                // Application.CallContextKey, which arrives with the remote call.
                var data = (LogicalCallContextData)CallContext.GetData(Application.CallContextKey);
                lock (Callers) Callers.Add(data.Principal.Identity.Name);
                foreach (EventListener l in listeners)
                {
                    // HasFlag delivers an event only if its Id is among the listener's flags:
                    // DB|SQL takes DB and skips WebServer.
                    if (l.Id.HasFlag(e.Id))
                        l.Notify(e);
                }
            }
        }

        private class ServerApp : Application, IRmiServerApplication
        {
            public ServerApp() : base("Agent") { }

            // No log files of the test in the machine's folders.
            public override NLog.Logger InitLogManager(string logDir, string logLevel) { return base.InitLogManager(null, logLevel); }

            public override void InitRmi()
            {
                base.InitRmi();
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(RecordingEventMgr), typeof(IEventMgr).Name, WellKnownObjectMode.Singleton);
            }
        }

        private static readonly List<string> Received = new List<string>();
        private static readonly ManualResetEventSlim ReceivedEvent = new ManualResetEventSlim();

        private static void OnEvent(Event e)
        {
            lock (Received) Received.Add(e.ToString());
            ReceivedEvent.Set();
        }

        [Fact]
        public void TheServerApplicationReachesItsPublishedEventManagerWithItsIdentity()
        {
            // Binding to port 0 lets the system choose a free port, which is freed again for the
            // remoting channel to use.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var config = new ApplicationProperties();
            config.Add(Settings.RemotePort, port.ToString());
            config.Add(Settings.RemoteHost, "localhost");

            // Constructing the app runs InitRmi, which registers RecordingEventMgr under the name
            // IEventMgr.
            var app = new ServerApp();
            // The proxy is of the published type, so the agent can take it as its own manager.
            var manager = (RecordingEventMgr)app.EventMgr;
            Assert.True(manager.IsAlive());

            manager.RegisterListener(new EventListener(EventId.DB | EventId.SQL, EventAction.Unknow, OnEvent));
            manager.Notify(new Event(EventId.WebServer, EventAction.Install, "not for this listener"));
            manager.Notify(new Event(EventId.DB, EventAction.Calculate, "Datenbanksicherung"));

            // OnEvent sets the event, so the wait returns as soon as the DB notification arrives,
            // or fails after ten seconds.
            Assert.True(ReceivedEvent.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { "DB-Calculate: Datenbanksicherung" }, Received.ToArray());
            Assert.All(RecordingEventMgr.Callers, name => Assert.Equal("Agent", name));
            // Both Notify calls are recorded, and each carries the name Agent that ServerApp
            // passes to the base constructor.
            Assert.Equal(2, RecordingEventMgr.Callers.Count);
        }
    }
}

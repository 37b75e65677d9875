using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Security.Principal;
using System.Threading;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.Core.Rmi;
using Brabenia.TimeCard.EntityFramework;
using Xunit;

namespace Brabenia.TimeCard.Agent.Tests
{
    /// <summary>
    /// The Agent's remote objects as the other programs reach them: over the TCP remoting channel
    /// at RemotePort, each call carrying the calling program's identity in its call context.
    /// </summary>
    [Collection("Registry")]
    public class RemotingTests
    {
        private readonly AgentFixture fixture;
        private static readonly List<string> Received = new List<string>();

        public RemotingTests(AgentFixture fixture)
        {
            this.fixture = fixture;
        }

        private T Remote<T>(string identity)
        {
            CallContext.SetData(Application.CallContextKey,
                new LogicalCallContextData(new GenericPrincipal(new GenericIdentity(identity), new string[0]), typeof(RemotingTests).Assembly.GetName(), 0));
            return (T)Activator.GetObject(typeof(T), string.Format("tcp://127.0.0.1:{0}/{1}", fixture.RemotePort, typeof(T).Name));
        }

        private static void OnEvent(Event e)
        {
            lock (Received)
            {
                Received.Add(e.ToString());
                Monitor.PulseAll(Received);
            }
        }

        private static bool WaitForEvent(string text, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            lock (Received)
            {
                while (!Received.Contains(text))
                {
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) return false;
                    Monitor.Wait(Received, left);
                }
                return true;
            }
        }

        [Fact]
        public void AWebClientReadsTheAgentsInformation()
        {
            var system = Remote<ISystemMgr>("Webclient");

            // (GetAgentInfo names the service's own assembly: ServiceTests asks the running service.)
            // No update configuration is loaded: the current version is 0.0.
            Assert.Equal(new Version(), system.GetCurrentVersion(EventId.Agent));

            // This machine has no SQL Server instance in its registry.
            SystemInfo sql = system.GetSQLInfo();
            Assert.Equal("SQLTIMECARD", sql.Name);
            Assert.False(sql.Installed);
            Assert.Null(system.GetAppserverInfo());
        }

        [Fact]
        public void CallsReservedToTheLauncherAreRefusedToOtherPrograms()
        {
            var ex = Assert.Throws<InvalidOperationException>(() => Remote<ISystemMgr>("Webclient").DeleteDB());
            Assert.Contains("Execution denied", ex.Message);
            Assert.Throws<InvalidOperationException>(() => Remote<ISystemMgr>("Intruder").GetAgentInfo());
            Assert.Throws<InvalidOperationException>(() => Remote<ISystemMgr>("TerminalServer").RestoreBackupAsDB("x.bak", "TIMECARD"));
        }

        [Fact]
        public void ARegisteredListenerIsToldOfTheProgressOfTheLaunchersCalls()
        {
            var events = Remote<IEventMgr>("Launcher");
            Assert.True(events.IsAlive());
            events.RegisterListener(new EventListener(EventId.SQL, EventAction.Unknow, OnEvent));

            // No SQL Server instance is set up here: the removal stops after its check.
            Remote<ISystemMgr>("Launcher").DeleteSQL();

            Assert.True(WaitForEvent("SQL-Delete: SQL Server Installation wird geprüft...", TimeSpan.FromSeconds(20)));
            Assert.True(WaitForEvent("SQL-Delete: SQL Instanz SQLTIMECARD nicht gefunden. Aktion wird abgerochen.", TimeSpan.FromSeconds(20)));
            Assert.Null(Remote<ISystemMgr>("Launcher").GetCurrentEvent());
        }

        [Fact]
        public void TheDeviceManagerTakesStartsResetsAndActionsFromTheOtherPrograms()
        {
            var devices = Remote<IDeviceMgr>("Launcher");

            // Without devices in the database (or a database) nothing is started; the calls return.
            devices.StartOnlineDevices(0);
            devices.SendAction(tblDEVICE.Action.Time, 0, 0);
            devices.Reset(0);
            devices.StopOnlineDevices(0);
            Assert.Null(devices.CurrentEvent);
        }
    }
}

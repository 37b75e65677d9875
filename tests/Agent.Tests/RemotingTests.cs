/*
 * Checks the Agent's remote managers as they answer through .NET remoting proxies, each proxy made
 * right after a caller identity is stored in the thread's call context. Remote<T> builds those
 * proxies. OnEvent and WaitForEvent share the static Received list: OnEvent is the callback handed
 * to the event manager, and WaitForEvent blocks until a given text shows up there. Tests that
 * change machine or database state (registry keys, HTTP listeners, the SQL host setting, device
 * rows) set it up before the calls and undo it in finally blocks. The terminal tests insert a
 * device row for a local simulated terminal, bring it online through the device manager and stop
 * it again in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        /// <summary>
        /// Shared state from the "Registry" collection: the remoting port, settings helpers and
        /// database access used by every test here.
        /// </summary>
        private readonly AgentFixture fixture;
        /// <summary>
        /// Both the store of event texts and the lock object for OnEvent and WaitForEvent. Nothing
        /// removes entries, so texts pile up over the run and a wait also succeeds on a matching
        /// text from an earlier test.
        /// </summary>
        private static readonly List<string> Received = new List<string>();

        /// <summary>
        /// xUnit passes in the collection's single AgentFixture instance, so all tests here share
        /// one Agent and its settings.
        /// </summary>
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

        /// <summary>
        /// Runs on whatever thread delivers the event. PulseAll under the lock wakes every
        /// WaitForEvent caller so each one checks the list again for its own text.
        /// </summary>
        private static void OnEvent(Event e)
        {
            lock (Received)
            {
                Received.Add(e.ToString());
                Monitor.PulseAll(Received);
            }
        }

        /// <summary>
        /// The deadline is fixed once. Each loop pass waits only for the time left, so pulses for
        /// unrelated texts never stretch the timeout. Monitor.Wait releases the lock while waiting,
        /// which lets OnEvent add entries. A text must match a whole entry exactly.
        /// </summary>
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
            // The web client's identity may use the read-only system calls. The refusal test below
            // shows which calls are kept from it.
            var system = Remote<ISystemMgr>("Webclient");

            // (GetAgentInfo names the service's own assembly: ServiceTests asks the running service.)
            // No update configuration is loaded: the current version is 0.0.
            Assert.Equal(new Version(), system.GetCurrentVersion(EventId.Agent));
            // No application server is known to the Agent in this set-up, so the call returns null
            // rather than an empty SystemInfo.
            Assert.Null(system.GetAppserverInfo());
            // No TerminalServer answers on its port here.
            Assert.Equal(new Version(0, 0, 0, 0), system.GetTerminalserverInfo().Version);

            // This machine has no SQL Server instance in its registry: no database either.
            Assert.False(system.GetSQLInfo().Installed);
            Assert.False(system.GetDBInfo().Installed);
        }

        [Fact]
        public void TheWebTerminalAndTheTerminalServerAreReportedFromIisAndTheirAnswers()
        {
            // IIS as its set-up records it; the web terminal (8888) and the TerminalServer (8889) answering.
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\InetStp"))
                key.SetValue("SetupString", "IIS 10.0");
            // One listener serves both ports. The background thread tells them apart by the
            // request's port.
            var sites = new System.Net.HttpListener();
            sites.Prefixes.Add("http://localhost:8888/");
            sites.Prefixes.Add("http://localhost:8889/");
            sites.Start();
            // Serves requests until sites.Close in the finally block makes GetContext throw. The
            // two catches end the loop quietly then, and IsBackground keeps the thread from
            // holding the test process open.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = sites.GetContext();
                        // The web terminal's port gets a page with a link. The TerminalServer port
                        // gets the build's version as a quoted string, which the assertion on
                        // GetTerminalserverInfo expects to come back parsed as a Version.
                        byte[] body = System.Text.Encoding.UTF8.GetBytes(context.Request.Url.Port == 8888
                            ? "<a href=\"/\">zur Startseite</a>" : "\"" + TcCore.utils.Versioning.Version + "\"");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (System.Net.HttpListenerException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
            try
            {
                var system = Remote<ISystemMgr>("Webclient");

                SystemInfo web = system.GetWEBInfo();
                Assert.Equal("IIS", web.Name);
                // The "IIS 10.0" setup string written above yields the name IIS and Version 10.0
                // with only two parts, so it is not equal to 10.0.0.0.
                Assert.Equal(new Version(10, 0), web.Version);
                Assert.Equal("Webterminal erreichbar", web.Info);
                Assert.Equal(Version.Parse(TcCore.utils.Versioning.Version), system.GetTerminalserverInfo().Version);
            }
            finally
            {
                // Closing the listener frees both ports and stops the serving thread. The registry
                // key is removed whether or not the assertions passed.
                sites.Close();
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\InetStp");
            }
        }

        [DatabaseFact]
        public void TheSqlServerOfTheRegistryAndTheDatabaseVersionAreReported()
        {
            fixture.RequireDatabase();
            // Fake registry entries for an instance named SQLTIMECARD: the version comes from the
            // CurrentVersion key, and the patch level, edition and data root come from the MSSQL15
            // setup key.
            const string Root = @"SOFTWARE\Microsoft\Microsoft SQL Server";
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Root + @"\SQLTIMECARD\MSSQLServer\CurrentVersion"))
                key.SetValue("CurrentVersion", "15.0.2000.5");
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Root + @"\MSSQL15.SQLTIMECARD\Setup"))
            {
                key.SetValue("PatchLevel", "15.0.4236.7");
                key.SetValue("Edition", "Express Edition");
                key.SetValue("SQLDataRoot", @"C:\Program Files\Microsoft SQL Server\MSSQL15.SQLTIMECARD\MSSQL");
            }
            try
            {
                var system = Remote<ISystemMgr>("Webclient");

                SystemInfo sql = system.GetSQLInfo();
                // The string 15.0.2000.5 from the registry becomes Version(15, 0, 2000, 5).
                Assert.Equal(new Version(15, 0, 2000, 5), sql.Version);
                // The Info text joins the patch level and the edition in the form "Patch
                // <PatchLevel>, <Edition>".
                Assert.Equal("Patch 15.0.4236.7, Express Edition", sql.Info);
                // The path reported is SQLDataRoot with \DATA appended.
                Assert.Equal(@"C:\Program Files\Microsoft SQL Server\MSSQL15.SQLTIMECARD\MSSQL\DATA", sql.Path);
                // The version the database keeps in its settings.
                SystemInfo db = system.GetDBInfo();
                Assert.Equal("timeCard Datenbank", db.Name);
                Assert.Equal(new Version(26, 2, 8, 0), db.Version);
            }
            finally
            {
                // Deletes the whole SQL Server key created above, together with everything beneath
                // it.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(Root);
            }
        }

        /// <summary>
        /// A Launcher test against a SQL Server of its own (its calls replace or drop TIMECARD), with a
        /// listener to the database's events; the settings point at the run's server again afterwards.
        /// </summary>
        private void OnAServerOfItsOwn(Action<global::TimeCard.Tests.Shared.TimeCardSqlServer> test)
        {
            // Skips or stops the test when the run has no database, before a second server is
            // started.
            fixture.RequireDatabase();
            // Disposing the separate server at the end of the using block removes it whatever the
            // test did to its databases.
            using (var other = new global::TimeCard.Tests.Shared.TimeCardSqlServer())
            {
                other.Check();
                // Saved so the finally block can point the Agent back at the run's own server.
                string host = Agent.App.Config.Get(Settings.SQLHost);
                // The separate server's sa password is stored before the host is changed, so the
                // Agent has the matching secret for the new host.
                new ApplicationProperties().Add(SecretSettings.AppId, other.SaPassword);
                // The host is written as "address,port", the SQL Server form for a non-default
                // port.
                fixture.Set(Settings.SQLHost, "127.0.0.1," + other.Port);
                try
                {
                    // Listens for every DB event. The WaitForEvent checks in both Launcher tests
                    // rely on this registration.
                    Remote<IEventMgr>("Launcher").RegisterListener(new EventListener(EventId.DB, EventAction.Unknow, OnEvent));
                    test(other);
                }
                finally
                {
                    // The host comes back first, then the run's sa and agent passwords. A fresh
                    // ApplicationProperties then replaces the Agent's settings object, so later
                    // tests read the restored values.
                    fixture.Set(Settings.SQLHost, host);
                    new ApplicationProperties().Add(SecretSettings.AppId, fixture.Sql.SaPassword);
                    new ApplicationProperties().Add(SecretSettings.timecard_agent_database_password, fixture.Sql.AgentPassword);
                    Agent.App.Config = new ApplicationProperties();
                }
            }
        }

        [DatabaseFact]
        public void TheLauncherBacksTheDatabaseUpAndRestoresTheBackupOverIt() => OnAServerOfItsOwn(other =>
        {
            // Into the backup folder of the settings (none here: the Agent's BackupPath).
            string backup = Remote<ISystemMgr>("Launcher").CreateBackup();

            // The file name starts with TIMECARD_ under the configured backup folder, joined with
            // a forward slash.
            Assert.StartsWith(Agent.App.Config.Get(Settings.BackupPath) + "/TIMECARD_", backup);
            Assert.True(File.Exists(backup));
            // The success event quotes the backup file's path in brackets, so the text waited for
            // depends on the path returned.
            Assert.True(WaitForEvent("DB-Calculate: Datensicherung erfolgreich erstellt. [" + backup + "]", TimeSpan.FromSeconds(10)));

            // Removing the version row before the restore means the row found afterwards can only
            // have come from the backup.
            other.Query("timecard", "DELETE FROM dbo.tblSETTINGS WHERE Key = 'timecard.database.version'");

            // (As the Launcher's SystemMgr does, the identity is set again for each call.)
            Remote<ISystemMgr>("Launcher").RestoreBackupAsDB(backup, "TIMECARD");

            // The version row is back with its zero-padded value, which shows that the restore
            // replaced the database.
            Assert.Equal("26.02.08.00", other.Scalar("timecard", "SELECT StringValue FROM dbo.tblSETTINGS WHERE Key = 'timecard.database.version'"));
            Assert.True(WaitForEvent("DB-Calculate: Datensicherung erfolgreich wiederhergetstellt.", TimeSpan.FromSeconds(10)));
        });

        [DatabaseFact]
        public void TheLauncherDeletesTheDatabaseWithItsLoginsAndInstallsItAgainFromTheCreateScript() => OnAServerOfItsOwn(other =>
        {
            // The create script of the set-up, where InstallDB reads it.
            string script = Path.Combine(Agent.App.Config.Get(Settings.WorkingPath), "sql\\TIMECARD_Create.sql");
            // The working path's sql folder may not exist yet, and File.Copy needs it. The copy
            // overwrites any older script.
            Directory.CreateDirectory(Path.GetDirectoryName(script));
            File.Copy(Path.Combine(global::TimeCard.Tests.Shared.TimeCardSqlServer.Repo, "stubs", "InstallerHosts", "package", "Database", "TIMECARD_Create.sql"), script, true);

            // Only the Launcher identity may call this; the refusal test shows the web client
            // being turned away.
            Remote<ISystemMgr>("Launcher").DeleteDB();

            // Both catalog queries return null when no row matches, which shows that the database
            // and the agent's login are both gone.
            Assert.Null(other.Scalar("postgres", "SELECT 1 FROM pg_database WHERE datname = 'timecard'"));
            Assert.Null(other.Scalar("postgres", "SELECT 1 FROM pg_roles WHERE rolname = 'brabeniaagent'"));
            Assert.True(WaitForEvent("DB-Delete: Datenbank TIMECARD erfolgreich gelöscht.", TimeSpan.FromSeconds(10)));

            // Runs the copied create script and reports the new database's name and version.
            SystemInfo info = Remote<ISystemMgr>("Launcher").InstallDB();

            // Checked through the agent's login with the password that the installation gave it.
            Assert.Equal("Datenbank TIMECARD", info.Name);
            Assert.Equal(new Version(26, 2, 8, 0), info.Version);
            Assert.Equal("26.02.08.00", other.Scalar("timecard", "SELECT StringValue FROM dbo.tblSETTINGS WHERE Key = 'timecard.database.version'"));
            Assert.True(WaitForEvent("DB-Install: Datenbank TIMECARD erfolgreich installiert.", TimeSpan.FromSeconds(10)));
            // The Agent's connection, as it makes it on its next start, logs in with the new password.
            Agent.App.Config = new ApplicationProperties();
            using (var ctx = new DbMgr.ContextTIMECARD(Agent.App.InitConnection(), true))
                Assert.Equal("26.02.08.00", ctx.tblSETTINGS.Single(x => x.Key == "timecard.database.version").StringValue);
        });

        [Fact]
        public void CallsReservedToTheLauncherAreRefusedToOtherPrograms()
        {
            // Read calls are allowed for the web client, but DeleteDB is not, and the refusal
            // names the denial in its message.
            var ex = Assert.Throws<InvalidOperationException>(() => Remote<ISystemMgr>("Webclient").DeleteDB());
            Assert.Contains("Execution denied", ex.Message);
            // An identity that is not a known program is refused even a read call.
            Assert.Throws<InvalidOperationException>(() => Remote<ISystemMgr>("Intruder").GetAgentInfo());
            // Being a known program is not enough: the TerminalServer is refused a call kept for
            // the Launcher.
            Assert.Throws<InvalidOperationException>(() => Remote<ISystemMgr>("TerminalServer").RestoreBackupAsDB("x.bak", "TIMECARD"));
            // A number instead of a program's name is refused, 0 too (every set of rights holds it).
            Assert.Throws<InvalidOperationException>(() => Remote<ISystemMgr>("0").GetSQLInfo());
        }

        [Fact]
        public void ARegisteredListenerIsToldOfTheProgressOfTheLaunchersCalls()
        {
            // IsAlive gives a quick check that the event manager answers before the listener is
            // registered.
            var events = Remote<IEventMgr>("Launcher");
            Assert.True(events.IsAlive());
            // Listens for every SQL event, so both progress texts of the removal reach Received.
            events.RegisterListener(new EventListener(EventId.SQL, EventAction.Unknow, OnEvent));

            // No SQL Server instance is set up here: the removal stops after its check.
            Remote<ISystemMgr>("Launcher").DeleteSQL();

            // The check message comes before the not-found message. Each wait has its own
            // 20-second limit, counted from when that wait starts.
            Assert.True(WaitForEvent("SQL-Delete: SQL Server Installation wird geprüft...", TimeSpan.FromSeconds(20)));
            Assert.True(WaitForEvent("SQL-Delete: SQL Instanz SQLTIMECARD nicht gefunden. Aktion wird abgerochen.", TimeSpan.FromSeconds(20)));
            // Once the removal has stopped, no event is reported as still running.
            Assert.Null(Remote<ISystemMgr>("Launcher").GetCurrentEvent());
        }

        private int ZetBBa(ZetBBaTerminal.Terminal terminal, string name)
        {
            int device = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblDEVICE (eType, eInterface, Name, MaxInterruptionTimeInSec, PoolingTimeInSec, Active, Deleted) VALUES (2, 4, @n, 120, 1, true, false) RETURNING Id", ("n", name)));
            fixture.Db("INSERT INTO tblDEVICE_SELTAVIA (refDevice, eCommuType, Port, Ip, IsOffline) VALUES (@d, 1, @p, '127.0.0.1', false)", ("d", device), ("p", terminal.Port));
            return device;
        }

        [DatabaseFact]
        public void TheDeviceManagerStartsResetsAndStopsATerminalAndSendsItAnAction()
        {
            fixture.RequireDatabase();
            // A short poll interval lets the terminal answer the host's actions quickly within the
            // waits below.
            using (var terminal = new ZetBBaTerminal.Terminal(0, System.IO.TextWriter.Null) { PollIntervalMs = 200 })
            {
                terminal.Start();
                int device = ZetBBa(terminal, "ZET-" + Guid.NewGuid().ToString("N").Substring(0, 6));
                var devices = Remote<IDeviceMgr>("Launcher");

                // Starts communication only with the device given, so other devices in the
                // database stay untouched.
                devices.StartOnlineDevices(device);
                try
                {
                // Online with the access-control key of the database, the session encrypted.
                Assert.True(terminal.WaitFor(t => t.HostOnline && t.SessionEncrypted, 30000), string.Join("\n", terminal.Received));
                // The Agent writes the device's last-online time into the database once the
                // terminal is online.
                Assert.True(AgentFixture.WaitUntil(() => fixture.DbScalar("SELECT LastOnlineTimeStamp FROM tblDEVICE WHERE Id = @d", ("d", device)) != null, TimeSpan.FromSeconds(20)));

                // Only lines received after this index are searched, so earlier commands cannot
                // satisfy the check.
                int before = terminal.Received.Length;
                devices.SendAction(tblDEVICE.Action.ResetHostIsOnline, device, 0);
                Assert.True(AgentFixture.WaitUntil(() => terminal.Received.Skip(before).Any(l => l == "Befehl vom Host: Host-Online zurücksetzen"), TimeSpan.FromSeconds(20)), string.Join("\n", terminal.Received.Skip(before)));

                // A reset stops the communication and opens it anew.
                before = terminal.Received.Length;
                devices.Reset(device);
                // After a reset the terminal goes through the key exchange again, and the line
                // ending in the key-reading step shows that a new session started.
                Assert.True(AgentFixture.WaitUntil(() => terminal.Received.Skip(before).Any(l => l.EndsWith("ZuKo Schlüssel lesen")), TimeSpan.FromSeconds(30)), string.Join("\n", terminal.Received.Skip(before)));

                }
                finally
                {
                    // Stops the device even after a failed assertion, so the Agent does not keep
                    // connecting to a disposed terminal.
                    devices.StopOnlineDevices(device);
                }
                // Checked after the stop: the terminal sees the host drop the connection.
                Assert.True(terminal.WaitFor(t => !t.Connected, 20000));
            }
        }

        [DatabaseFact]
        public void TheTerminalsPersonRequestAnswersWithThePersonOfTheCardOrWithNone()
        {
            fixture.RequireDatabase();
            // A person with one card, the one the terminal books with.
            fixture.Person("Auskunft", "4712");
            // A long poll interval keeps polling traffic low while the person requests run.
            using (var terminal = new ZetBBaTerminal.Terminal(0, System.IO.TextWriter.Null) { PollIntervalMs = 5000 })
            {
                terminal.Start();
                int device = ZetBBa(terminal, "ZET-" + Guid.NewGuid().ToString("N").Substring(0, 6));
                var devices = Remote<IDeviceMgr>("Launcher");
                devices.StartOnlineDevices(device);
                try
                {
                    Assert.True(terminal.WaitFor(t => t.HostOnline, 30000), string.Join("\n", terminal.Received));

                    // Asks the host for the person by card number 4712, the card given to the
                    // person created above.
                    var record = terminal.RequestPerson(4712, byCard: true);
                    Assert.Equal("Test Auskunft", record.Name);
                    // The card key comes back as an unsigned value, hence the u suffix.
                    Assert.Equal(4712u, record.CardKey);
                    // An unknown card: the unknown-person answer, on the same connection.
                    Assert.Null(terminal.RequestPerson(4798, byCard: true));
                    // Exactly one connect line after both requests shows that the unknown-card
                    // answer did not reconnect.
                    Assert.Single(terminal.Received, l => l.StartsWith("Host verbunden"));
                }
                finally
                {
                    devices.StopOnlineDevices(device);
                }
            }
        }

        [DatabaseFact]
        public void TheTerminalsBookingAccessRequestAndAccessDataGoThroughTheDatabase()
        {
            fixture.RequireDatabase();
            // A person with card 4711 who may pass the terminal's access point at any time.
            int person = fixture.Person("Zutritt", "4711");
            using (var terminal = new ZetBBaTerminal.Terminal(0, System.IO.TextWriter.Null) { PollIntervalMs = 5000 })
            {
                terminal.Start();
                string name = "ZET-" + Guid.NewGuid().ToString("N").Substring(0, 6);
                int device = ZetBBa(terminal, name);
                // Access rights are built as a chain: the access point on this device belongs to
                // an access group, the person belongs to a group, and a profile links that group
                // to the access group and to a permission group holding the permission.
                int access = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblAC_ACCESS (refDevice, Name) VALUES (@d, 'Tor') RETURNING Id", ("d", device)));
                int group = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblGROUP (Name, Active) VALUES ('Zutritt', true) RETURNING Id"));
                // ValidFrom one day back makes the membership valid at once.
                fixture.Db("INSERT INTO ltblPERSON_GROUPS (refPerson, refGroup, ValidFrom) VALUES (@p, @g, now() - interval '1 day')", ("p", person), ("g", group));
                fixture.Db("INSERT INTO tblAC_PERSON (refPerson, ValidFrom) VALUES (@p, now() - interval '1 day')", ("p", person));
                int accessGroup = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblAC_ACCESSGROUP (Name) VALUES ('Tore') RETURNING Id"));
                fixture.Db("INSERT INTO lltblAC_ACCESS_AC_ACCESSGROUP (refAC_ACCESS, refAC_ACCESSGROUP) VALUES (@a, @g)", ("a", access), ("g", accessGroup));
                int permissionGroup = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblAC_PERMISSIONGROUP (Name) VALUES ('Immer') RETURNING Id"));
                int permission = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblAC_PERMISSION (Name, \"from\", \"to\", Allowed, Begin, Iteration, WeekDayMask, eTimeIntervalType) VALUES ('Immer', '00:00', '00:00', true, now() - interval '1 day', 2, 127, 1) RETURNING Id"));
                fixture.Db("INSERT INTO lltblAC_PERMISSION_AC_PERMISSIONGROUP (refAC_PERMISSION, refAC_PERMISSIONGROUP) VALUES (@p, @g)", ("p", permission), ("g", permissionGroup));
                int profile = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblAC_PROFILENAME (Name) VALUES ('Immer') RETURNING Id"));
                fixture.Db("INSERT INTO ltblAC_PROFILE (refGroup, refAcAccessGroup, refAcPermissionGroup, refACProfileName) VALUES (@g, @a, @p, @n)", ("g", group), ("a", accessGroup), ("p", permissionGroup), ("n", profile));
                var devices = Remote<IDeviceMgr>("Launcher");
                devices.StartOnlineDevices(device);
                try
                {
                    Assert.True(terminal.WaitFor(t => t.HostOnline, 30000), string.Join("\n", terminal.Received));

                    // The employee has no employee licence: the booking is kept as a shadow booking.
                    DateTime time = DateTime.Now.AddMinutes(-1);
                    // Cuts the time to whole seconds so it can equal the stored BookingTime; for
                    // example, 10:15:42.678 becomes 10:15:42.000.
                    time = time.AddTicks(-(time.Ticks % TimeSpan.TicksPerSecond));
                    // The terminal's booking call reports 0 for the host's answer here.
                    Assert.Equal(0, terminal.Book(4711, ZetBBaTerminal.BookingKind.Come, time));
                    Assert.True(AgentFixture.WaitUntil(() => fixture.DbScalar("SELECT 1 FROM tblSHADOW_BOOKING WHERE PersonId = @p", ("p", person)) != null, TimeSpan.FromSeconds(20)));
                    // The shadow booking keeps the time, type 1 and the name of the terminal it
                    // came from.
                    Assert.Equal(new object[] { time, 1, name }, fixture.Db("SELECT BookingTime, BookingType, TerminalName FROM tblSHADOW_BOOKING WHERE PersonId = @p", ("p", person)).Single());
                    // No regular booking is created alongside the shadow booking.
                    Assert.Null(fixture.DbScalar("SELECT 1 FROM tblBOOKING WHERE refPerson = @p", ("p", person)));

                    // The person's card is granted access, while card 13, which belongs to no one,
                    // is denied.
                    Assert.Equal((byte)SeltaVia.AccessCode.OK, terminal.RequestAccess(4711).Item1);
                    Assert.Equal((byte)SeltaVia.AccessCode.Denied, terminal.RequestAccess(13).Item1);

                    // The access data for the terminal's own decisions: the persons with access,
                    // signed with the access-control key.
                    devices.SendAction(tblDEVICE.Action.LoadAccData, device, 0);
                    // LoadAccData makes the host send the access file; the wait ends once the
                    // terminal holds one.
                    Assert.True(terminal.WaitFor(t => t.AccessFile != null, 20000), string.Join("\n", terminal.Received));
                    Assert.True(terminal.AccessFile.Verified);
                    // Only card 4711 appears in the file, since it is the only person linked to
                    // this access point.
                    Assert.Equal(new uint[] { 4711 }, terminal.AccessFile.Persons.Select(p => ZetBBaTerminal.PersonRecord.Parse(p, 0).CardKey).ToArray());
                }
                finally
                {
                    devices.StopOnlineDevices(device);
                }
            }
        }

        [DatabaseFact]
        public void TheTerminalsAccessDataHoldTodaysWindowNotThatOfTheSameDayNextWeek()
        {
            fixture.RequireDatabase();
            // A person with card 4713 who may pass 08:00-12:00 every day, and from a week on
            // 13:00-17:00 as well.
            int person = fixture.Person("Woche", "4713");
            using (var terminal = new ZetBBaTerminal.Terminal(0, System.IO.TextWriter.Null) { PollIntervalMs = 5000 })
            {
                terminal.Start();
                int device = ZetBBa(terminal, "ZET-" + Guid.NewGuid().ToString("N").Substring(0, 6));
                int access = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblAC_ACCESS (refDevice, Name) VALUES (@d, 'Tor') RETURNING Id", ("d", device)));
                int group = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblGROUP (Name, Active) VALUES ('Woche', true) RETURNING Id"));
                fixture.Db("INSERT INTO ltblPERSON_GROUPS (refPerson, refGroup, ValidFrom) VALUES (@p, @g, now() - interval '1 day')", ("p", person), ("g", group));
                fixture.Db("INSERT INTO tblAC_PERSON (refPerson, ValidFrom) VALUES (@p, now() - interval '1 day')", ("p", person));
                int accessGroup = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblAC_ACCESSGROUP (Name) VALUES ('Tore') RETURNING Id"));
                fixture.Db("INSERT INTO lltblAC_ACCESS_AC_ACCESSGROUP (refAC_ACCESS, refAC_ACCESSGROUP) VALUES (@a, @g)", ("a", access), ("g", accessGroup));
                int permissionGroup = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblAC_PERMISSIONGROUP (Name) VALUES ('Woche') RETURNING Id"));
                // Two permissions go into one permission group: the first is valid since
                // yesterday, and the second begins at midnight seven days from now.
                foreach (var (from, to, begin) in new[] { ("08:00", "12:00", "now() - interval '1 day'"), ("13:00", "17:00", "date_trunc('day', now()) + interval '7 days'") })
                {
                    // The window times are passed as parameters and cast to time, while the begin
                    // expression is pasted into the SQL.
                    int permission = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblAC_PERMISSION (Name, \"from\", \"to\", Allowed, Begin, Iteration, WeekDayMask, eTimeIntervalType) VALUES ('Woche', @f::time, @t::time, true, " + begin + ", 2, 127, 1) RETURNING Id", ("f", from), ("t", to)));
                    fixture.Db("INSERT INTO lltblAC_PERMISSION_AC_PERMISSIONGROUP (refAC_PERMISSION, refAC_PERMISSIONGROUP) VALUES (@p, @g)", ("p", permission), ("g", permissionGroup));
                }
                int profile = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblAC_PROFILENAME (Name) VALUES ('Woche') RETURNING Id"));
                fixture.Db("INSERT INTO ltblAC_PROFILE (refGroup, refAcAccessGroup, refAcPermissionGroup, refACProfileName) VALUES (@g, @a, @p, @n)", ("g", group), ("a", accessGroup), ("p", permissionGroup), ("n", profile));
                var devices = Remote<IDeviceMgr>("Launcher");
                devices.StartOnlineDevices(device);
                try
                {
                    Assert.True(terminal.WaitFor(t => t.HostOnline, 30000), string.Join("\n", terminal.Received));

                    devices.SendAction(tblDEVICE.Action.LoadAccData, device, 0);
                    Assert.True(terminal.WaitFor(t => t.AccessFile != null, 20000), string.Join("\n", terminal.Received));

                    // Today's 3 bytes (Sunday first): 08:00-12:00, minutes 480 and 720.
                    byte[] week = ZetBBaTerminal.PersonRecord.Parse(terminal.AccessFile.Persons.Single(), 0).AccessData;
                    // DayOfWeek counts Sunday as 0, so on a Tuesday (2) bytes 6 to 8 are taken.
                    // They must hold only the first window, because the second begins on the same
                    // weekday a week later.
                    Assert.Equal(new byte[] { 0xE0, 0x01, 0x2D }, week.Skip(3 * (int)DateTime.Today.DayOfWeek).Take(3).ToArray());
                }
                finally
                {
                    devices.StopOnlineDevices(device);
                }
            }
        }
    }
}

/*
 * Runs the scheduler's terminal tasks one at a time through AgentFixture.RunTask, after inserting
 * the devices, permissions and queued rows they read straight into the shared database, and then
 * checks what each task wrote back: application messages, online flags, device commands, update
 * state and bookings. Devices get unique names and every query filters by those names or by the
 * inserted ids, so rows from other tests or earlier runs sharing the database do not disturb the
 * counts. Each test first inserts its rows, then runs the task by its stored name, then asserts,
 * waiting where a task finishes its work later.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace Brabenia.TimeCard.Agent.Tests
{
    /// <summary>
    /// The scheduler's tasks around the terminals, each run as the scheduler runs it against the
    /// run's TIMECARD database: the online check, the ZuKo data refresh, the daily open times of
    /// the Assa Abloy doors and the T3 firmware update (against the T3 stand-in).
    /// </summary>
    [Collection("Registry")]
    public class TerminalTasksTests
    {
        private readonly AgentFixture fixture;

        public TerminalTasksTests(AgentFixture fixture)
        {
            this.fixture = fixture;
            // The constructor calls RequireDatabase on the fixture before any test here runs,
            // because every test here reads and writes the database.
            fixture.RequireDatabase();
        }

        /// <summary>
        /// Inserts a tblDEVICE row with a fixed interface of 4, a polling time of 5 and Deleted
        /// false, and returns its new Id through RETURNING. A null version or last online time is
        /// passed as a parameter as it is. Against the default limit of 120 s, the online test
        /// expects a device last seen 10 s ago to count as online and one seen an hour (3600 s) ago
        /// as offline.
        /// </summary>
        private int Device(string name, int type, bool active = true, string version = null, DateTime? lastOnline = null, int maxInterruption = 120) =>
            Convert.ToInt32(fixture.DbScalar(
                "INSERT INTO tblDEVICE (eType, eInterface, Name, Version, MaxInterruptionTimeInSec, PoolingTimeInSec, Active, Deleted, LastOnlineTimeStamp) " +
                "VALUES (@t, 4, @n, @v, @m, 5, @a, false, @l) RETURNING Id",
                ("t", type), ("n", name), ("v", version), ("m", maxInterruption), ("a", active), ("l", lastOnline)));

        /// <summary>
        /// Appends the first six hex digits of a new GUID, giving a name like "T3-1f0c9a", so the
        /// LIKE name || '%' queries match only this test's devices.
        /// </summary>
        private string Unique(string prefix) => prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 6);

        [DatabaseFact]
        public void TheOnlineCheckReportsEachChangeOfATerminalsStateOnce()
        {
            // Out of the morning ZuKo update's window, which mutes the SELTAVIA part.
            fixture.Db("UPDATE tblSETTINGS SET TimestampValue = now() + interval '2 hours' WHERE Key = 'timecard.zuko.updatetime'");
            string t3 = Unique("T3"), zet = Unique("ZET");
            int t3Id = Device(t3, 1, lastOnline: DateTime.Now.AddSeconds(-10));
            // LastMessageOnlineSend false means the T3's online state has not been reported yet,
            // so the first run has a change to announce.
            fixture.Db("INSERT INTO tblDEVICE_TSERVER (refDevice, Restart, SerialNumber, LastMessageOnlineSend) VALUES (@d, (now() + interval '3 hours')::time, 'SN-4711', false)", ("d", t3Id));
            int zetId = Device(zet, 2, lastOnline: DateTime.Now.AddHours(-1));
            // This device starts as reported online but was last seen an hour ago, so the first
            // run should announce it as offline.
            fixture.Db("INSERT INTO tblDEVICE_SELTAVIA (refDevice, Port, Ip, LastMessageOnlineSend) VALUES (@d, 10001, '127.0.0.1', true)", ("d", zetId));

            AgentFixture.RunTask("Onlinestatusprüfung für Terminal 3");

            // Only the start of the text is compared, since the rest of it varies from run to run;
            // Single also proves exactly one message for this T3.
            Assert.Equal(new object[] { t3 + " online", "Die Verbindung zum Terminal " + t3 + " wurde um " },
                fixture.Db("SELECT Subject, substr(Text, 1, length(@p)) FROM tblAPPLICATIONMESSAGE WHERE Subject LIKE @n || '%'", ("p", "Die Verbindung zum Terminal " + t3 + " wurde um "), ("n", t3)).Single());
            // The flags are flipped to the state just reported; a second run compares against
            // these flags, which is why an unchanged device stays silent.
            Assert.Equal(true, fixture.DbScalar("SELECT LastMessageOnlineSend FROM tblDEVICE_TSERVER WHERE refDevice = @d", ("d", t3Id)));
            Assert.Equal(zet + " offline", fixture.DbScalar("SELECT Subject FROM tblAPPLICATIONMESSAGE WHERE Subject LIKE @n || '%'", ("n", zet)));
            Assert.Equal(false, fixture.DbScalar("SELECT LastMessageOnlineSend FROM tblDEVICE_SELTAVIA WHERE refDevice = @d", ("d", zetId)));

            // Unchanged states give no further message; the T3 gone quiet gives its offline one.
            fixture.Db("UPDATE tblDEVICE SET LastOnlineTimeStamp = now() - interval '1 hour' WHERE Id = @d", ("d", t3Id));
            AgentFixture.RunTask("Onlinestatusprüfung für Terminal 3");

            // Sorted by subject, "offline" comes before "online", so exactly the two messages of
            // the T3 exist after both runs.
            Assert.Equal(new object[] { t3 + " offline", t3 + " online" },
                fixture.Db("SELECT Subject FROM tblAPPLICATIONMESSAGE WHERE Subject LIKE @n || '%' ORDER BY Subject", ("n", t3)).Select(r => r[0]).ToArray());
            Assert.Equal(1L, fixture.DbScalar("SELECT count(*) FROM tblAPPLICATIONMESSAGE WHERE Subject LIKE @n || '%'", ("n", zet)));
        }

        [DatabaseFact]
        public void TheZukoUpdateQueuesOneDataRefreshPerActiveZetBBaAndAccessBox()
        {
            // Two active devices and two the task should skip, one inactive and one with a T3
            // prefix; the assertions expect refreshes only for the first two.
            int zet = Device(Unique("ZET"), 2), box = Device(Unique("BOX"), 3), off = Device(Unique("OFF"), 2, active: false), t3 = Device(Unique("T3"), 1);
            // A refresh left over from the day before is replaced.
            fixture.Db("INSERT INTO tblDEVICE_COMMAND (refDevice, ExecuteTime, Command) VALUES (@d, now() - interval '1 day', 9)", ("d", zet));
            // Taken a second back; the ExecuteTime >= before filter then still leaves out the
            // day-old command inserted above.
            DateTime before = DateTime.Now.AddSeconds(-1);

            AgentFixture.RunTask("UpdateZuko");

            int[] ids = { zet, box, off, t3 };
            // Polled, because the task's commands may show up after RunTask returns; exactly two
            // fresh Command 9 rows are expected.
            Assert.True(AgentFixture.WaitUntil(() => Convert.ToInt64(fixture.DbScalar("SELECT count(*) FROM tblDEVICE_COMMAND WHERE refDevice = ANY(@i) AND Command = 9 AND ExecuteTime >= @b", ("i", ids), ("b", before))) == 2, TimeSpan.FromSeconds(20)));
            // All command rows of the four devices, old ones included, so the next assertion also
            // proves the day-old command was removed.
            var rows = fixture.Db("SELECT refDevice, ExecuteTime, Validation FROM tblDEVICE_COMMAND WHERE refDevice = ANY(@i) ORDER BY ExecuteTime", ("i", ids));
            Assert.Equal(new[] { zet, box }.OrderBy(i => i), rows.Select(r => (int)r[0]).OrderBy(i => i));
            // Twenty seconds apart, each valid for three minutes.
            var first = (DateTime)rows[0][1];
            Assert.Equal(20.0, ((DateTime)rows[1][1] - first).TotalSeconds, 0);
            // Validation holds a time of day: a first command at 10:15:00 must be valid until
            // 10:18:00, that is 36,780 seconds.
            Assert.Equal(first.AddMinutes(3).TimeOfDay.TotalSeconds, ((TimeSpan)rows[0][2]).TotalSeconds, 0);
        }

        [DatabaseFact]
        public void TheOpenTimesOfAnAssaAbloyDoorBecomeOneCommandOfItsHub()
        {
            int hub = Device(Unique("HUB"), 6);
            // The door is a device of its own, attached under address '1A' as a subdevice of the
            // hub, and its access has office mode off.
            int door = Device(Unique("LOCK"), 11, version: "3");
            fixture.Db("INSERT INTO tblSUBDEVICE (refDevice, eType, Address, refHostDevice) VALUES (@d, 1, '1A', @h)", ("d", door), ("h", hub));
            int access = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblAC_ACCESS (refDevice, Name, OfficeMode) VALUES (@d, 'Haupteingang', false) RETURNING Id", ("d", door)));
            // The third mask clears today's bit, with Sunday as bit 0: on a Wednesday, DayOfWeek
            // is 3, the bit is 8 and the mask is 0x7F & ~8 = 0x77.
            foreach (var (from, to, weekdays) in new[] { ("01:00", "23:59:59", 0x7F), ("00:30", "23:59:58", 0x7F), ("00:00", "23:59:59", 0x7F & ~(1 << (int)DateTime.Today.DayOfWeek)) })
            {
                int permission = Convert.ToInt32(fixture.DbScalar(
                    "INSERT INTO tblAC_PERMISSION (Name, \"from\", \"to\", Allowed, Begin, Iteration, WeekDayMask, eTimeIntervalType) VALUES ('Tag', @f::time, @t::time, true, now() - interval '1 day', 2, @w, 1) RETURNING Id",
                    ("f", from), ("t", to), ("w", weekdays)));
                fixture.Db("INSERT INTO lltblAC_ACCESS_AC_PERMISSION (refAC_ACCESS, refAC_PERMISSION) VALUES (@a, @p)", ("a", access), ("p", permission));
            }
            // A stale command of the door goes.
            fixture.Db("INSERT INTO tblDEVICE_COMMAND (refDevice, ExecuteTime, Command, Param_1) VALUES (@h, now() - interval '1 day', 2, 26)", ("h", hub));

            AgentFixture.RunTask("Tägliche Offenzeiten");

            // 00:30 to the end of the day: the two permissions of today merged (the earliest
            // start, the latest end), the one of the other weekdays left out; door 0x1A.
            Assert.Equal(new object[] { DateTime.Today.AddMinutes(30), new TimeSpan(23, 59, 59), 2, 26 },
                fixture.Db("SELECT ExecuteTime, Validation, Command, Param_1 FROM tblDEVICE_COMMAND WHERE refDevice = @h", ("h", hub)).Single());
        }

        [DatabaseFact]
        public void ADoorsOpenTimeLeavesTheGapBeforeALaterPermissionAndFollowsTheOfficeModeOff()
        {
            // The hub of a new door, office mode off, with the given permissions of every day.
            int Door(params (string from, string to)[] permissions)
            {
                int hub = Device(Unique("HUB"), 6);
                int door = Device(Unique("LOCK"), 11, version: "3");
                fixture.Db("INSERT INTO tblSUBDEVICE (refDevice, eType, Address, refHostDevice) VALUES (@d, 1, '1A', @h)", ("d", door), ("h", hub));
                int access = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblAC_ACCESS (refDevice, Name, OfficeMode) VALUES (@d, 'Seiteneingang', false) RETURNING Id", ("d", door)));
                foreach (var (from, to) in permissions)
                {
                    int permission = Convert.ToInt32(fixture.DbScalar(
                        "INSERT INTO tblAC_PERMISSION (Name, \"from\", \"to\", Allowed, Begin, Iteration, WeekDayMask, eTimeIntervalType) VALUES ('Tag', @f::time, @t::time, true, now() - interval '1 day', 2, 127, 1) RETURNING Id",
                        ("f", from), ("t", to)));
                    fixture.Db("INSERT INTO lltblAC_ACCESS_AC_PERMISSION (refAC_ACCESS, refAC_PERMISSION) VALUES (@a, @p)", ("a", access), ("p", permission));
                }
                // The hub is returned because the task writes the door's command to the hub's
                // rows.
                return hub;
            }
            // The second permission ends before the first one opens.
            int gap = Door(("23:59:58", "23:59:59"), ("00:00", "23:59:57"));
            // An office-mode command of today's times, left from before office mode was switched off.
            int office = Door(("00:00", "23:59:59"));
            // A -2 command for today with an end of 23:59:59, which the run should turn into a
            // Command 2 row with the same times.
            fixture.Db("INSERT INTO tblDEVICE_COMMAND (refDevice, ExecuteTime, Validation, Command, Param_1) VALUES (@h, current_date, '23:59:59', -2, 26)", ("h", office));

            AgentFixture.RunTask("Tägliche Offenzeiten");

            // The earlier window only, 00:00 to 23:59:57, not across the gap to the later one.
            Assert.Equal(new object[] { DateTime.Today, new TimeSpan(23, 59, 57), 2 },
                fixture.Db("SELECT ExecuteTime, Validation, Command FROM tblDEVICE_COMMAND WHERE refDevice = @h", ("h", gap)).Single());
            // The same times, now as a plain open-time command.
            Assert.Equal(new object[] { DateTime.Today, new TimeSpan(23, 59, 59), 2 },
                fixture.Db("SELECT ExecuteTime, Validation, Command FROM tblDEVICE_COMMAND WHERE refDevice = @h", ("h", office)).Single());
        }

        [DatabaseFact]
        public void TheT3UpdateInstallsThePackageOnTheTerminalAndRecordsItsSuccess()
        {
            string install = Agent.App.Config.Get(Core.Settings.InstallPath);
            Directory.CreateDirectory(install + "\\Terminal");
            // The unpacked folder is seeded with an old file so the test can show the task clears
            // it before unpacking.
            string unzipped = Agent.App.Config.Get(Core.Settings.WorkingPath) + "\\Terminal\\unzipped";
            Directory.CreateDirectory(unzipped);
            File.WriteAllText(Path.Combine(unzipped, "old.appx"), "old");
            // Three entries, one in a subfolder; each entry holds its own name as content.
            using (var archive = ZipFile.Open(install + "\\Terminal\\appx.zip", ZipArchiveMode.Create))
            {
                foreach (string entry in new[] { "timeCard7.appxbundle", "Dependencies/x86/Microsoft.VCLibs.appx", "timeCard7.cer" })
                    using (var writer = new StreamWriter(archive.CreateEntry(entry).Open()))
                        writer.Write(entry);
            }
            int t3 = Device(Unique("T3"), 1);
            // The T3 row has the loopback address, the same one as its scheduled update, and is
            // not yet initialized.
            fixture.Db("INSERT INTO tblDEVICE_TSERVER (refDevice, Restart, Ip, Initialized) VALUES (@d, '03:00', '127.0.0.1', false)", ("d", t3));
            int access = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblAC_ACCESS (refDevice, Name) VALUES (@d, 'T3') RETURNING Id", ("d", t3)));
            // A pending update in state 0 for this T3 is what the UpdateT3 task picks up.
            fixture.Db("INSERT INTO tblSCHEDULEDUPDATES (IPAddress, refDevice, StartedAt, eState, CloudUpdate) VALUES ('127.0.0.1', @d, now(), 0, false)", ("d", t3));

            // The Device Portal of a T3 listens on 8443; the stand-in answers there.
            using (var terminal = AgentFixture.StartStandIn("T3Terminal", "--port 8443 --install-ms 300 --dir \"" + Path.Combine(fixture.DataDir, "t3") + "\""))
            {
                // The task runs inside the using block, so the process answering on port 8443 is
                // up for the whole update and disposed after the checks.
                AgentFixture.RunTask("UpdateT3");

                // Unpacked flat into the working folder, the old files gone.
                Assert.Equal(new[] { "Microsoft.VCLibs.appx", "timeCard7.appxbundle", "timeCard7.cer" }, Directory.GetFiles(unzipped).Select(Path.GetFileName).OrderBy(f => f).ToArray());
                // The helper process reports each install on its output; the bundle must be
                // reported within 30 s.
                Assert.NotNull(terminal.WaitFor(l => l == "installed timeCard7.appxbundle", TimeSpan.FromSeconds(30)));
                // The update row's state must reach 4 within 20 s.
                Assert.True(AgentFixture.WaitUntil(() => 4 == Convert.ToInt32(fixture.DbScalar("SELECT eState FROM tblSCHEDULEDUPDATES WHERE refDevice = @d", ("d", t3))), TimeSpan.FromSeconds(20)));
                // The app starts with the terminal again.
                Assert.NotNull(terminal.WaitFor(l => l.StartsWith("startup-app BelsaTix.timeCard7_2rshzhy9q4pqt"), TimeSpan.FromSeconds(20)));
            }
            // Checked after the using block: exactly one booking with the SOFTWAREUPDATE_SUCCESS
            // reason on the T3's access.
            Assert.Equal(1L, fixture.DbScalar("SELECT count(*) FROM tblAC_BOOKING WHERE refAcAccess = @a AND eReason = @r", ("a", access), ("r", (short)Brabenia.TimeCard.Common.Enums.Devices.eBOOKING_REASON.SOFTWAREUPDATE_SUCCESS)));
        }
    }
}

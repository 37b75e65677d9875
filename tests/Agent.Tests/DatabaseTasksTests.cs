/*
 * Runs the scheduler's database-keeping tasks through AgentFixture.RunTask, against the databases,
 * folders and IIS configuration that the shared AgentFixture set up for the run. Each test writes
 * the tblSETTINGS rows that its task reads with the Setting helper, seeds rows or files on both
 * sides of the task's limit, runs the task by its seeded name, checks what is left, and puts its
 * settings back in a finally block. xUnit runs the test classes of the "Registry" collection one
 * after another with the one fixture, so the settings, environment variables and IIS sites that a
 * test changes are not changed by another at the same time. The two SQL Server restart tests are
 * plain facts and are not skipped without the databases.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.Web.Administration;
using Xunit;

namespace Brabenia.TimeCard.Agent.Tests
{
    /// <summary>
    /// The scheduler's tasks that keep the database: the data-protection clean-up, the daily
    /// balance recalculation, the nightly backup and the removal of old backups, and the SQL
    /// Server restart; each run as the scheduler runs it against the run's databases.
    /// </summary>
    [Collection("Registry")]
    public class DatabaseTasksTests
    {
        private readonly AgentFixture fixture;

        /// <summary>
        /// xUnit hands in the single AgentFixture of the "Registry" collection, so the same Agent,
        /// databases and data folder serve every test here and in the other classes of that
        /// collection.
        /// </summary>
        public DatabaseTasksTests(AgentFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Leaves exactly one row for the key, with only the given columns filled and the others
        /// null. For example, Setting("timecard.delete.mailbox", 30) stores IntValue 30 with
        /// StringValue, BooleanValue and DateValue null.
        /// </summary>
        private void Setting(string key, int? intValue = null, string text = null, bool? flag = null, DateTime? date = null)
        {
            // Removing the key first means a value seeded by the database scripts or left by an
            // earlier test is replaced, not joined by a second row for the same key.
            fixture.Db("DELETE FROM tblSETTINGS WHERE Key = @k", ("k", key));
            fixture.Db("INSERT INTO tblSETTINGS (Key, IntValue, StringValue, BooleanValue, DateValue) VALUES (@k, @i, @s, @b, @d)", ("k", key), ("i", intValue), ("s", text), ("b", flag), ("d", date));
        }

        [DatabaseFact]
        public void TheDataProtectionCleanUpRemovesWhatIsOlderThanItsKeptDays()
        {
            fixture.RequireDatabase();
            // All four kept-days settings are 30, so the rows and files seeded below at 40 days
            // old are past the limit and those at 5 days are within it.
            Setting("timecard.delete.bookingimage", 30);
            Setting("timecard.delete.acbookings", 30);
            Setting("timecard.delete.mailbox", 30);
            Setting("timecard.delete.location", 30);
            int person = fixture.Person("Datenschutz");
            // The folder comes from the Agent's configured WorkingPath, which the fixture sets to
            // its own "work" folder, where it has already made Terminal/BookingImage.
            // CreateDirectory does nothing when the folder is already there.
            string images = Path.Combine(Agent.App.Config.Get(Core.Settings.WorkingPath), "Terminal", "BookingImage");
            Directory.CreateDirectory(images);
            // Adds one booking of the person, dated daysAgo days back, with an extension row that
            // holds the image path and a location, and writes the image file under the name after
            // the last backslash. For example, "BookingImage\\old-12.jpg" gives the file
            // old-12.jpg.
            int Booking(int daysAgo, string image)
            {
                int booking = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblBOOKING (refPerson, BookingTime, eType, eSubSystem) VALUES (@p, now() - make_interval(days => @d), 1, 7) RETURNING Id", ("p", person), ("d", daysAgo)));
                fixture.Db("INSERT INTO tblBOOKING_EXT (refBooking, Image, LocationX, LocationY, Accuracy) VALUES (@b, @i, 8.5, 49.1, 10)", ("b", booking), ("i", image));
                File.WriteAllText(Path.Combine(images, image.Substring(image.LastIndexOf('\\') + 1)), "jpeg");
                return booking;
            }
            // The person's id in both file names keeps this test's files apart from any other
            // files in the shared BookingImage folder.
            int old = Booking(40, "BookingImage\\old-" + person + ".jpg"), recent = Booking(5, "BookingImage\\new-" + person + ".jpg");
            // Counting the access bookings by this door later on leaves out any access bookings
            // that other tests or the seed made.
            int door = Convert.ToInt32(fixture.DbScalar("INSERT INTO tblAC_ACCESS (Name) VALUES ('Datenschutz') RETURNING Id"));
            fixture.Db("INSERT INTO tblAC_BOOKING (BookingTime, refAcAccess, eReason, AccessKey, refPerson) VALUES (now() - interval '40 days', @a, 1, '1', @p), (now() - interval '5 days', @a, 1, '1', @p)", ("a", door), ("p", person));
            fixture.Db("INSERT INTO tblPERSONMESSAGE (refPerson, Date, Subject) VALUES (@p, now() - interval '40 days', 'alt'), (@p, now() - interval '5 days', 'neu')", ("p", person));

            // Runs the clean-up. The assertions below check the booking images, the access
            // bookings and the person messages against their 30-day limits.
            AgentFixture.RunTask("Buchungsbilder löschen");

            // The pattern "*-<person>.jpg" matches only this test's two images, and only the
            // 5-day-old one may be left.
            Assert.Equal(new[] { "new-" + person + ".jpg" }, Directory.GetFiles(images, "*-" + person + ".jpg").Select(Path.GetFileName).ToArray());
            // The old booking was inserted first, and the assertions below expect it as the first
            // row in refBooking order.
            var exts = fixture.Db("SELECT refBooking, Image IS NULL, LocationX IS NULL, Accuracy IS NULL FROM tblBOOKING_EXT WHERE refBooking IN (@o, @r) ORDER BY refBooking", ("o", old), ("r", recent));
            // The old extension row stays, but its image, location and accuracy are cleared, while
            // the recent one keeps all three.
            Assert.Equal(new object[] { old, true, true, true }, exts[0]);
            Assert.Equal(new object[] { recent, false, false, false }, exts[1]);
            // PostgreSQL's count returns a bigint, which comes back as a long, hence 1L: only the
            // 5-day-old access booking may be left.
            Assert.Equal(1L, fixture.DbScalar("SELECT count(*) FROM tblAC_BOOKING WHERE refAcAccess = @a", ("a", door)));
            // string_agg joins the subjects that are left, so "neu" alone shows that the
            // 40-day-old message "alt" was removed.
            Assert.Equal("neu", fixture.DbScalar("SELECT string_agg(Subject, ',') FROM tblPERSONMESSAGE WHERE refPerson = @p", ("p", person)));
        }

        [DatabaseFact]
        public void TheDailyRecalculationClosesTheMonthBeforeLastWhenClosingIsAutomatic()
        {
            fixture.RequireDatabase();
            Setting("timecard.monthend.closing.automatic", flag: true);
            fixture.Db("UPDATE tblSETTINGS SET DateValue = NULL WHERE Key = 'timecard.trec.close.date'");
            // The last second of the month before last. For example, on 15 May the first of the
            // month is 1 May, one month back is 1 April, and one second earlier is 31 March
            // 23:59:59.
            DateTime expected = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1).AddSeconds(-1);
            try
            {
                AgentFixture.RunTask("Tägliche Saldenberechnung");

                // The close date is polled for up to 20 seconds and compared with expected as a
                // DateTime.
                Assert.True(AgentFixture.WaitUntil(() => expected.Equals(fixture.DbScalar("SELECT DateValue FROM tblSETTINGS WHERE Key = 'timecard.trec.close.date'")), TimeSpan.FromSeconds(20)));
                // The run claimed the calculation and gave it back.
                Assert.True(AgentFixture.WaitUntil(() => false.Equals(fixture.DbScalar("SELECT BooleanValue FROM tblSETTINGS WHERE Key = 'timecard.calculation.running'")), TimeSpan.FromSeconds(20)));
                // A non-null timestamp on the running flag shows that the run set the flag, as
                // well as clearing it.
                Assert.NotNull(fixture.DbScalar("SELECT TimestampValue FROM tblSETTINGS WHERE Key = 'timecard.calculation.running'"));
            }
            finally
            {
                // Switches automatic closing off again and clears the close date, even when an
                // assertion above failed.
                Setting("timecard.monthend.closing.automatic", flag: false);
                fixture.Db("UPDATE tblSETTINGS SET DateValue = NULL WHERE Key = 'timecard.trec.close.date'");
            }
        }

        [DatabaseFact]
        public void TheNightlyBackupSavesBothDatabasesIntoOneArchiveOfTheBackupFolder()
        {
            fixture.RequireDatabase();
            string folder = Path.Combine(fixture.DataDir, "nightly");
            // The backup setting is kept in one row: the IntValue 14, the target folder as
            // StringValue and the flag on. The folder "nightly" is new, so any archive found in it
            // comes from this run.
            Setting("timecard.database.save", 14, folder, true);
            try
            {
                AgentFixture.RunTask("Datensicherung erstellen");

                // Single fails when the task wrote no archive or more than one.
                string archive = Directory.GetFiles(folder, "TIMECARD_*.zip").Single();
                using (var zip = ZipFile.OpenRead(archive))
                {
                    // Ordinal order puts "TIMECARD_" before "eAU_TIMECARD_", since the capital T
                    // sorts before the small e, so names[0] and names[1] are checked against the
                    // right prefixes.
                    var names = zip.Entries.Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal).ToArray();
                    Assert.Equal(2, names.Length);
                    Assert.StartsWith("TIMECARD_", names[0]);
                    Assert.StartsWith("eAU_TIMECARD_", names[1]);
                    Assert.All(zip.Entries, e => Assert.True(e.Length > 0));
                }
                // Only the archive may remain in the folder; no loose .bak file may be left beside
                // it.
                Assert.Empty(Directory.GetFiles(folder, "*.bak"));
            }
            finally
            {
                fixture.Db("DELETE FROM tblSETTINGS WHERE Key = 'timecard.database.save'");
            }
        }

        [DatabaseFact]
        public void TheBackupCleanUpDeletesOldBackupsButKeepsTheFirstOfTheMonthAndOtherFiles()
        {
            fixture.RequireDatabase();
            string folder = Path.Combine(fixture.DataDir, "backups");
            Directory.CreateDirectory(folder);
            // Backups older than 10 days are due for deletion, except those that the savemonth
            // flag keeps as the first of a month.
            Setting("timecard.database.save", 10, folder, true);
            Setting("timecard.database.savemonth", flag: true);
            // 02:00 on the first of last month. On 15 May this is 1 April 02:00, at least 28 days
            // back, so only the savemonth rule can keep this file.
            DateTime firstOfLastMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1).AddHours(2);
            // The old .zip and .bak are moved back one more day when 20 or 30 days ago falls on
            // the first of a month, so the first-of-month rule can't keep them. For example, on 21
            // May, 20 days back is 1 May, so 30 April is used. The files not named TIMECARD_*.zip
            // or .bak are old too, so they show that the task leaves other files alone.
            var files = new[]
            {
                ("TIMECARD_old.zip", DateTime.Now.AddDays(-20).Day == 1 ? DateTime.Now.AddDays(-21) : DateTime.Now.AddDays(-20)),
                ("TIMECARD_old.bak", DateTime.Now.AddDays(-30).Day == 1 ? DateTime.Now.AddDays(-31) : DateTime.Now.AddDays(-30)),
                ("TIMECARD_first.zip", firstOfLastMonth),
                ("TIMECARD_new.zip", DateTime.Now.AddDays(-2)),
                ("other_old.zip", DateTime.Now.AddDays(-20)),
                ("TIMECARD_old.txt", DateTime.Now.AddDays(-20)),
            };
            foreach (var (name, time) in files)
            {
                // Each file's content is its own name. Only its write time carries the age.
                File.WriteAllText(Path.Combine(folder, name), name);
                // Mono takes a file's creation time from its modification time.
                File.SetLastWriteTime(Path.Combine(folder, name), time);
            }
            try
            {
                AgentFixture.RunTask("Datensicherungen bereinigen");

                // Both old TIMECARD backups are gone. The kept names are in ordinal order, so
                // "other_old.zip", which starts with a small letter, comes last.
                Assert.Equal(new[] { "TIMECARD_first.zip", "TIMECARD_new.zip", "TIMECARD_old.txt", "other_old.zip" },
                    Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToArray());
            }
            finally
            {
                fixture.Db("DELETE FROM tblSETTINGS WHERE Key IN ('timecard.database.save', 'timecard.database.savemonth')");
            }
        }

        [Fact]
        public void TheSqlServerRestartStopsAndStartsTheWebSitesAroundTheServiceRestart()
        {
            // The run's IIS configuration (AgentFixture) holds the web terminal's site.
            using (var manager = new ServerManager())
            {
                // The sites are added only when missing, because the run's IIS configuration keeps
                // them from an earlier run of this test. They get free ports and no certificate.
                // WebTerminal is already there from the fixture.
                foreach (string name in new[] { "TerminalServer", "Other" })
                    if (manager.Sites[name] == null)
                        manager.Sites.Add(name, "*:" + AgentFixture.FreePort() + ":", fixture.IisConfigDir, new byte[0], "My", SslFlags.None);
                manager.CommitChanges();
            }
            using (var manager = new ServerManager())
            {
                // Every site, WebTerminal included, is stopped, so the states checked at the end
                // show which sites the task started again.
                foreach (Site site in manager.Sites)
                    site.Stop();
            }

            // The SQL Server's service, as the SQL Server setup installs it, running; sc.exe (the
            // stand-in of stubs/InstallerHosts) behind one that writes down its calls.
            string hosts = Path.Combine(fixture.DataDir, "hosts");
            Directory.CreateDirectory(Path.Combine(hosts, "services"));
            // The service's state is kept in a file under the folder that INSTALLER_HOSTS_STATE
            // names. The test seeds it as RUNNING and reads it back at the end.
            File.WriteAllText(Path.Combine(hosts, "services", "MSSQL$SQLTIMECARD"), "RUNNING\n");
            string standIn = Path.Combine(global::TimeCard.Tests.Shared.TimeCardSqlServer.Repo, "stubs", "InstallerHosts", "sc.exe");
            File.WriteAllText(Path.Combine(hosts, "sc.exe"), "#!/bin/sh\necho \"$1 $2\" >> \"$INSTALLER_HOSTS_STATE/calls\"\nexec sh " + standIn + " \"$@\"\n");
            // The wrapper must be executable to be found and run as sc.exe through PATH.
            Process.Start("chmod", "+x " + Path.Combine(hosts, "sc.exe")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // Putting the hosts folder first makes this wrapper the sc.exe that is found before
            // any other on PATH.
            Environment.SetEnvironmentVariable("PATH", hosts + ":" + path);
            Environment.SetEnvironmentVariable("INSTALLER_HOSTS_STATE", hosts);
            try
            {
                AgentFixture.RunTask("SQL Server Bereinigung");
            }
            finally
            {
                // PATH is put back even when the task throws. INSTALLER_HOSTS_STATE stays set.
                Environment.SetEnvironmentVariable("PATH", path);
            }

            // Distinct keeps the first appearance of each line in order, so repeated status
            // queries count once. The expected list then requires the stop to come before the
            // first query, and the start after both.
            string[] calls = File.ReadAllLines(Path.Combine(hosts, "calls")).Distinct().ToArray();
            Assert.Equal(new[] { "stop MSSQL$SQLTIMECARD", "query MSSQL$SQLTIMECARD", "start MSSQL$SQLTIMECARD" }, calls);
            Assert.Equal("RUNNING", File.ReadAllText(Path.Combine(hosts, "services", "MSSQL$SQLTIMECARD")).Trim());
            using (var manager = new ServerManager())
            {
                // The two terminal sites are running again, and the site named Other is left
                // stopped, as it was before the task ran.
                Assert.Equal(ObjectState.Started, manager.Sites["WebTerminal"].State);
                Assert.Equal(ObjectState.Started, manager.Sites["TerminalServer"].State);
                Assert.Equal(ObjectState.Stopped, manager.Sites["Other"].State);
            }
        }

        [Fact]
        public void TheSqlServerRestartStartsTheServiceWhenItHadAlreadyStopped()
        {
            // The SQL Server's service stopped (after a crash, say); sc.exe the stand-in of
            // stubs/InstallerHosts.
            string hosts = Path.Combine(fixture.DataDir, "hosts");
            Directory.CreateDirectory(Path.Combine(hosts, "services"));
            // The service starts out STOPPED in its state file.
            File.WriteAllText(Path.Combine(hosts, "services", "MSSQL$SQLTIMECARD"), "STOPPED\n");
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Path.Combine(global::TimeCard.Tests.Shared.TimeCardSqlServer.Repo, "stubs", "InstallerHosts") + ":" + path);
            Environment.SetEnvironmentVariable("INSTALLER_HOSTS_STATE", hosts);
            try
            {
                AgentFixture.RunTask("SQL Server Bereinigung");
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }

            // The task leaves the stopped service RUNNING.
            Assert.Equal("RUNNING", File.ReadAllText(Path.Combine(hosts, "services", "MSSQL$SQLTIMECARD")).Trim());
        }
    }
}

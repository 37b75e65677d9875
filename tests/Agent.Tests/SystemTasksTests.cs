using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.Web.Administration;
using TcCore.TaskScheduler;
using Xunit;

namespace Brabenia.TimeCard.Agent.Tests
{
    /// <summary>
    /// The scheduler's system tasks: the rows it seeds, and the tasks whose work runs without the
    /// database (the SQL Server restart's IIS part, the T3 update's package).
    /// </summary>
    [Collection("Registry")]
    public class SystemTasksTests
    {
        private readonly AgentFixture fixture;

        public SystemTasksTests(AgentFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>The seeded task of that name, created and run as the scheduler does.</summary>
        public static void Run(string name)
        {
            var seed = TimeCardScheduler.timecardSystemTasks.Single(s => s.Task.Name == name);
            var task = (TimeCardScheduledTask)Activator.CreateInstance(Type.GetType(seed.SystemTask.Task));
            task.OldLastExecution = seed.Task.LastExecution;
            task.ExecuteTask();
        }

        [Fact]
        public void TheSixteenSystemTasksAreSeededUnderTypeNamesTheSchedulerCreatesThemFrom()
        {
            var seeds = TimeCardScheduler.timecardSystemTasks;

            Assert.Equal(16, seeds.Count);
            Assert.Equal(16, seeds.Select(s => s.Task.Name).Distinct().Count());
            Assert.Equal(16, seeds.Select(s => s.SystemTask.Task.Split(',')[0]).Distinct().Count());
            foreach (var seed in seeds)
            {
                Assert.False(string.IsNullOrEmpty(seed.Task.Name));
                // What Execute does with the stored name.
                var task = (TimeCardScheduledTask)Activator.CreateInstance(Type.GetType(seed.SystemTask.Task));
                Assert.Equal(seed.Task.Name, task.Name);
            }

            var byName = seeds.ToDictionary(s => s.Task.Name, s => s.Task);
            Assert.Equal(6, byName["Datensicherung erstellen"].Interval);
            Assert.Equal(new TimeSpan(2, 0, 0), byName["Datensicherung erstellen"].Date.TimeOfDay);
            Assert.Equal(new TimeSpan(1, 30, 0), byName["Lizenzprüfung"].Date.TimeOfDay);
            Assert.Equal(new TimeSpan(3, 30, 0), byName["Lizenzprüfungssteuerung"].Date.TimeOfDay);
            Assert.Equal(4, byName["Onlinestatusprüfung für Terminal 3"].Interval);
            Assert.Equal(10, byName["SQL Server Bereinigung"].Interval);
            Assert.Equal(0, byName["SQL Server Bereinigung"].WEEDAYS);
            // The T3 update runs only once something clears its last run.
            Assert.Equal(1, byName["UpdateT3"].Interval);
            Assert.NotNull(byName["UpdateT3"].LastExecution);
        }

        [Fact]
        public void TheSqlServerRestartStopsAndStartsTheWebSitesAroundTheServiceRestart()
        {
            string iisDir = Path.Combine(fixture.DataDir, "iis");
            Directory.CreateDirectory(iisDir);
            Environment.SetEnvironmentVariable("IIS_CONFIG_DIR", iisDir);
            using (var manager = new ServerManager())
            {
                manager.Sites.Add("WebTerminal", "*:443:", iisDir, new byte[0], "My", SslFlags.None);
                manager.Sites.Add("TerminalServer", "*:8889:", iisDir, new byte[0], "My", SslFlags.None);
                manager.Sites.Add("Other", "*:8000:", iisDir, new byte[0], "My", SslFlags.None);
                manager.CommitChanges();
            }
            using (var manager = new ServerManager())
            {
                foreach (Site site in manager.Sites)
                    site.Stop();
            }

            // The service part (MSSQL$SQLTIMECARD through ServiceController) cannot run under
            // Mono; its failure is logged and the sites are started again all the same.
            Run("SQL Server Bereinigung");

            using (var manager = new ServerManager())
            {
                Assert.Equal(ObjectState.Started, manager.Sites["WebTerminal"].State);
                Assert.Equal(ObjectState.Started, manager.Sites["TerminalServer"].State);
                Assert.Equal(ObjectState.Stopped, manager.Sites["Other"].State);
            }
        }

        [Fact]
        public void TheT3UpdateUnpacksThePackageFlatIntoTheWorkingFolderReplacingTheOldFiles()
        {
            string install = Agent.App.Config.Get(Core.Settings.InstallPath);
            string zip = install + "\\Terminal\\appx.zip";
            string unzipped = Agent.App.Config.Get(Core.Settings.WorkingPath) + "\\Terminal\\unzipped";
            Directory.CreateDirectory(install + "\\Terminal");
            Directory.CreateDirectory(unzipped);
            File.WriteAllText(Path.Combine(unzipped, "old.appx"), "old");
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                foreach (string entry in new[] { "timeCard7.appxbundle", "Dependencies/x86/Microsoft.VCLibs.appx", "timeCard7.cer" })
                    using (var writer = new StreamWriter(archive.CreateEntry(entry).Open()))
                        writer.Write(entry);
            }

            // The queue of updates is read from the database; without it the task logs and ends.
            Run("UpdateT3");

            var files = Directory.GetFiles(unzipped).Select(Path.GetFileName).OrderBy(f => f).ToArray();
            Assert.Equal(new[] { "Microsoft.VCLibs.appx", "timeCard7.appxbundle", "timeCard7.cer" }, files);
        }
    }
}

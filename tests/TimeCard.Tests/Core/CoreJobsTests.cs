/*
 * Checks three rules that background jobs depend on. A scheduled task must be re-creatable from
 * its stored type name. An update script's version must come from its resource name. Emptying a
 * backup folder must leave the folder itself in place.
 */
using System;
using System.IO;
using Brabenia.TimeCard.DatabaseUpdate;
using CommonDBMgr;
using TcCore.TaskScheduler;
using Xunit;

namespace Brabenia.TimeCard.Tests.Core
{
    /// <summary>
    /// The rules the agent's scheduler, the database update and the backup restore rest on.
    /// </summary>
    public class CoreJobsTests
    {
        /// <summary>
        /// The subclass sets the inherited name field in its parameterless constructor.
        /// Activator.CreateInstance needs that constructor to rebuild the task.
        /// </summary>
        public class NamedTask : TimeCardScheduledTask
        {
            public NamedTask() { name = "Datenbanksicherung"; }
        }

        [Fact]
        public void AScheduledTaskIsFoundAgainByTheTypeNameItIsStoredUnder()
        {
            var task = new NamedTask();
            Assert.Equal("Datenbanksicherung", task.Name);
            // The scheduler stores GetTaskName in tblSCHEDULED_SYS_TASK and creates the task from it.
            var again = (TimeCardScheduledTask)Activator.CreateInstance(Type.GetType(task.GetTaskName));
            Assert.IsType<NamedTask>(again);
            // A task rebuilt from its name carries no execution state over from the first
            // instance.
            Assert.Null(again.OldLastExecution);
        }

        [Fact]
        public void UpdateScriptsAreVersionedByTheirResourceName()
        {
            var updater = TCGenerateUpdateSkripts.Instance();
            // Instance returns the same object on every call.
            Assert.Same(updater, TCGenerateUpdateSkripts.Instance());
            // The version is the dotted segment after the Update_ or PostUpdate_ prefix, before
            // ".sql".
            Assert.Equal("26.02.08.00", updater.GetVersionFromFile("Brabenia.TimeCard.DatabaseUpdate.Scripts.Update_26.02.08.00.sql"));
            Assert.Equal("25.03.04.00", updater.GetVersionFromFile("Brabenia.TimeCard.DatabaseUpdate.Scripts.PostUpdate_25.03.04.00.sql"));
            Assert.Equal("26.01.01.00", eAU_DatabaseUpdate.EAUGenerateUpdateSkripts.Instance().GetVersionFromFile("eAU_DatabaseUpdate.Scripts.Update_26.01.01.00.sql"));
            // A resource that is no update script is refused (the updater skips it).
            Assert.Throws<FormatException>(() => updater.GetVersionFromFile("Brabenia.TimeCard.DatabaseUpdate.Scripts.Wrapup.sql"));
        }

        [Fact]
        public void EmptyingABackupFolderKeepsTheFolder()
        {
            // A fresh GUID folder keeps runs from colliding with each other or with leftovers.
            string folder = Path.Combine(Path.GetTempPath(), "tc-backup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "TIMECARD_20260101_120000", "sub"));
            File.WriteAllText(Path.Combine(folder, "TIMECARD_20260101_120000", "TIMECARD_20260101_120000.bak"), "x");
            File.WriteAllText(Path.Combine(folder, "TIMECARD_20260101_120000", "sub", "eAU_TIMECARD_20260101_120000.bak"), "y");
            File.WriteAllText(Path.Combine(folder, "readonly.txt"), "z");
            // The read-only file checks that the deletion also removes files it cannot simply
            // overwrite.
            File.SetAttributes(Path.Combine(folder, "readonly.txt"), FileAttributes.ReadOnly);
            try
            {
                DatabaseBackup.DeleteFilesAndFoldersIn(folder);
                // The top folder survives; only its contents, including nested subfolders, are
                // removed.
                Assert.True(Directory.Exists(folder));
                Assert.Empty(Directory.GetFileSystemEntries(folder));
            }
            finally
            {
                // The folder is deleted recursively even when an assertion fails.
                Directory.Delete(folder, true);
            }
        }
    }
}

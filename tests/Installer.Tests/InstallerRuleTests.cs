using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brabenia.TimeCard.InstallerLib;
using InstallerLib;
using InstallerLib.Utils;
using Microsoft.Win32;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The installer library's rules: the order of the steps, which failures end an installation
    /// and which are counted, the exit code of the first failure, and the questions that the
    /// options answer.
    /// </summary>
    [Collection("Registry")]
    public class InstallerRuleTests
    {
        /// <summary>
        /// These are the start messages of the installer's steps, in the order Install runs them.
        /// StepsRun matches message prefixes against these strings, so a changed wording makes a
        /// step look as if it never ran.
        /// </summary>
        private static readonly string[] Steps =
        {
            "Die Voraussetzungen werden geprüft", "Die Registrierung wird geschrieben", "Die Dateien werden kopiert",
            "Der Webserver wird eingerichtet", "Der SQL Server wird eingerichtet", "Die Datenbanken werden eingerichtet",
        };

        private readonly InstallerMachine machine;

        public InstallerRuleTests(InstallerMachine machine)
        {
            this.machine = machine;
        }

        /// <summary>
        /// Subscribes to OnMessageAdded before calling Install, so the first step's message is
        /// captured too. It then blocks on the returned task and hands back the ExitResult that
        /// Install fills in.
        /// </summary>
        private static ExitResult Install(InstallerNew installer, string path, InstallOptions options, List<string> messages)
        {
            var exitResult = new ExitResult();
            installer.OnMessageAdded += (sender, e) => messages.Add(e.Message);
            installer.Install(path, options, null, exitResult).GetAwaiter().GetResult();
            return exitResult;
        }

        /// <summary>
        /// Keeps the order of Steps rather than the order of the messages, and lists a step once
        /// however many messages start with it. For example, messages for steps 1, 2 and 4 give
        /// those three, so only a result equal to Steps.Take(n) proves that steps 1 to n ran and no
        /// later one did.
        /// </summary>
        private static string[] StepsRun(List<string> messages)
        {
            return Steps.Where(step => messages.Any(m => m.StartsWith(step))).ToArray();
        }

        [Fact]
        public void FailingWebServer_IsCounted_FailingSqlServerSetup_EndsTheInstallation_TheFirstCodeStays()
        {
            string path = machine.Reset();
            // dism.exe exits with 50, so the web server step fails; setup.exe exits with 1, so the
            // SQL Server step fails as well.
            machine.SetHost("dism.exe", "echo 'Error: 0x800f080c'; exit 50");
            machine.SetSqlSetup("echo 'Error result: -2068578304'; exit 1");
            var installer = new InstallerNew();
            var messages = new List<string>();

            ExitResult result = Install(installer, path, new InstallOptions { Ignore2MonthError = true }, messages);

            // The exit code stays the web server's even though the SQL Server failure came later,
            // and both failures count in ErrorCounter. Take(5) shows the SQL Server failure
            // stopped the run before the database step.
            Assert.Equal((int)EInstallerErrorCode.IISFailed, result.exitCode);
            Assert.Equal(2, installer.ErrorCounter);
            Assert.Equal(Steps.Take(5), StepsRun(messages));
            Assert.Contains(messages, m => m.Contains("0x800f080c"));
            Assert.Contains(messages, m => m.Contains("-2068578304"));
            Assert.False(File.Exists(Path.Combine(machine.HostState, "services", "MSSQL$SQLTIMECARD")));
        }

        [Fact]
        public void InstalledSqlInstance_IsNotSetUpAgain()
        {
            string path = machine.Reset();
            machine.SetHost("dism.exe", "exit 50");
            machine.SetSqlSetup("exit 1");
            // With SQLTIMECARD listed under InstalledInstances, the SQL Server setup is skipped:
            // setup.exe's exit 1 never runs, and all six steps appear.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server")
                .SetValue("InstalledInstances", new[] { "SQLEXPRESS", "SQLTIMECARD" }, RegistryValueKind.MultiString);
            var installer = new InstallerNew();
            var messages = new List<string>();

            Install(installer, path, new InstallOptions { Ignore2MonthError = true }, messages);

            // The web server's failure and the databases' (which wait for the SQL Server stand-in).
            Assert.Equal(2, installer.ErrorCounter);
            Assert.Equal(Steps, StepsRun(messages));
            Assert.Contains(messages, m => m.Contains("Die Datenbank war bereits installiert"));
        }

        /// <summary>
        /// Without the option, the run stops at the cores check. With it, the run goes on and fails
        /// at the copy step because the setup folder is missing. With the option and a registered
        /// answer of false, it stops at the cores check again.
        /// </summary>
        [Theory]
        [InlineData(false, null, EInstallerErrorCode.NotEnoughCores)]
        [InlineData(true, null, EInstallerErrorCode.CopyFailed)]
        [InlineData(true, false, EInstallerErrorCode.NotEnoughCores)]
        public void TooFewCores_StopBeforeAnythingIsWritten_UnlessTheOptionOrTheUserSaysGoOn(bool ignore, bool? userAnswer, EInstallerErrorCode expected)
        {
            string path = machine.Reset();
            // Reset set the count to at least the minimum, so one core below it makes this the
            // only requirement that fails.
            InstallerMachine.InstallerNewProcessorCount = InstallerNew.MinimumProcessorCores - 1;
            // Past the requirements, the next failure: a setup folder that is not there.
            InstallerMachine.SetPackage(Path.Combine(machine.Root, "no-setup"));
            var installer = new InstallerNew();
            if (userAnswer.HasValue)
                installer.MessageBoxHandler.RegisterHandler(question => userAnswer.Value);

            ExitResult result = Install(installer, path, new InstallOptions { Ignore2MonthError = true, IgnoreNotEnoughCoresError = ignore }, new List<string>());

            Assert.Equal((int)expected, result.exitCode);
            // InstallPath is written only once the run gets past the requirements, so it is absent
            // exactly when the cores check ended the run.
            Assert.Equal(expected != EInstallerErrorCode.NotEnoughCores, InstallerMachine.ReadSetting("InstallPath") != null);
        }

        [Theory]
        [InlineData("2026-04-08", false)]
        [InlineData("2026-04-09", true)]
        public void Installer_IsOutdatedTwoMonthsAfterTheReleaseInItsVersion(string today, bool outdated)
        {
            // Version 26.02.08: released on 8 February 2026.
            Assert.Equal("26.02.08.00", TcCore.utils.Versioning.Version);
            // IsInstallerOutdated compares the given day with the release day the version string
            // carries, and the two inline days sit on either side of the two-month limit.
            Assert.Equal(outdated, InstallerNew.IsInstallerOutdated(DateTime.Parse(today)));
        }

        [Fact]
        public void Update_WithAutomaticBackup_EndsWhenTheBackupFails_BeforeAnyFileIsReplaced()
        {
            string path = machine.Reset();
            // A registered earlier version makes this run an update, and with
            // ContinueWithoutAutomaticBackup false a failed backup ends it.
            var timeCard = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Northwind Systems\timeCard");
            timeCard.SetValue("InstallPath", path);
            timeCard.SetValue("Version", "26.01.20.00");
            var messages = new List<string>();

            ExitResult result = Install(new InstallerNew(), path, new InstallOptions { IsUpdate = true, Ignore2MonthError = true, ContinueWithoutAutomaticBackup = false }, messages);

            Assert.Equal((int)EInstallerErrorCode.BackupFailed, result.exitCode);
            // Only the requirements and registry steps ran, and readme.txt from the setup folder
            // was never copied into the install path.
            Assert.Equal(Steps.Take(2), StepsRun(messages));
            Assert.False(File.Exists(Path.Combine(path, "readme.txt")));
        }

        [Fact]
        public void Uninstall_DeletesNoFolderThatIsNotAnAbsolutePath()
        {
            machine.Reset();
            // Given a relative InstallPath, the uninstall reports UninstallFailed instead of
            // deleting that folder.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Northwind Systems\timeCard").SetValue("InstallPath", "timecard");
            var exitResult = new ExitResult();

            new InstallerNew().Uninstall(new UninstallOptions { KillProcesses = false }, exitResult).GetAwaiter().GetResult();

            Assert.Equal((int)EInstallerErrorCode.UninstallFailed, exitResult.exitCode);
        }
    }
}

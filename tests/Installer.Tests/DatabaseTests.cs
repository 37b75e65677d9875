using System;
using System.IO;
using System.Reflection;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.TcDbMgr;
using Microsoft.Win32;
using TimeCard.Tests.Shared;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The SilentInstaller with a SQL Server that answers (InstallerMachine.Sql), as the README's
    /// commands run it: the settings point at the SQL Server stand-in, with sa's password as AppId.
    /// </summary>
    [Collection("Registry")]
    public class DatabaseTests
    {
        private readonly InstallerMachine machine;
        private readonly TimeCardSqlServer sql;

        public DatabaseTests(InstallerMachine machine)
        {
            this.machine = machine;
            if (TimeCardSqlServer.Unavailable != null)
                return;
            sql = machine.Sql;
            sql.Check();
        }

        /// <summary>
        /// A machine without timeCard whose registry points the installer at the stand-in, with sa's
        /// password as AppId; the setup folder holds the stand-in package (stubs/InstallerHosts/package)
        /// and the demo data files that the programs' build puts beside them (demo, holidays).
        /// </summary>
        private string Reset()
        {
            string path = machine.Reset();
            string package = Path.Combine(machine.HostStandIns, "package");
            string built = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            foreach (string file in Directory.GetFiles(package, "*", SearchOption.AllDirectories))
                Copy(package, file);
            foreach (string folder in new[] { "demo", "holidays" })
                foreach (string file in Directory.GetFiles(Path.Combine(built, folder)))
                    Copy(built, file);
            var config = new ApplicationProperties();
            config.Add(Settings.SQLPort, sql.Port.ToString());
            config.Add(SecretSettings.AppId, sql.SaPassword);
            return path;
        }

        private void Copy(string folder, string file)
        {
            string copy = Path.Combine(machine.SetupFolder, file.Substring(folder.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy, true);
        }

        [DatabaseFact]
        public void DemoButton_OnTheInstalledDatabases_ResetsThemAndFillsTheDemoData()
        {
            // A server without the databases: the install creates them.
            string path = Reset();
            sql.Query("postgres", "DROP DATABASE IF EXISTS timecard WITH (FORCE)");
            sql.Query("postgres", "DROP DATABASE IF EXISTS eau_timecard WITH (FORCE)");
            Assert.Equal(0, SilentInstallerTests.Run(out _, "install", "-path", path, "-ignore-2-month-error"));
            // The update scripts gave every login of the create script a new password, ReportUser's last.
            Assert.NotNull(InstallerMachine.ReadSetting("PGTC_Report_UserUserPassword"));

            // The settings page's demo button (009): the databases anew, then the demo data from the installed files.
            Assert.True(DemoDbUtils.ResetDB());
            Assert.True(DemoDbUtils.SetupDemoMiddleEarth());

            Assert.Equal(7L, sql.Scalar("timecard", "SELECT count(*) FROM tblGROUP WHERE Department"));
            Assert.Equal(16L, sql.Scalar("timecard", "SELECT count(*) FROM tblHOLIDAY"));
            // the ten persons of demo\musterdaten.csv beside TcAdmin; no licence verifies, so nobody records time and no bookings are made
            Assert.Equal(10L, sql.Scalar("timecard", "SELECT count(*) FROM tblPERSON WHERE PersonalNo IS NOT NULL"));
            Assert.Equal(5L, sql.Scalar("timecard", "SELECT count(*) FROM tblPROJECT"));
            Assert.Equal(0L, sql.Scalar("timecard", "SELECT count(*) FROM tblBOOKING"));
        }

        [DatabaseFact]
        public void InstallWithoutOverride_UpdatesBothDatabasesAndStoresTheirVersions_EndsWith0()
        {
            // The databases of an earlier installation, with no version stored yet.
            Assert.Equal(0, SilentInstallerTests.Run(out _, "install", "-path", Reset(), "-ignore-2-month-error"));
            string path = Reset();
            sql.Query("timecard", "DELETE FROM tblsettings WHERE key = @key", ("key", "timecard.database.version"));
            sql.Query("eau_timecard", "DELETE FROM tblconfiguration WHERE key = @key", ("key", "eau.database.version"));

            int code = SilentInstallerTests.Run(out string output, "install", "-path", path, "-ignore-2-month-error", "-no-db-override");

            Assert.True(code == 0, output);
            Assert.Equal(TcCore.utils.Versioning.Version, sql.Scalar("timecard", "SELECT stringvalue FROM tblsettings WHERE key = @key", ("key", "timecard.database.version")));
            Assert.Equal(eAU_Manager.core.Versioning.Version, sql.Scalar("eau_timecard", "SELECT stringvalue FROM tblconfiguration WHERE key = @key", ("key", "eau.database.version")));
            Assert.Equal(TcCore.utils.Versioning.Version, InstallerMachine.ReadSetting("Version"));
            Assert.Equal(eAU_Manager.core.Versioning.Version, InstallerMachine.ReadSetting("Version_eAU"));
            Assert.Equal("1", InstallerMachine.ReadSetting("InstallState"));
            // The update scripts log in as sa, the administrator of a typical installation.
            Assert.Equal("sa", InstallerMachine.ReadSetting("Username"));
        }

        /// <summary>018's updater with an update script of its own (Scripts/Update_99.00.00.00.sql), which fails.</summary>
        private sealed class FailingUpdate : GenerateUpdateSkripts
        {
            public override string GetPartialFullname() => "Installer.Tests.Scripts.";
            public override Assembly GetAssembly() => typeof(FailingUpdate).Assembly;
            public override string GetVersionFromFile(string file) => file.Substring(file.LastIndexOf('_') + 1).Replace(".sql", "");
        }

        [DatabaseFact]
        public void AFailingUpdateScript_IsReportedWithItsOwnError()
        {
            Reset();
            // The update scripts' server and login, as the installer writes them (on master, which every server has).
            var config = new ApplicationProperties();
            config.Add(Settings.Hostname, "127.0.0.1");
            config.Add(Settings.Instance, "SQLTIMECARD," + sql.Port);
            config.Add(Settings.Database, "master");
            config.Add(Settings.Username, "sa");
            config.Add(SecretSettings.Password, sql.SaPassword);

            Exception e = Assert.ThrowsAny<Exception>(() => new FailingUpdate().StartUpdate("26.02.08.00", "99.00.00.00"));

            // The script's own error, followed by the server's error log.
            Assert.Contains("Invalid object name 'dbo.tblupdate_not_there'.", e.Message);
        }

        [DatabaseFact]
        public void UninstallRemoveDb_WithTheServerReachable_RemovesTheInstallation_EndsWith0()
        {
            string path = Reset();
            Assert.Equal(0, SilentInstallerTests.Run(out _, "install", "-path", path, "-ignore-2-month-error"));

            int code = SilentInstallerTests.Run(out string output, "uninstall", "-remove-db");

            // The drops reach the server: both databases are gone afterwards.
            Assert.True(code == 0, output);
            Assert.Contains("Die Datenbanken werden gelöscht", output);
            Assert.Null(sql.Scalar("postgres", "SELECT 1 FROM pg_database WHERE datname IN ('timecard', 'eau_timecard')"));
            Assert.False(Directory.Exists(path));
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Northwind Systems\timeCard"));
        }
    }

    /// <summary>A fact that needs the run's databases; skipped with the reason when they can't be had.</summary>
    public sealed class DatabaseFactAttribute : FactAttribute
    {
        public DatabaseFactAttribute()
        {
            if (TimeCardSqlServer.Unavailable != null)
                Skip = TimeCardSqlServer.Unavailable;
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using InstallerLib;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The SilentInstaller as its command line runs it: Program.Main with the arguments.
    /// </summary>
    [Collection("Registry")]
    public class SilentInstallerTests
    {
        private readonly InstallerMachine machine;

        public SilentInstallerTests(InstallerMachine machine)
        {
            this.machine = machine;
        }

        /// <summary>
        /// Loads the assembly by name, so it must be resolvable from the tests' output folder.
        /// Console.Out is swapped for a StringWriter and restored in finally, so output is set and
        /// the console restored even when Main throws. Such an exception arrives wrapped in a
        /// TargetInvocationException.
        /// </summary>
        internal static int Run(out string output, params string[] args)
        {
            MethodInfo main = Assembly.Load("SilentInstaller").GetType("SilentInstaller.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            TextWriter console = Console.Out;
            var captured = new StringWriter();
            Console.SetOut(captured);
            try
            {
                return (int)main.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
                output = captured.ToString();
            }
        }

        [Fact]
        public void Install_SetsUpFilesRegistryWebServerAndSqlServer()
        {
            string path = machine.Reset();

            // -ignore-2-month-error keeps the installer's age check from ending the run, whatever
            // day the tests run on.
            int code = Run(out string output, "install", "-path", path, "-ignore-2-month-error");

            // No SQL Server answers: the run ends at the databases, with every step before it done.
            Assert.Equal((int)EInstallerErrorCode.DatabaseFailed, code);
            Assert.True(File.Exists(Path.Combine(path, "readme.txt")));
            Assert.Equal(path, InstallerMachine.ReadSetting("InstallPath"));
            Assert.Equal(path, InstallerMachine.ReadSetting("AppDirectory"));
            // The uninstall entry's command is the install path and Installer.exe joined with a
            // backslash and quoted.
            Assert.Equal("\"" + path + "\\Installer.exe\"", Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\timeCard 10").GetValue("UninstallString"));

            XDocument iis = XDocument.Load(Path.Combine(machine.IisConfigDir, "applicationHost.config"));
            // Sites are keyed by name, so ToDictionary throws if the configuration holds two sites
            // with the same name.
            var sites = iis.Descendants("site").ToDictionary(s => (string)s.Attribute("name"));
            Assert.Equal(new[] { "WebTerminal", "TerminalServer", "eAUtimeCard", "WebTerminalLoginWinAuth", "WebTerminalEntraLogin" }, sites.Keys);
            Assert.Equal(Path.Combine(path, "eAU_timeCard"), (string)sites["eAUtimeCard"].Descendants("virtualDirectory").Single().Attribute("physicalPath"));
            Assert.Equal("*:8001:*", (string)sites["TerminalServer"].Descendants("binding").Single().Attribute("bindingInformation"));
            // The WebTerminal and TerminalServer bindings must carry different certificate hashes.
            Assert.NotEqual((string)sites["WebTerminal"].Descendants("binding").Single().Attribute("certificateHash"),
                (string)sites["TerminalServer"].Descendants("binding").Single().Attribute("certificateHash"));
            Assert.Equal("LocalSystem", (string)iis.Descendants("add").Single(a => (string)a.Attribute("name") == "timeCard10appPool").Element("processModel").Attribute("identityType"));
            Assert.Contains("IIS-WebServerRole", File.ReadAllLines(Path.Combine(machine.HostState, "features")));

            // The instance was set up and started, and the update scripts log in to it.
            Assert.Equal("RUNNING", File.ReadAllText(Path.Combine(machine.HostState, "services", "MSSQL$SQLTIMECARD")).Trim());
            Assert.Equal("127.0.0.1", InstallerMachine.ReadSetting("Hostname"));
            // The Instance setting joins the instance name and the port of the fixture's closed
            // listener with a comma.
            Assert.Equal("SQLTIMECARD," + machine.NoSqlServerPort, InstallerMachine.ReadSetting("Instance"));
            Assert.Equal("sa", InstallerMachine.ReadSetting("Username"));
        }

        [Fact]
        public void Uninstall_RemovesFolderWebSitesAndRegistry()
        {
            string path = machine.Reset();
            Assert.Equal((int)EInstallerErrorCode.DatabaseFailed, Run(out _, "install", "-path", path, "-ignore-2-month-error"));
            File.WriteAllText(Path.Combine(machine.HostState, "services", "timeCard 10 Agent"), "RUNNING");

            int code = Run(out string output, "uninstall");

            Assert.Equal(0, code);
            Assert.False(Directory.Exists(path));
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Northwind Systems\timeCard"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\timeCard 10"));
            XDocument iis = XDocument.Load(Path.Combine(machine.IisConfigDir, "applicationHost.config"));
            // The sites and every application pool entry are removed from the IIS configuration.
            Assert.Empty(iis.Descendants("site"));
            Assert.Empty(iis.Descendants("applicationPools").Elements());
            Assert.Equal("STOPPED", File.ReadAllText(Path.Combine(machine.HostState, "services", "timeCard 10 Agent")).Trim());
        }

        [Fact]
        public void UninstallTwice_TheSecondRunFindsNothingLeftAndEndsWith0()
        {
            string path = machine.Reset();
            Assert.Equal((int)EInstallerErrorCode.DatabaseFailed, Run(out _, "install", "-path", path, "-ignore-2-month-error"));
            Assert.Equal(0, Run(out _, "uninstall"));

            // The second run finds neither registry keys nor the folder and still returns 0.
            // output is passed as the assertion message so a failure shows what the run printed.
            int code = Run(out string output, "uninstall");

            Assert.True(code == 0, output);
        }

        /// <summary>
        /// The first case passes no arguments at all. Each case starts on a reset machine, and
        /// InstallPath staying unset shows the run stopped before writing any settings.
        /// </summary>
        [Theory]
        [InlineData(EInstallerErrorCode.InternalError)]
        [InlineData(EInstallerErrorCode.InvalidArguments, "remove")]
        [InlineData(EInstallerErrorCode.InvalidArguments, "install", "-bogus")]
        [InlineData(EInstallerErrorCode.InvalidArguments, "install", "-path", "relative/folder")]
        [InlineData(EInstallerErrorCode.InvalidArguments, "install", "-path")]
        [InlineData(EInstallerErrorCode.InvalidArguments, "install", "-log-level", "VERBOSE")]
        [InlineData(EInstallerErrorCode.InvalidArguments, "install", "-tcp-number", "TC12345")]
        [InlineData(EInstallerErrorCode.InvalidArguments, "uninstall", "-log-level")]
        [InlineData(EInstallerErrorCode.InvalidArguments, "uninstall", "-path", "/tmp")]
        public void BadArguments_EndWithTheirCodeAndChangeNothing(EInstallerErrorCode expected, params string[] args)
        {
            machine.Reset();

            int code = Run(out string output, args);

            Assert.Equal((int)expected, code);
            Assert.Contains("Error code: " + (int)expected, output);
            Assert.Null(InstallerMachine.ReadSetting("InstallPath"));
        }

        [Fact]
        public void DebugPrintParams_PrintsTheParsedOptionsAndInstallsNothing()
        {
            string path = machine.Reset();

            // A blank argument ends the flags: the unknown flag after it is not read.
            int code = Run(out string output, "install", "-no-db-override", "-add-auto-backup", "-ignore-cores-requirement", "-path", path,
                "-ignore-2-month-error", "-tcp-number", "tcp1234", "-log-level", "trace", "-debug-print-params", " ", "-bogus");

            Assert.Equal(0, code);
            Assert.Contains("instalation path " + path, output);
            // The JSON is the only output line starting with a brace; Single throws if there is
            // none or more than one.
            JObject options = JObject.Parse(output.Split('\n').Single(l => l.StartsWith("{")));
            // -no-db-override clears OverrideExistingDB and -add-auto-backup clears
            // ContinueWithoutAutomaticBackup. IsTypicalInstall stays true because
            // -not-typical-install was not given.
            Assert.False((bool)options["OverrideExistingDB"]);
            Assert.False((bool)options["ContinueWithoutAutomaticBackup"]);
            Assert.True((bool)options["IgnoreNotEnoughCoresError"]);
            Assert.True((bool)options["Ignore2MonthError"]);
            Assert.True((bool)options["IsTypicalInstall"]);
            Assert.False((bool)options["IsUpdate"]);
            // Lower-case tcp1234 is accepted and kept as given, while TC12345 in the bad-arguments
            // cases ends with InvalidArguments.
            Assert.Equal("tcp1234", (string)options["TCPNumber"]);
            Assert.False(Directory.Exists(path));

            // Uninstall prints its own options: -not-typical-install, -dont-kill and -remove-db
            // set IsTypicalInstall false, KillProcesses false and RemoveDB true.
            code = Run(out output, "uninstall", "-not-typical-install", "-dont-kill", "-remove-db", "-debug-print-params");

            Assert.Equal(0, code);
            options = JObject.Parse(output.Split('\n').Single(l => l.StartsWith("{")));
            Assert.False((bool)options["IsTypicalInstall"]);
            Assert.False((bool)options["KillProcesses"]);
            Assert.True((bool)options["RemoveDB"]);
            Assert.Null(InstallerMachine.ReadSetting("InstallPath"));
        }

        [Theory]
        [InlineData(null, false)]
        [InlineData("10.0.0.0", false)]
        [InlineData("26.02.08.00", true)]
        public void IsUpdate_WhenTheRegistryHoldsAVersionAbove10(string version, bool expected)
        {
            machine.Reset();
            var timeCard = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Northwind Systems\timeCard");
            timeCard.SetValue("InstallPath", "/opt/timecard");
            if (version != null)
                timeCard.SetValue("Version", version);

            Assert.Equal(expected, Brabenia.TimeCard.InstallerLib.InstallerNew.IsUpdate());
        }
    }
}

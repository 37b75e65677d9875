using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.InstallerLib;
using Microsoft.Win32;
using TimeCard.Tests.Shared;
using Xunit;

namespace Installer.Tests
{
    [CollectionDefinition("Registry")]
    public class RegistryCollection : ICollectionFixture<InstallerMachine>
    {
    }

    /// <summary>
    /// The machine the installer works on in these tests: Mono's registry, the IIS configuration and
    /// the host stand-ins' state (sc.exe, dism.exe, SQL Server setup.exe of stubs/InstallerHosts, on
    /// the PATH) in a temporary folder; the SQL Server is 127.0.0.1 on a port that closes every
    /// connection, so the database steps fail at once; the database tests point it at Sql.
    /// </summary>
    public sealed class InstallerMachine : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "installer-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string HostStandIns;
        public string IisConfigDir => Path.Combine(Root, "iis");
        public string HostState => Path.Combine(Root, "hosts");

        private readonly string path;
        private readonly TcpListener noSqlServer;
        private readonly Lazy<TimeCardSqlServer> sql = new Lazy<TimeCardSqlServer>(() => new TimeCardSqlServer(demo: false));
        private readonly HashSet<string> certificatesBefore;
        /// <summary>Where Mono keeps the LocalMachine store "Webhosting" (and whether it was there before).</summary>
        private readonly string storeFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ".mono", "certs", "Webhosting");
        private readonly bool storeFolderExisted;

        public InstallerMachine()
        {
            // Before anything reads the registry: Mono keeps the machine's registry where this points.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("IIS_CONFIG_DIR", IisConfigDir);
            Environment.SetEnvironmentVariable("INSTALLER_HOSTS_STATE", HostState);
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
            // The tests delete timeCard's keys: make sure they are those of the temporary registry.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\InstallerTests").Close();
            if (!Directory.Exists(Path.Combine(Root, "registry", "LocalMachine", "software", "installertests")))
                throw new InvalidOperationException("Mono does not keep the registry in MONO_REGISTRY_PATH; the installer tests would change this machine's registry.");

            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (dir != null && !Directory.Exists(Path.Combine(dir, "stubs", "InstallerHosts")))
                dir = Path.GetDirectoryName(dir);
            HostStandIns = Path.Combine(dir, "stubs", "InstallerHosts");
            path = HostStandIns + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");

            noSqlServer = new TcpListener(IPAddress.Loopback, 0);
            noSqlServer.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                        noSqlServer.AcceptTcpClient().Close();
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();

            storeFolderExisted = Directory.Exists(storeFolder);
            certificatesBefore = new HashSet<string>(Certificates().Select(c => c.Thumbprint));
        }

        public int NoSqlServerPort => ((IPEndPoint)noSqlServer.LocalEndpoint).Port;

        /// <summary>
        /// The SQL Server that answers, started when a test first asks for it: the SQL Server stand-in
        /// over the databases and the login sa that stubs/SqlServer/databases/create.sh makes (tests/Shared).
        /// </summary>
        public TimeCardSqlServer Sql => sql.Value;

        /// <summary>
        /// A machine without timeCard: no settings but the SQL Server's, no IIS configuration, no
        /// stand-in state, a setup folder holding the SQL Server setup stand-in.
        /// </summary>
        public string Reset()
        {
            Environment.SetEnvironmentVariable("PATH", path);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Northwind Systems", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft", false);
            foreach (string folder in new[] { IisConfigDir, HostState, Path.Combine(Root, "setup"), Path.Combine(Root, "timecard") })
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
                else if (File.Exists(folder))
                    File.Delete(folder);
            }

            var config = new ApplicationProperties();
            config.Add(Settings.SQLHost, "127.0.0.1");
            config.Add(Settings.SQLPort, NoSqlServerPort.ToString());
            config.Add(Settings.BackupPath, Path.Combine(Root, "backup"));

            string setup = Path.Combine(Root, "setup");
            Directory.CreateDirectory(Path.Combine(setup, "Database"));
            File.Copy(Path.Combine(HostStandIns, "package", "Database", "setup.exe"), Path.Combine(setup, "Database", "setup.exe"));
            File.WriteAllText(Path.Combine(setup, "readme.txt"), "timeCard");
            SetPackage(setup);
            InstallerNewProcessorCount = Environment.ProcessorCount < InstallerNew.MinimumProcessorCores ? InstallerNew.MinimumProcessorCores : Environment.ProcessorCount;
            return Path.Combine(Root, "timecard");
        }

        public string SetupFolder => Path.Combine(Root, "setup");

        /// <summary>Replaces the setup folder's SQL Server setup with a script.</summary>
        public void SetSqlSetup(string script)
        {
            WriteScript(Path.Combine(SetupFolder, "Database", "setup.exe"), script);
        }

        /// <summary>Puts a script of that name before the stand-ins on the PATH (until the next Reset).</summary>
        public void SetHost(string name, string script)
        {
            string folder = Path.Combine(Root, "hosts-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            WriteScript(Path.Combine(folder, name), script);
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        private static void WriteScript(string file, string script)
        {
            File.WriteAllText(file, "#!/bin/sh\n" + script + "\n");
            using (var chmod = System.Diagnostics.Process.Start("chmod", "+x \"" + file + "\""))
                chmod.WaitForExit();
        }

        public static void SetPackage(string folder)
        {
            InstallerNew.PackagePath = folder;
        }

        public static int InstallerNewProcessorCount
        {
            set { InstallerNew.ProcessorCount = value; }
        }

        public static string ReadSetting(string name)
        {
            return RegistryUtils.ReadString(name);
        }

        private static IEnumerable<X509Certificate2> Certificates()
        {
            var store = new X509Store("Webhosting", StoreLocation.LocalMachine);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                return store.Certificates.Cast<X509Certificate2>().ToList();
            }
            catch (Exception)
            {
                return Enumerable.Empty<X509Certificate2>();
            }
            finally
            {
                store.Close();
            }
        }

        public void Dispose()
        {
            noSqlServer.Stop();
            if (sql.IsValueCreated)
                sql.Value.Dispose();
            // The certificates the installations made go again (Mono keeps LocalMachine's stores machine-wide).
            var store = new X509Store("Webhosting", StoreLocation.LocalMachine);
            try
            {
                store.Open(OpenFlags.ReadWrite);
                foreach (X509Certificate2 certificate in store.Certificates.Cast<X509Certificate2>().Where(c => !certificatesBefore.Contains(c.Thumbprint)).ToList())
                    store.Remove(certificate);
            }
            catch (Exception)
            {
            }
            finally
            {
                store.Close();
            }
            try
            {
                if (!storeFolderExisted && Directory.Exists(storeFolder) && !Directory.EnumerateFileSystemEntries(storeFolder).Any())
                    Directory.Delete(storeFolder);
                Directory.Delete(Root, true);
            }
            catch (Exception)
            {
            }
        }
    }
}

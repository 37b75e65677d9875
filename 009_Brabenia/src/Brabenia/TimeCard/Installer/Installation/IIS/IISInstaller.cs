using Installer;
using Microsoft.Web.Administration;
using Newtonsoft.Json;
using NLog;
using Pluralsight.Crypto;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Installer.Sys;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Xml;
using Registry = Microsoft.Win32.Registry;

namespace Brabenia.TimeCard.Installer.Installation.IIS
{
    public partial class IISInstaller
    {
        /// <summary>
        /// Root folder passed to Start and kept for the rest of the installer; the other methods
        /// here read the install path from MainWindow.Config instead.
        /// </summary>
        private static string InstallPath;
        // Certificate used for TimeCard
        public static byte[] cerhashWebTerminal = null;
        /// <summary>
        /// Certificate hashes read from the two bundled .pfx files in InstallCertificates; both
        /// stay null until that method has run.
        /// </summary>
        public static byte[] cerhashTerminalserver = null;
        /// <summary>
        /// Certificates found in or created for the machine by CertificateUtil under their fixed
        /// names, filled by InstallCertificates and shared by the static members of this partial
        /// class.
        /// </summary>
        static X509Certificate WebterminalCert = null;
        static X509Certificate TerminalServerCert = null;

        /// <summary>
        /// Class logger used by DeleteApplications to record sites that could not be removed.
        /// </summary>
        static ILogger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Returns an empty string in every case, whether dism succeeds or not; failures only reach
        /// the log, so callers have to run CheckInstallation to learn whether IIS is actually
        /// usable.
        /// </summary>
        public static async Task<string> Start(string installPath)
        {
            // Stored before any dism call, so the path is set even when the installation below
            // throws.
            InstallPath = installPath;

            //Installiere Webserver Voraussetzungen
            string iisInstallString = "/Online /Enable-Feature ";
            // Every entry is appended to iisInstallString and run as its own dism call, so one
            // feature that fails to enable does not stop the rest; names followed by /all also
            // enable their parent features.
            string[] rolesAndservices = new string[] {
                "/Featurename:IIS-WebServerRole /all",
                "/Featurename:IIS-WebServer /all",
                "/Featurename:IIS-CommonHttpFeatures",
                "/Featurename:IIS-HttpErrors",
                "/Featurename:IIS-HttpRedirect",
                "/Featurename:IIS-ApplicationDevelopment /all",
                "/Featurename:IIS-NetFxExtensibility /all",
                "/Featurename:IIS-NetFxExtensibility45 /all",
                "/Featurename:IIS-HealthAndDiagnostics",
                "/Featurename:IIS-HttpLogging",
                "/Featurename:IIS-LoggingLibraries",
                "/Featurename:IIS-RequestMonitor",
                "/Featurename:IIS-HttpTracing",
                "/Featurename:IIS-Security",
                "/Featurename:IIS-URLAuthorization",
                "/Featurename:IIS-RequestFiltering",
                "/Featurename:IIS-IPSecurity",
                "/Featurename:IIS-Performance",
                "/Featurename:IIS-HttpCompressionDynamic",
                "/Featurename:IIS-WebServerManagementTools",
                "/Featurename:IIS-ManagementScriptingTools",
                "/Featurename:IIS-IIS6ManagementCompatibility",
                "/Featurename:IIS-Metabase",
                "/Featurename:IIS-HostableWebCore",
                "/Featurename:IIS-CertProvider",
                "/Featurename:IIS-WindowsAuthentication",
                "/Featurename:IIS-DigestAuthentication /all",
                "/Featurename:IIS-ClientCertificateMappingAuthentication",
                "/Featurename:IIS-IISCertificateMappingAuthentication",
                "/Featurename:IIS-ODBCLogging",
                "/Featurename:IIS-StaticContent",
                "/Featurename:IIS-DefaultDocument",
                "/Featurename:IIS-DirectoryBrowsing",
                "/Featurename:IIS-WebDAV",
                "/Featurename:IIS-WebSockets /all",
                "/Featurename:IIS-ApplicationInit",
                "/Featurename:IIS-ASPNET /all",
                "/Featurename:IIS-ASPNET45 /all",
                "/Featurename:IIS-ASP /all",
                "/Featurename:IIS-CGI",
                "/Featurename:IIS-ISAPIExtensions",
                "/Featurename:IIS-ISAPIFilter",
                "/Featurename:IIS-ServerSideIncludes",
                "/Featurename:IIS-CustomLogging",
                "/Featurename:IIS-BasicAuthentication",
                "/Featurename:IIS-HttpCompressionStatic",
                "/Featurename:IIS-ManagementConsole",
                "/Featurename:IIS-ManagementService",
                "/Featurename:IIS-WMICompatibility",
                "/Featurename:IIS-LegacyScripts",
                "/Featurename:IIS-LegacySnapIn",
                "/Featurename:IIS-FTPServer",
                "/Featurename:IIS-FTPSvc",
                "/Featurename:IIS-FTPExtensibility",
                     };


            try
            {
                // Both argument strings carry /NoRestart, so neither dism call reboots the machine
                // in the middle of the installation.
                string IISManagementServiceParams = "/NoRestart /online /enable-feature /featurename:IIS-ManagementService /all";
                string WebServerParams = "/NoRestart /Online /Enable-Feature /FeatureName:IIS-ApplicationDevelopment /all /FeatureName:IIS-CommonHttpFeatures /FeatureName:IIS-DefaultDocument /FeatureName:IIS-ISAPIExtensions /FeatureName:IIS-ISAPIFilter /FeatureName:IIS-ManagementConsole /FeatureName:IIS-NetFxExtensibility /FeatureName:IIS-RequestFiltering /FeatureName:IIS-Security /all /FeatureName:IIS-StaticContent /FeatureName:IIS-WebServer /FeatureName:IIS-WebServerRole /FeatureName:IIS-Web-Mgmt-Console /FeatureName:IIS-HttpRedirect";

                // The management service is enabled first and on its own, and the base web server
                // features come next, before the long per-feature loop below.
                ProcessStartInfo iisServiceStart = new ProcessStartInfo("dism.exe");
                iisServiceStart.Arguments = IISManagementServiceParams;
                iisServiceStart.CreateNoWindow = true;
                iisServiceStart.RedirectStandardOutput = false;
                iisServiceStart.UseShellExecute = false;
                iisServiceStart.Verb = "runas";

                // WaitForExit blocks until dism finishes, so the calls run one after another and
                // never at the same time.
                using (Process currentProcess = new Process())
                {
                    currentProcess.StartInfo = iisServiceStart;
                    currentProcess.Start();
                    currentProcess.WaitForExit();
                }

                // This single command enables the core web server features in one dism call;
                // several of them appear again in the loop, where enabling a feature that is
                // already on repeats work but does not undo anything.
                ProcessStartInfo baseServices = new ProcessStartInfo("dism.exe");
                baseServices.Arguments = WebServerParams;
                baseServices.CreateNoWindow = true;
                baseServices.RedirectStandardOutput = false;
                baseServices.UseShellExecute = false;
                baseServices.Verb = "runas";

                using (Process currentProcess = new Process())
                {
                    currentProcess.StartInfo = baseServices;
                    currentProcess.Start();
                    currentProcess.WaitForExit();
                }

                // Runs once for each entry of rolesAndservices, in array order, each time with a
                // new dism process.
                foreach (string feaureService in rolesAndservices)
                {
                    try
                    {
                        ProcessStartInfo psiOpt = new ProcessStartInfo("dism.exe");
                        psiOpt.Arguments = iisInstallString + feaureService;
                        psiOpt.CreateNoWindow = true;
                        // Output and error are redirected only for this loop, so that each line
                        // dism writes can be forwarded to the main window's log as it arrives.
                        psiOpt.RedirectStandardOutput = true;
                        psiOpt.RedirectStandardError = true;
                        psiOpt.UseShellExecute = false;
                        psiOpt.Verb = "runas";
                        using (Process currentProcess = new Process())
                        {
                            currentProcess.StartInfo = psiOpt;
                            // The Process raises these events on a background thread, so each line
                            // is marshalled to the UI dispatcher before the window's logger is
                            // used; the final event for each stream can carry null Data, which is
                            // logged as just a line break.
                            currentProcess.OutputDataReceived += async (sender, ev) =>
                            {
                                await MainWindow.Instance.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    MainWindow.Instance.NLog.Debug(ev.Data + "\n");
                                }), System.Windows.Threading.DispatcherPriority.Render);
                            };
                            currentProcess.ErrorDataReceived += async (sender, ev) =>
                            {
                                await MainWindow.Instance.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    MainWindow.Instance.NLog.Debug(ev.Data + "\n");
                                }), System.Windows.Threading.DispatcherPriority.Render);
                            };

                            // The handlers are attached before Start, and the asynchronous reads
                            // can only begin after Start, so this order has to stay as it is.
                            currentProcess.Start();

                            currentProcess.BeginOutputReadLine();
                            currentProcess.BeginErrorReadLine();
                            // Waiting here makes sure that every line of output has been handed on
                            // before the next feature's process starts.
                            currentProcess.WaitForExit();
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure for one feature is logged here and the loop moves on to the
                        // next entry.
                        MainWindow.Instance.Log("Error installing iis with dism.exe: " + JsonConvert.SerializeObject(e), true);
                    }
                }
            }
            catch (Exception exc)
            {
                // Catches failures from the first two dism calls, such as dism.exe failing to
                // start; the per-feature failures inside the loop are caught and logged
                // separately.
                await MainWindow.Instance.Dispatcher.BeginInvoke((Action)(() =>
                {
                    MainWindow.Instance.Log(exc.ToString(), true);
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
            return "";
        }

        /// <summary>
        /// Aktiviert benötigte Windows-Features
        /// </summary>
        /// <returns>Ein Wert, welcher aussagt ob das Installieren fehlerfrei war.</returns>
        static bool PerformInstallWindowsFeature()
        {
            // The script is resolved as <install path>\InstallScripts\InstallWindowsWebserver.ps1;
            // its text output is discarded, and only the helper's success flag is returned.
            string script = Path.Combine(MainWindow.Config.Get(Settings.InstallPath) + "\\InstallScripts\\", "InstallWindowsWebserver.ps1");
            string outp = string.Empty;
            var result = ProcessAndServices.PerformPowerShellFromPath(out outp, script, String.Empty);
            return result;
        }

        /// <summary>
        /// Installiert IIS
        /// </summary>
        /// <returns>Ein Wert, welcher aussagt ob das Installieren fehlerfrei war.</returns>
        static bool PerformInstallIISWebAppDev()
        {
            // Same pattern as PerformInstallWindowsFeature, running IISWebAppDev.ps1 from the
            // InstallScripts folder and returning only the helper's result.
            string script = Path.Combine(MainWindow.Config.Get(Settings.InstallPath) + "\\InstallScripts\\", "IISWebAppDev.ps1");
            string outp = string.Empty;
            var result = ProcessAndServices.PerformPowerShellFromPath(out outp, script, String.Empty);
            return result;
        }

        /// <summary>
        /// Returns null when IIS and all five sites are present, the message for the first missing
        /// item in check order when something is absent, and the literal "Error" when any check
        /// throws.
        /// </summary>
        public static string CheckInstallation()
        {
            try
            {
                // The InetStp VersionString value is written by IIS setup, so a null value here
                // means the web server was never installed.
                var reg = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\InetStp", "VersionString", null);
                if (reg == null)
                    return "Internet informations Dienste (IIS) konnten nicht installiert werden, bitte installieren sie diese manuell";

                // The service name is compared without regard to case, so "W3SVC" and "w3svc" both
                // count as a match.
                var serviceExists = ServiceController.GetServices().Any(s => s.ServiceName.Equals("w3svc", StringComparison.InvariantCultureIgnoreCase));
                if (!serviceExists)
                    return "Internet informations Dienste (IIS) konnten nicht installiert werden, bitte installieren sie diese manuell";


                var sitesExists = false;
                var terminalInstalled = false;
                var eAutimeCardExists = false;
                var webTerminalWinLoginInstalled = false;
                var webTerminalEntraLoginInstalled = false;

                var iisSites = new DirectoryEntry(string.Format("IIS://{0}/w3svc", "localhost"));

                foreach (DirectoryEntry site in iisSites.Children)
                {
                    // Sites that have no ServerComment value are skipped, so the ToString calls
                    // below never run on null.
                    if (site.Properties["ServerComment"] == null || site.Properties["ServerComment"].Value == null)
                        continue;

                    // The ignoreCase argument is false, so the match is case-sensitive: a site
                    // named "eAUTimeCard" would not satisfy the "eAUtimeCard" check.
                    if (string.Compare(site.Properties["ServerComment"].Value.ToString(), "WebTerminal", false) == 0)
                        sitesExists = true;

                    if (string.Compare(site.Properties["ServerComment"].Value.ToString(), "TerminalServer", false) == 0)
                        terminalInstalled = true;

                    if (string.Compare(site.Properties["ServerComment"].Value.ToString(), "eAUtimeCard", false) == 0)
                        eAutimeCardExists = true;

                    if (string.Compare(site.Properties["ServerComment"].Value.ToString(), "WebTerminalLoginWinAuth", false) == 0)
                        webTerminalWinLoginInstalled = true;

                    if (string.Compare(site.Properties["ServerComment"].Value.ToString(), "WebTerminalEntraLogin", false) == 0)
                        webTerminalEntraLoginInstalled = true;
                }
                // The checks run in a fixed order and return at the first failure, so when several
                // sites are missing only the first one in this order is reported.
                if (!sitesExists)
                    return "Das WebTerminal konnte nicht Installiert werden bitte wenden Sie sich an unseren Support";

                if (!terminalInstalled)
                    return "Der Terminal Server konnte nicht installiert werden, bitte wenden Sie sich an unseren Support.";

                if (!eAutimeCardExists)
                    return "Die Webanwendung eAUTimeCard konnte nicht installiert werden, bitte wenden Sie sich an unseren Support.";

                if (!webTerminalWinLoginInstalled)
                    return "Die Webanwendung WebTerminalLoginWinAuth konnte nicht installiert werden, bitte wenden Sie sich an unseren Support.";

                if (!webTerminalEntraLoginInstalled)
                    return "Die Webanwendung WebTerminalEntraLogin konnte nicht installiert werden, bitte wenden Sie sich an unseren Support.";

                return null;
            }
            catch (Exception e)
            {
                // BeginInvoke is not awaited, so "Error" is returned at once and the log entry is
                // written later on the UI thread.
                MainWindow.Instance.Dispatcher.BeginInvoke((Action)(() =>
                {
                    MainWindow.Instance.Log("Error checking IIS-installation:\n" + JsonConvert.SerializeObject(e), true);
                }), System.Windows.Threading.DispatcherPriority.Background);
                return "Error";
            }
        }
        /// <summary>
        /// Forwards one line of a process stream to the main window's log on the UI thread; the
        /// async void signature lets it be attached directly as a DataReceived handler.
        /// </summary>
        private async static void cmd_DataReceived(object sender, DataReceivedEventArgs e)
        {
            await MainWindow.Instance.Dispatcher.BeginInvoke((Action)(() =>
            {
                MainWindow.Instance.Log(e.Data, true);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
        /// <summary>
        /// Only the terminal states Completed and Failed lead on, so the certificate and site setup
        /// runs once the script has ended, whether the script succeeded or not.
        /// </summary>
        private static void PowerShellInstance_InvocationStateChanged(object sender, PSInvocationStateChangedEventArgs e)
        {
            if (e.InvocationStateInfo.State == PSInvocationState.Completed ||
    e.InvocationStateInfo.State == PSInvocationState.Failed)
            {
                try
                {
                    // Any exception from the certificate step is swallowed, so SetupApplications
                    // still runs when a .pfx file is missing or cannot be opened.
                    InstallCertificates();
                }
                catch
                {

                }
                // TimeCard Website erstellen
                SetupApplications();
            }
        }

        /// <summary>
        /// Loads both bundled .pfx files into the machine key store with persisted, exportable
        /// keys; an unreadable file throws before any static field changes, because the hashes are
        /// assigned only after both files have loaded.
        /// </summary>
        public static void InstallCertificates()
        {
            // Certificates installieren
            X509Certificate2 cert = new X509Certificate2(MainWindow.Config.Get(Settings.InstallPath) + "\\timeCard7.pfx", "<PFX_PASSWORD_WEBTERMINAL>", X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.MachineKeySet);
            // Only the hash of this certificate is kept, and the certificate object itself is not
            // stored.
            cerhashTerminalserver = new X509Certificate2(MainWindow.Config.Get(Settings.InstallPath) + "\\timeCard6.pfx", "<PFX_PASSWORD_TERMINALSERVER>", X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.MachineKeySet).GetCertHash();
            cerhashWebTerminal = cert.GetCertHash();

            //Webterminal
            WebterminalCert = CertificateUtil.GetExistingCert(CertificateUtil.NameOfWebterminalCert);
            // An existing certificate with the web terminal name is reused; a new one is made only
            // when none is found, so running the installer again does not create duplicates.
            if (WebterminalCert is null)
            {
                WebterminalCert = CertificateUtil.MakeCert(CertificateUtil.NameOfWebterminalCert);
            }
            TerminalServerCert = CertificateUtil.GetExistingCert(CertificateUtil.NameOfTerminalCert);
            if (TerminalServerCert is null)
            {
                TerminalServerCert = CertificateUtil.MakeCert(CertificateUtil.NameOfTerminalCert);
            }
        }

        /// <summary>
        /// Builds a 2048-bit certificate with an exportable private key for the subject shown,
        /// valid from yesterday to twenty years from today; starting a day back means the
        /// certificate counts as valid as soon as it is created.
        /// </summary>
        public static X509Certificate2 CreateSelfSignedCertificate(string subjectName)
        {
            using (var crypt = new CryptContext())
            {


                // The context has to be opened before it can create a certificate, and the using
                // block releases it after the result is returned.
                crypt.Open();
                return crypt.CreateSelfSignedCertificate(
                    new SelfSignedCertProperties
                    {
                        IsPrivateKeyExportable = true
                                ,
                        KeyBitLength = 2048
                                ,
                        Name = new X500DistinguishedName("cn=timeCard 7")
                                ,
                        ValidFrom = DateTime.Today.AddDays(-1)
                                ,
                        ValidTo = DateTime.Today.AddYears(20)
                    });
            }
        }

        /// <summary>
        /// Despite the variable's name, the lookup is against the Sites collection, so the name
        /// must be a site name, not an application pool name; any error, for example when IIS
        /// configuration cannot be read, yields false.
        /// </summary>
        public static bool ApplicationExists(string name)
        {
            try
            {
                using (ServerManager serverManager = new ServerManager())
                {
                    var applicationPool = serverManager.Sites[name];
                    if (applicationPool != null)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }



        /// <summary>
        /// Each of the five sites is removed in its own try block, with its own ServerManager and
        /// its own commit, so a failure while looking up, removing or committing one site is logged
        /// as a warning and the remaining sites are still tried.
        /// </summary>
        public static void DeleteApplications()
        {
            try
            {
                using (ServerManager serverManager = new ServerManager())
                {
                    // The site indexer returns null when no site has this name, in which case the
                    // Remove call ends up in the catch below.
                    var website = serverManager.Sites["TerminalServer"];

                    serverManager.Sites.Remove(website);

                    serverManager.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "TerminalServer Dienst konnte nicht gefunden werden. Exception: " + JsonConvert.SerializeObject(ex));
            }

            try
            {
                using (ServerManager serverManager = new ServerManager())
                {
                    var website = serverManager.Sites["WebTerminal"];

                    serverManager.Sites.Remove(website);

                    serverManager.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "WebTerminal Dienst konnte nicht gefunden werden. Exception: " + JsonConvert.SerializeObject(ex));
            }

            try
            {
                using (ServerManager serverManager = new ServerManager())
                {
                    var website = serverManager.Sites["eAUtimeCard"];

                    serverManager.Sites.Remove(website);

                    serverManager.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "eAUtimeCard konnte nicht gefunden werden. Exception: " + JsonConvert.SerializeObject(ex));
            }

            try
            {
                using (ServerManager serverManager = new ServerManager())
                {
                    var website = serverManager.Sites["WebTerminalLoginWinAuth"];

                    serverManager.Sites.Remove(website);

                    serverManager.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "WebTerminalLoginWinAuth konnte nicht gefunden werden. Exception: " + JsonConvert.SerializeObject(ex));
            }

            try
            {
                using (ServerManager serverManager = new ServerManager())
                {
                    var website = serverManager.Sites["WebTerminalEntraLogin"];

                    serverManager.Sites.Remove(website);

                    serverManager.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "WebTerminalEntraLogin konnte nicht gefunden werden. Exception: " + JsonConvert.SerializeObject(ex));
            }
        }

        static void CreateAppPool(string metabasePath, string appPoolName)
        {
            Console.WriteLine("\nCreating application pool named {0}/{1}:", metabasePath, appPoolName);
            try
            {
                // Add the new application pool
                if (metabasePath.EndsWith("/W3SVC/AppPools"))
                {
                    DirectoryEntry newpool;
                    using (DirectoryEntry apppools = new DirectoryEntry(metabasePath))
                    {
                        // The new entry uses the IIsApplicationPool schema class, and
                        // CommitChanges writes it to the IIS configuration right away.
                        newpool = apppools.Children.Add(appPoolName, "IIsApplicationPool");
                        newpool.CommitChanges();
                        Console.WriteLine(" Done.");
                    }
                }
                else
                {
                    Console.WriteLine(" Failed in CreateAppPool; application pools can only be created in the */W3SVC/AppPools node.");
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("Failed in CreateAppPool with the following exception: \n" + exception.Message);
            }
        }

        /// <summary>
        /// Creates the child entry only below a site or virtual directory node, with scripts
        /// allowed and isolation value "1"; errors are written to the console and are not rethrown
        /// to the caller.
        /// </summary>
        static void CreateVDir(string metabasePath, string vDirName, string physicalPath)
        {
            Console.WriteLine("\nCreating virtual directory {0}/{1}, mapping the Root application to {2}:", metabasePath, vDirName, physicalPath);
            try
            {
                // Add the virtual directory to the start of metabasePath 
                // (/LM/W3SVC/5/)
                using (DirectoryEntry root = new DirectoryEntry(metabasePath))
                {
                    string schemaClass = root.SchemaClassName.ToString();
                    if (schemaClass.EndsWith("Server") || schemaClass.EndsWith("VirtualDir"))
                    {
                        DirectoryEntry vDir;
                        // The child class comes from the parent's class: a parent of
                        // "IIsWebServer" produces "IIsWebVirtualDir", while a parent of
                        // "IIsWebVirtualDir" is left unchanged.
                        vDir = root.Children.Add(vDirName,
                          schemaClass.Replace("Server", "VirtualDir"));
                        vDir.Properties["Path"][0] = physicalPath;
                        vDir.Properties["AccessScript"][0] = true;
                        vDir.Properties["AppFriendlyName"][0] = vDirName;
                        vDir.Properties["AppIsolated"][0] = "1";
                        vDir.Properties["AppRoot"][0] = "/LM" +
                            metabasePath.Substring(metabasePath.IndexOf("/",
                            "IIS://".Length));
                        vDir.CommitChanges();
                        Console.WriteLine(" Done.");
                    }
                    else
                    {
                        Console.WriteLine(" Failed. A virtual directory can only"
                          + " be created in a site or virtual directory node.");
                    }
                }

            }
            catch (Exception exception)
            {
                Console.WriteLine
                    ("Failed in CreateVDir with the following exception: \n"
                    + exception.Message);
            }
        }

        /// <summary>
        /// Only entries whose schema class ends in "VirtualDir" can be assigned; any other path
        /// produces a console message and no change.
        /// </summary>
        static void AssignVDirToAppPool(string metabasePath, string appPoolName)
        {
            Console.WriteLine("\nAssigning application {0} to the"
              + " application pool named {1}:", metabasePath, appPoolName);
            try
            {
                // Look for the virtual directory
                // (IIS://localhost/W3SVC/7/Root)
                using (DirectoryEntry appRoot = new DirectoryEntry(metabasePath))
                {
                    if (appRoot.SchemaClassName.ToString().EndsWith("VirtualDir"))
                    {
                        // Assign the virtual directory to the application pool.
                        object[] parameters = { 0, appPoolName, true };
                        // AppCreate3 is given the pool name with a leading 0 and a trailing true
                        // as its other two arguments, turning the directory into an application in
                        // that pool.
                        appRoot.Invoke("AppCreate3", parameters);

                        // Perform a out of process site assignment
                        // (with IIS Application Isolation).
                        appRoot.Properties["AppIsolated"][0] = "2";
                        Console.WriteLine(" Done.");
                    }
                    else
                    {
                        Console.WriteLine(" Failed in AssignVDirToAppPool; only"
                            + " virtual directories can be assigned to"
                            + " application pools");
                    }
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("Failed in AssignVDirToAppPool with the "
                    + "following exception: \n" + exception.Message);
            }
        }

        /// <summary>
        /// Copies the setting whose key is named by KeyLDAPPath into the ADConnectionString entry
        /// of WebTerminal\web.config; an empty viewSettingsKeyname, or a web.config without that
        /// entry, makes the method throw.
        /// </summary>
        public static void ConfigADConnectionStringToWebConfig()
        {
            using (ContextTIMECARD Context = new ContextTIMECARD(MainWindow.Connection,true))
            {
                var keyLDAPPath = Context.viewSettingsKeyname.FirstOrDefault().KeyLDAPPath;

                string path = Path.Combine(MainWindow.Config.Get(Settings.InstallPath), "WebTerminal");
                // A key with no matching row gives an empty string, which is still written to the
                // file below; only a row whose StringValue is null leaves web.config untouched.
                var stringValue = Context.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keyLDAPPath)) == null ? "" : Context.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keyLDAPPath)).StringValue;

                if (stringValue != null)
                {
                    XmlDocument doc2 = new XmlDocument();
                    doc2.Load(Path.Combine(path, "web.config"));

                    (((XmlNode)doc2.DocumentElement).SelectNodes("/configuration/connectionStrings/add[@name='ADConnectionString']")[0].Attributes["connectionString"]).Value = stringValue;

                    doc2.Save(Path.Combine(path, "web.config"));
                }
            }
        }

        /// <summary>
        /// Konfiguriert die CSP Parameter im web.config
        /// </summary>
        public static bool ConfigServerUrl()
        {
            // Returns true when the database holds at most one person, or when a port was stripped
            // from the stored server URL; otherwise returns false.
            var firstSetup = false;
            // Used in the policy when no domain name setting exists.
            var serverurl = @"https://localhost";
            using (ContextTIMECARD Context = new ContextTIMECARD(MainWindow.Connection,true))
            {
                firstSetup = Context.tblPERSON.Count() <= 1;
                var keyDomainName = Context.viewSettingsKeyname.FirstOrDefault().KeyDomainName;
                var serverIP = Context.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keyDomainName));

                // The key name comes from the first row of viewSettingsKeyname, and an empty view
                // makes the preceding line throw before this check is reached.
                if (serverIP != null)
                {
                    //Ermittle DomainName
                    serverurl = serverIP.StringValue;
                    // @"https://server.example:8080" ==> @"https://server.example"
                    int pos = serverurl.LastIndexOf(':');
                    if (pos > 7)
                    {
                        serverurl = serverurl.Substring(0, pos);
                        firstSetup = true;
                    }
                }

                var cspString = "default-src 'self' #SERVER_URL#; script-src 'self' 'unsafe-inline' 'unsafe-eval' cdnjs.cloudflare.com 127.0.0.1:8800 devserver.example:8801; connect-src 'self' license01.vendor.example *.datev.de support.vendor.example; img-src 'self' *.openstreetmap.de data:; style-src 'self' 'unsafe-inline';base-uri 'self';form-action 'self'";
                cspString = cspString.TrimEnd('/').Replace("#SERVER_URL#", serverurl + ":*");

                var path = Path.Combine(MainWindow.Config.Get(Settings.InstallPath), "WebTerminal");
                XmlDocument doc2 = new XmlDocument();
                // The Content-Security-Policy header entry must already exist in
                // WebTerminal\web.config; if it is missing, the indexing below fails, and the file
                // is not saved.
                doc2.Load(Path.Combine(path, "web.config"));

                ((XmlNode)doc2.DocumentElement).SelectNodes("/configuration/system.webServer/httpProtocol/customHeaders/add[@name='Content-Security-Policy']")[0].Attributes["value"].Value = cspString;

                // The file is overwritten on every call, so values entered by hand in this header
                // are replaced each time the method runs.
                doc2.Save(Path.Combine(path, "web.config"));
            }

            // The database context is disposed before the result is returned to the caller.
            return firstSetup;
        }
    }
}

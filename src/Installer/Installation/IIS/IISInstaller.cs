/*
 * Installs and configures the IIS side of the product on the local machine. Start runs dism.exe to
 * enable the IIS Windows features. InstallCertificates loads two bundled PFX files and finds or
 * creates two named certificates, keeping them in static fields that SetupApplications and
 * RepairCertOnIISCerts read, so it must run before either of them. SetupApplications creates or
 * updates one application pool and five HTTPS sites bound to those certificates, and
 * DeleteApplications removes the same five sites. CheckInstallation reports the first missing
 * piece as a German message. The two Config methods rewrite entries in the WebTerminal web.config
 * from values in the settings tables.
 */
using Installer;
using Microsoft.Web.Administration;
using Newtonsoft.Json;
using NLog;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.InstallerLib.Sys;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Xml;
using Application = Microsoft.Web.Administration.Application;

namespace Brabenia.TimeCard.Installer.Installation.IIS
{


    public class IISInstaller
    {
        /// <summary>
        /// Class-wide NLog logger used by the certificate repair and site removal methods; the
        /// other methods log through MainWindow.Instance instead.
        /// </summary>
        private static ILogger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Enables IIS through dism.exe in three stages and always returns an empty string, so
        /// callers must check the result with CheckInstallation afterwards; installPath is only
        /// stored in the static InstallPath field.
        /// </summary>
        public static async Task<string> Start(string installPath)
        {

            // Kept in a static field and not used again in this method; the Config methods work
            // from MainWindow.Config instead.
            InstallPath = installPath;

            // Shared prefix for the per-feature loop below; each entry of features is appended to
            // it to form one complete dism argument string.
            string p = "/Online /Enable-Feature ";
            // One dism call is made per entry, so a feature that fails or is unknown on this
            // Windows edition only loses that entry. Entries with /all also enable the parent
            // features they depend on.
            string[] features = {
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
                // The management service is enabled first in its own call, with /all so that its
                // parent features come along. /NoRestart suppresses any reboot prompt from dism.
                string args = "/NoRestart /online /enable-feature /featurename:IIS-ManagementService /all";

                ProcessStartInfo cmd = new ProcessStartInfo("dism.exe");
                cmd.Arguments = args;
                cmd.CreateNoWindow = true;
                // Output is not redirected here, so dism writes nowhere visible because
                // CreateNoWindow hides the console.
                cmd.RedirectStandardOutput = false;
                cmd.UseShellExecute = false;
                cmd.Verb = "runas"; // Runas admin
                using (Process process = new Process())
                {
                    process.StartInfo = cmd;
                    process.Start();
                    // WaitForExit makes this call finish before the next dism call starts, so the
                    // three stages run strictly one after another.
                    process.WaitForExit();
                }

                // Second stage enables a core set of web server features in a single call; if any
                // one of them is rejected, the per-feature loop below still retries most of them
                // one by one.
                string argsdism = "/NoRestart /Online /Enable-Feature " +
                                "/FeatureName:IIS-ApplicationDevelopment /all " +
                                "/FeatureName:IIS-CommonHttpFeatures " +
                                "/FeatureName:IIS-DefaultDocument " +
                                "/FeatureName:IIS-ISAPIExtensions " +
                                "/FeatureName:IIS-ISAPIFilter " +
                                "/FeatureName:IIS-ManagementConsole " +
                                "/FeatureName:IIS-NetFxExtensibility " +
                                "/FeatureName:IIS-RequestFiltering " +
                                "/FeatureName:IIS-Security /all " +                                
                                "/FeatureName:IIS-StaticContent " +
                                "/FeatureName:IIS-WebServer " +
                                "/FeatureName:IIS-WebServerRole " +
                                "/FeatureName:IIS-Web-Mgmt-Console " +
                                "/FeatureName:IIS-HttpRedirect"; 

                ProcessStartInfo cmddism = new ProcessStartInfo("dism.exe");
                cmddism.Arguments = argsdism;
                cmddism.CreateNoWindow = true;
                cmddism.RedirectStandardOutput = false;
                cmddism.UseShellExecute = false;
                cmddism.Verb = "runas"; // Runas admin
                using (Process process = new Process())
                {
                    process.StartInfo = cmddism;
                    process.Start();
                    process.WaitForExit();
                }


                // Each feature gets its own try block, so an exception starting one dism run is
                // logged and the loop goes on with the next entry.
                foreach (string s in features)
                {
                    try
                    {
                        ProcessStartInfo processStartInfo = new ProcessStartInfo("dism.exe");
                        processStartInfo.Arguments = p + s;
                        processStartInfo.CreateNoWindow = true;
                        // Both streams are redirected so that dism's progress and error text can
                        // be forwarded line by line to the main window log.
                        processStartInfo.RedirectStandardOutput = true;
                        processStartInfo.RedirectStandardError = true;
                        processStartInfo.UseShellExecute = false;
                        processStartInfo.Verb = "runas"; // Runas admin
                        using (Process process = new Process())
                        {
                            process.StartInfo = processStartInfo;
                            // The handler runs on a thread-pool thread, so the write is marshalled
                            // to the UI dispatcher. When the stream closes the event fires once
                            // more with null Data, which logs as an empty line.
                            process.OutputDataReceived += async (object sender, DataReceivedEventArgs ev) =>
                            {
                                await MainWindow.Instance.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    MainWindow.Instance.NLog.Debug($"{ev.Data}\n");
                                    return;
                                }), DispatcherPriority.Render);
                            };

                            process.ErrorDataReceived += async (object sender, DataReceivedEventArgs ev) =>
                            {
                                await MainWindow.Instance.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    MainWindow.Instance.NLog.Debug($"{ev.Data}\n");
                                    return;
                                }), DispatcherPriority.Render);
                            };

                            process.Start();
                            // BeginOutputReadLine and BeginErrorReadLine must follow Start, and
                            // they are what make the two handlers above fire; without them the
                            // redirected pipes would not be read.
                            process.BeginOutputReadLine();
                            process.BeginErrorReadLine();
                            process.WaitForExit();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is serialized to JSON so that the full object, including
                        // the inner exception, reaches the log.
                        MainWindow.Instance.Log("Error installing iis with dism.exe: " + JsonConvert.SerializeObject(ex), true);
                    }
                }
            }
            catch (Exception _e)
            {
                // The exception is copied to a local so the lambda passed to the dispatcher
                // captures a plain variable.
                Exception e = _e;
                // This is the only real await in the method; it waits until the UI thread has
                // written the error to the log.
                await MainWindow.Instance.Dispatcher.BeginInvoke((Action)(() =>
                {
                    MainWindow.Instance.Log(e.ToString(), true);
                    return;
                }), DispatcherPriority.Background);
            }

            return "";
        }


        /// <summary>
        /// Runs the InstallWindowsWebserver.ps1 script from the InstallScripts folder under the
        /// configured install path. The script output is discarded, and the method returns the
        /// success flag reported by the PowerShell helper.
        /// </summary>
        private static bool PerformInstallWindowsFeature()
        {
            string psFilePath = System.IO.Path.Combine(MainWindow.Config.Get(Settings.InstallPath) + @"\InstallScripts\", "InstallWindowsWebserver.ps1");
            string psOutput = string.Empty;
            return ProcessAndServices.PerformPowerShellFromPath(out psOutput, psFilePath, string.Empty);
        }

        /// <summary>
        /// Same as PerformInstallWindowsFeature but runs IISWebAppDev.ps1.
        /// </summary>
        private static bool PerformInstallIISWebAppDev()
        {
            string psFilePath = System.IO.Path.Combine(MainWindow.Config.Get(Settings.InstallPath) + @"\InstallScripts\", "IISWebAppDev.ps1");
            string psOutput = string.Empty;
            return ProcessAndServices.PerformPowerShellFromPath(out psOutput, psFilePath, string.Empty);
        }

        /// <summary>
        /// Check if IIS is installed.
        /// </summary>
        /// <returns>Errormessage or null</returns>
        public static string CheckInstallation()
        {
            // Checks run from broad to specific: IIS registry key, then the W3SVC service, then
            // the five sites. The first failed check decides the message returned.
            try
            {
                // IIS records its installed version under the InetStp key; GetValue returns null
                // when the key or the value is missing, which is treated here as IIS not being
                // installed.
                if (Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\InetStp", "VersionString", null) == null)
                {
                    return "Internet informations Dienste (IIS) konnten nicht installiert werden, bitte installieren sie diese manuell";
                }

                // The service name is compared case-insensitively, so "W3SVC" and "w3svc" both
                // count as present.
                if (!ServiceController.GetServices().Any((ServiceController s) => s.ServiceName.Equals("w3svc", StringComparison.InvariantCultureIgnoreCase)))
                {
                    return "Internet informations Dienste (IIS) konnten nicht installiert werden, bitte installieren sie diese manuell";
                }

                bool webtIsInstalled = false;
                bool termIsInstalled = false;
                bool eAUIsInstalled = false;
                bool webtWinIsInstalled = false;
                bool webtEntraLoginIsInstalled = false;

                // Enumerates the web sites through the ADSI IIS provider, which needs the IIS 6
                // metabase compatibility feature that Start enables; without it this constructor
                // or the enumeration throws and the catch below returns "Error".
                DirectoryEntry dirEntry = new DirectoryEntry($"IIS://{"localhost"}/w3svc");

                foreach (DirectoryEntry child in dirEntry.Children)
                {
                    // Sites are matched by their ServerComment, which holds the site name.
                    // Children with no ServerComment, such as non-site nodes, are skipped.
                    if (child.Properties["ServerComment"] != null && child.Properties["ServerComment"].Value != null)
                    {
                        // string.Compare here is case-sensitive, so a site named "webterminal"
                        // would not count as installed.
                        if (string.Compare(child.Properties["ServerComment"].Value.ToString(), "WebTerminal") == 0)
                        {
                            webtIsInstalled = true;
                        }

                        if (string.Compare(child.Properties["ServerComment"].Value.ToString(), "TerminalServer") == 0)
                        {
                            termIsInstalled = true;
                        }

                        if (string.Compare(child.Properties["ServerComment"].Value.ToString(), "eAUtimeCard") == 0)
                        {
                            eAUIsInstalled = true;
                        }

                        if (string.Compare(child.Properties["ServerComment"].Value.ToString(), "WebTerminalLoginWinAuth") == 0)
                        {
                            webtWinIsInstalled = true;
                        }

                        if (string.Compare(child.Properties["ServerComment"].Value.ToString(), "WebTerminalEntraLogin") == 0)
                        {
                            webtEntraLoginIsInstalled = true;
                        }
                    }
                }

                // Missing sites are reported in a fixed order, so when several are absent only the
                // first one in this chain is named.
                if (!webtIsInstalled)
                {
                    return "Das WebTerminal konnte nicht Installiert werden bitte wenden Sie sich an unseren Support";
                }
                else if (!termIsInstalled)
                {
                    return "Der Terminal Server konnte nicht installiert werden, bitte wenden Sie sich an unseren Support.";
                }
                else if (!eAUIsInstalled)
                {
                    return "Die Webanwendung eAUTimeCard konnte nicht installiert werden, bitte wenden Sie sich an unseren Support.";
                }
                else if (!webtWinIsInstalled)
                {
                    return "Die Webanwendung WebTerminalLoginWinAuth konnte nicht installiert werden, bitte wenden Sie sich an unseren Support.";
                }
                else if (!webtEntraLoginIsInstalled)
                {
                    return "Die Webanwendung WebTerminalEntraLogin konnte nicht installiert werden, bitte wenden Sie sich an unseren Support.";
                }

                // everything is fine
                return null;

            }
            catch (Exception ex)
            {
                // The log write is posted to the dispatcher without awaiting, because this method
                // is synchronous; the caller receives "Error" straight away while the message is
                // written later on the UI thread.
                MainWindow.Instance.Dispatcher.BeginInvoke((Action)(() =>
                {
                    MainWindow.Instance.Log("Error checking IIS-installation:\n" + JsonConvert.SerializeObject(ex), true);
                    return;
                }), DispatcherPriority.Background);
                return "Error";
            }
        }

        /// <summary>
        /// Forwards one line of process output to the main window log with the error flag set. The
        /// write is posted at Background priority, so it is shown after pending UI work.
        /// </summary>
        private static async void cmd_DataReceived(object sender, DataReceivedEventArgs e)
        {
            await MainWindow.Instance.Dispatcher.BeginInvoke((Action)(() =>
            {
                MainWindow.Instance.Log(e.Data, true);
                return;
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// When the PowerShell run ends, whether it completed or failed, installs the certificates
        /// and then sets up the sites. An exception from the first InstallCertificates call is
        /// swallowed here, but SetupApplications calls InstallCertificates again without a guard.
        /// </summary>
        private static void PowerShellInstance_InvocationStateChanged(object sender, System.Management.Automation.PSInvocationStateChangedEventArgs e)
        {
            if (e.InvocationStateInfo.State == System.Management.Automation.PSInvocationState.Completed
                || e.InvocationStateInfo.State == System.Management.Automation.PSInvocationState.Failed)
            {
                try
                {
                    InstallCertificates();
                }
                catch { }
                SetupApplications();
            }
        }

        /// <summary>
        /// Points the HTTPS bindings of the five product sites at the current certificates. It
        /// reads the static certificate fields and hashes, so InstallCertificates must have run in
        /// this process first; otherwise the null access is caught by the outer catch, logged at
        /// Debug level, and nothing is committed.
        /// </summary>
        public static void RepairCertOnIISCerts()
        {
            try
            {
                using (ServerManager serverManager = new ServerManager())
                {
                    foreach (Site site in from s in serverManager.Sites
                                          where s.Name == "WebTerminal" 
                                          || s.Name == "TerminalServer" 
                                          || s.Name == "eAUtimeCard" 
                                          || s.Name == "WebTerminalLoginWinAuth"
                                          || s.Name == "WebTerminalEntraLogin"
                                          select s)
                    {
                        // Bindings are only touched when both current certificates are present;
                        // sites are still started below either way.
                        if (WebterminalCert.GetCertHash() != null && TerminalServerCert.GetCertHash() != null)
                        {
                            // ToList takes a snapshot, so removing and adding bindings inside the
                            // loop does not change the collection being enumerated.
                            foreach (Binding sitebinding in site.Bindings.ToList())
                            {
                                if (sitebinding.Protocol == "https")
                                {
                                    // A binding is replaced when it has no certificate or uses one
                                    // of the four known hashes: the two bundled PFX files or the
                                    // two current certificates. A binding that carries some other
                                    // certificate is left as it is.
                                    if (sitebinding.CertificateHash == null
                                        || (sitebinding.CertificateHash != null
                                        && (
                                        sitebinding.CertificateHash.SequenceEqual(cerhashWebTerminal) 
                                        || sitebinding.CertificateHash.SequenceEqual(cerhashTerminalserver) 
                                        || sitebinding.CertificateHash.SequenceEqual(WebterminalCert.GetCertHash()) 
                                        || sitebinding.CertificateHash.SequenceEqual(TerminalServerCert.GetCertHash()))))
                                    {
                                        // The replacement copies the protocol and the
                                        // address:port:host string from the old binding, so only
                                        // the certificate and the store change.
                                        Binding newBinding = site.Bindings.CreateElement();
                                        newBinding.Protocol = sitebinding.Protocol;
                                        newBinding.BindingInformation = sitebinding.BindingInformation;

                                        // TerminalServer is the only site that gets the terminal
                                        // server certificate; the other four share the WebTerminal
                                        // certificate.
                                        if (site.Name != "TerminalServer")
                                        {
                                            newBinding.CertificateHash = WebterminalCert.GetCertHash();
                                        }
                                        else
                                        {
                                            newBinding.CertificateHash = TerminalServerCert.GetCertHash();
                                        }
                                        newBinding.CertificateStoreName = CertificateUtil.StoreName;

                                        // The old binding is removed before the new one is added;
                                        // both bindings have the same address:port:host string, so
                                        // keeping both would give the site two bindings for one
                                        // endpoint.
                                        site.Bindings.Remove(sitebinding);
                                        site.Bindings.Add(newBinding);
                                    }
                                }
                            }
                        }

                        try
                        {
                            // A site that fails to start is logged and the loop moves on to the
                            // next site.
                            site.Start();
                        }
                        catch (Exception ex)
                        {
                            Log.Fatal("Error starting application: " + JsonConvert.SerializeObject(ex));
                        }
                    }
                    // Binding changes for all matching sites are written in a single commit at the
                    // end; an exception before this point leaves every site's bindings unchanged.
                    serverManager.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                Log.Debug("Exception setting up: " + JsonConvert.SerializeObject(ex));
            }
        }

        /// <summary>
        /// Loads two bundled PFX files from the install path and records their hashes, then finds
        /// or creates the two named certificates through CertificateUtil. Nothing here catches
        /// exceptions, so a missing file or wrong password propagates to the caller.
        /// </summary>
        public static void InstallCertificates()
        {
            // MachineKeySet and PersistKeySet keep the private key in the machine key store after
            // this object is gone, so IIS can still use the key later; Exportable allows the key
            // to be exported again.
            X509Certificate2 timeCardCertFile = new X509Certificate2(MainWindow.Config.Get(Settings.InstallPath) + @"\timeCard7.pfx", "<webterminal-pfx-password>", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

            X509Certificate2 timeCardCertFileTerminalServer = new X509Certificate2(MainWindow.Config.Get(Settings.InstallPath) + @"\timeCard6.pfx", "<terminalserver-pfx-password>", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

            // These hashes identify bindings that still use a bundled certificate, so
            // RepairCertOnIISCerts can find and replace them.
            cerhashTerminalserver = timeCardCertFileTerminalServer.GetCertHash();
            cerhashWebTerminal = timeCardCertFile.GetCertHash();

            // An existing certificate is reused when one is found; a new one is only created when
            // the lookup returns null, so repeated runs do not add duplicates.
            WebterminalCert = CertificateUtil.GetExistingCert(CertificateUtil.NameOfWebterminalCert);
            if (WebterminalCert == null)
            {
                WebterminalCert = CertificateUtil.MakeCert(CertificateUtil.NameOfWebterminalCert);
            }

            TerminalServerCert = CertificateUtil.GetExistingCert(CertificateUtil.NameOfTerminalCert);
            if (TerminalServerCert == null)
            {
                TerminalServerCert = CertificateUtil.MakeCert(CertificateUtil.NameOfTerminalCert);
            }
        }

        /// <summary>
        /// Creates a certificate with a 2048-bit exportable RSA key through CryptContext. The
        /// context is opened before use and disposed when the using block ends, after the
        /// certificate has been returned.
        /// </summary>
        public static X509Certificate2 CreateSelfSignedCertificate(string subjectName)
        {
            using (Pluralsight.Crypto.CryptContext ctx = new Pluralsight.Crypto.CryptContext())
            {
                ctx.Open();
                X509Certificate2 cert = ctx.CreateSelfSignedCertificate(
                    new Pluralsight.Crypto.SelfSignedCertProperties
                    {
                        IsPrivateKeyExportable = true,
                        KeyBitLength = 2048,
                        Name = new X500DistinguishedName("cn=timeCard 7"),
                        ValidFrom = System.DateTime.Today.AddDays(-1),
                        ValidTo = System.DateTime.Today.AddYears(20),
                    });
                return cert;
            }
        }

        /// <summary>
        /// Hashes of the two bundled PFX certificates, set by InstallCertificates and compared
        /// against binding hashes in RepairCertOnIISCerts; null until that method runs.
        /// </summary>
        public static byte[] cerhashWebTerminal = null;
        public static byte[] cerhashTerminalserver = null;
        /// <summary>
        /// Current certificates for the WebTerminal-type sites and for TerminalServer, filled by
        /// InstallCertificates and used as the binding certificate when sites are created or
        /// repaired.
        /// </summary>
        private static X509Certificate WebterminalCert = null;
        private static X509Certificate TerminalServerCert = null;

        /// <summary>
        /// Despite the parameter wording, this checks for a site with this exact name. Any
        /// exception, such as IIS configuration being unreadable, is reported as "does not exist".
        /// </summary>
        public static bool ApplicationExists(string name)
        {
            try
            {
                using (ServerManager serverManager = new ServerManager())
                {
                    if (serverManager.Sites[name] != null)
                    {
                        return true;
                    }
                    else return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the shared application pool and the five sites, or moves existing sites onto
        /// that pool. Each site has its own try block, so a failure on one is logged as Fatal and
        /// the rest are still processed.
        /// </summary>
        public static void SetupApplications()
        {
            InstallCertificates();

            try
            {
                using (ServerManager serverManager = new ServerManager())
                {
                    // The flag stays true only when no pool with this exact, case-sensitive name
                    // is found, and only then is the pool added.
                    bool appPoolExists = true;
                    foreach (ApplicationPool pool in serverManager.ApplicationPools)
                    {
                        if (pool.Name.Equals("timeCard10appPool"))
                        {
                            appPoolExists = false;
                        }
                    }

                    if (appPoolExists)
                    {
                        ApplicationPool apppool = serverManager.ApplicationPools.Add("timeCard10appPool");
                        apppool.ManagedRuntimeVersion = "v4.0";
                        apppool.ManagedPipelineMode = ManagedPipelineMode.Integrated;
                        // AlwaysRunning makes IIS start the pool's worker process with the service
                        // instead of waiting for the first request.
                        apppool.StartMode = StartMode.AlwaysRunning;
                        serverManager.CommitChanges();
                    }
                }

                // A fresh ServerManager reads the configuration as committed above, so it also
                // sees a pool that was just created. If the pool still does not exist,
                // FirstOrDefault returns null and the exception lands in the catch below.
                using (ServerManager serverManager = new ServerManager())
                {
                    var apppool = serverManager.ApplicationPools.Where(p => p.Name == "timeCard10appPool").FirstOrDefault();
                    if (apppool.ProcessModel != null)
                    {
                        // The pool runs as LocalSystem; every site below is placed in this pool.
                        apppool.ProcessModel.IdentityType = (ProcessModelIdentityType.LocalSystem);
                        serverManager.CommitChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                MainWindow.Instance.NLog.Fatal(JsonConvert.SerializeObject(ex));
            }
            try {
                if (!ApplicationExists("WebTerminal"))
                {
                    using (ServerManager serverManager = new ServerManager())
                    {
                        // "*:443:*" binds all addresses on port 443 with any host name. Passing a
                        // certificate hash makes this an HTTPS binding using the WebTerminal
                        // certificate from the given store. WebterminalCert must already be set by
                        // the InstallCertificates call at the top of this method.
                        serverManager.Sites.Add("WebTerminal", "*:443:*", MainWindow.Config.Get(Settings.InstallPath) + "\\WebTerminal", WebterminalCert.GetCertHash(), CertificateUtil.StoreName, SslFlags.None).ApplicationDefaults.ApplicationPoolName = "timeCard10appPool";
                        serverManager.CommitChanges();
                    }
                }
                else
                {
                    using (ServerManager serverManager = new ServerManager())
                    {
                        // For an existing site only the pool of each application is changed;
                        // bindings and paths are kept, and certificate updates are left to
                        // RepairCertOnIISCerts.
                        foreach (Application application in serverManager.Sites["WebTerminal"].Applications)
                        {
                            application.ApplicationPoolName = "timeCard10appPool";
                        }
                        serverManager.CommitChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                MainWindow.Instance.NLog.Fatal(JsonConvert.SerializeObject(ex));
            }

            try
            {
                if (!ApplicationExists("TerminalServer"))
                {
                    using (ServerManager serverManager = new ServerManager())
                    {
                        // TerminalServer listens on port 8001 and is the only site bound with the
                        // terminal server certificate.
                        serverManager.Sites.Add("TerminalServer", "*:8001:*", MainWindow.Config.Get(Settings.InstallPath) + "\\TerminalServer", TerminalServerCert.GetCertHash(), CertificateUtil.StoreName, SslFlags.None).ApplicationDefaults.ApplicationPoolName = "timeCard10appPool";
                        serverManager.CommitChanges();
                    }
                }
                else
                {
                    using (ServerManager serverManager = new ServerManager())
                    {
                        foreach (Application application in serverManager.Sites["TerminalServer"].Applications)
                        {
                            application.ApplicationPoolName = "timeCard10appPool";
                        }
                        serverManager.CommitChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                MainWindow.Instance.NLog.Fatal(JsonConvert.SerializeObject(ex));
            }

            try
            {
                if (!ApplicationExists("eAUtimeCard"))
                {
                    using (ServerManager serverManager = new ServerManager())
                    {
                        // The site name differs from its folder name, eAU_timeCard, so the site
                        // name used by ApplicationExists and CheckInstallation and the folder on
                        // disk must be changed separately.
                        serverManager.Sites.Add("eAUtimeCard", "*:4447:*", MainWindow.Config.Get(Settings.InstallPath) + "\\eAU_timeCard", WebterminalCert.GetCertHash(), CertificateUtil.StoreName, SslFlags.None).ApplicationDefaults.ApplicationPoolName = "timeCard10appPool";
                        serverManager.CommitChanges();
                    }
                }
                else
                {
                    using (ServerManager serverManager = new ServerManager())
                    {
                        foreach (Application application in serverManager.Sites["eAUtimeCard"].Applications)
                        {
                            application.ApplicationPoolName = "timeCard10appPool";
                        }
                        serverManager.CommitChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                MainWindow.Instance.NLog.Fatal(JsonConvert.SerializeObject(ex));
            }

            try
            {
                if (!ApplicationExists("WebTerminalLoginWinAuth"))
                {
                    using (ServerManager serverManager = new ServerManager())
                    {
                        serverManager.Sites.Add("WebTerminalLoginWinAuth", "*:4448:*", MainWindow.Config.Get(Settings.InstallPath) + "\\WebTerminalLoginWinAuth", WebterminalCert.GetCertHash(), CertificateUtil.StoreName, SslFlags.None).ApplicationDefaults.ApplicationPoolName = "timeCard10appPool";
                        serverManager.CommitChanges();
                    }

                    // The authentication sections are written to applicationHost.config with a
                    // location path equal to the site name. This runs in a new ServerManager after
                    // the site commit above, and only when the site is first created; an existing
                    // site keeps its current authentication settings.
                    using (ServerManager serverManager = new ServerManager())
                    {
                        Configuration config = serverManager.GetApplicationHostConfiguration();
                        ConfigurationSection anonymousAuthenticationSection = config.GetSection("system.webServer/security/authentication/anonymousAuthentication", "WebTerminalLoginWinAuth");
                        // Anonymous access is turned off and Windows authentication on, so this
                        // site only accepts Windows-authenticated requests.
                        anonymousAuthenticationSection["enabled"] = false;

                        ConfigurationSection windowsAuthenticationSection = config.GetSection("system.webServer/security/authentication/windowsAuthentication", "WebTerminalLoginWinAuth");
                        windowsAuthenticationSection["enabled"] = true;

                        serverManager.CommitChanges();
                    }
                }
                else
                {
                    using (ServerManager serverManager = new ServerManager())
                    {
                        // Unlike the other existing sites, here only the site's application
                        // defaults get the pool name; applications that already exist keep their
                        // current pool.
                        serverManager.Sites["WebTerminalLoginWinAuth"].ApplicationDefaults.ApplicationPoolName = "timeCard10appPool";
                        serverManager.CommitChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                MainWindow.Instance.NLog.Fatal(JsonConvert.SerializeObject(ex));
            }

            try
            {
                if (!ApplicationExists("WebTerminalEntraLogin"))
                {
                    using (ServerManager serverManager = new ServerManager())
                    {
                        // Port 4449 completes the fixed set: 443, 8001, 4447, 4448 and 4449. A new
                        // site must use a port outside this set, or its binding will clash with
                        // one of these.
                        serverManager.Sites.Add("WebTerminalEntraLogin", "*:4449:*", MainWindow.Config.Get(Settings.InstallPath) + "\\WebTerminalEntraLogin", WebterminalCert.GetCertHash(), CertificateUtil.StoreName, SslFlags.None).ApplicationDefaults.ApplicationPoolName = "timeCard10appPool";
                        serverManager.CommitChanges();
                    }
                }
                else
                {
                    using (ServerManager serverManager = new ServerManager())
                    {
                        foreach (Application application in serverManager.Sites["WebTerminalEntraLogin"].Applications)
                        {
                            application.ApplicationPoolName = "timeCard10appPool";
                        }
                        serverManager.CommitChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                MainWindow.Instance.NLog.Fatal(JsonConvert.SerializeObject(ex));
            }
        }

        /// <summary>
        /// Removes the five product sites, each in its own ServerManager and try block. Any
        /// exception, for example when a site is not present, is logged as a warning and the next
        /// removal still runs. App pools are not removed.
        /// </summary>
        public static void DeleteApplications()
        {
            try
            {
                using (ServerManager serverManager = new ServerManager())
                {
                    Site site = serverManager.Sites["TerminalServer"];
                    serverManager.Sites.Remove(site);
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
                    Site site = serverManager.Sites["WebTerminal"];
                    serverManager.Sites.Remove(site);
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
                    Site site = serverManager.Sites["eAUtimeCard"];
                    serverManager.Sites.Remove(site);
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
                    Site site = serverManager.Sites["WebTerminalLoginWinAuth"];
                    serverManager.Sites.Remove(site);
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
                    Site site = serverManager.Sites["WebTerminalEntraLogin"];
                    serverManager.Sites.Remove(site);
                    serverManager.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "WebTerminalEntraLogin konnte nicht gefunden werden. Exception: " + JsonConvert.SerializeObject(ex));
            }


        }


        /// <summary>
        /// Creates an application pool within the metabase.
        /// </summary>
        /// <param name="metabasePath">The path to the metabase in which the app pool should be created.</param>
        /// <param name="appPoolName">The name that should be given to the new application pool.</param>
        private static void CreateAppPool(string metabasePath, string appPoolName)
        {
            // Works through the IIS 6 metabase over ADSI, not ServerManager. Results and errors
            // are written only to the console; nothing is thrown back to the caller.
            Console.WriteLine("\nCreating application pool named {0}/{1}:", metabasePath, appPoolName);
            try
            {
                // The suffix test is case-sensitive, so a path ending in "/w3svc/AppPools" is
                // refused with the console message below.
                if (metabasePath.EndsWith("/W3SVC/AppPools"))
                {
                    using (DirectoryEntry appPools = new DirectoryEntry(metabasePath))
                    {
                        // Adds a child node of metabase class IIsApplicationPool; the
                        // CommitChanges call is what writes it to the metabase.
                        DirectoryEntry newAppPool = appPools.Children.Add(appPoolName, "IIsApplicationPool");
                        newAppPool.CommitChanges();
                        Console.WriteLine(" Done.");
                    }
                }
                else
                    Console.WriteLine(" Failed in CreateAppPool; application pools can only be created in the */W3SVC/AppPools node.");
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed in CreateAppPool with the following exception: \n{0}",
                    e.Message);
            }
        }

        /// <summary>
        /// Creates a virtual directory within the metabase. The properties set here
        /// are required in order for the directory work as part of a web application.
        /// </summary>
        /// <param name="metabasePath">The path to the metabase in which the virtual directory should be created.</param>
        /// <param name="vDirName">The name of the virtual directory to create.</param>
        /// <param name="physicalPath">The actual path to the virtual directory to be created.</param>
        private static void CreateVDir(string metabasePath, string vDirName, string physicalPath)
        {
            Console.WriteLine("\nCreating virtual directory {0}/{1}, mapping the Root application to {2}:",
                metabasePath, vDirName, physicalPath);
            try
            {
                using (DirectoryEntry entry = new DirectoryEntry(metabasePath))
                {
                    string schema = entry.SchemaClassName.ToString();
                    // Only site nodes (class ending in Server) or virtual directory nodes may hold
                    // a virtual directory. Replacing "Server" with "VirtualDir" maps IIsWebServer
                    // to IIsWebVirtualDir and leaves IIsWebVirtualDir unchanged.
                    if (schema.EndsWith("Server") || schema.EndsWith("VirtualDir"))
                    {
                        DirectoryEntry newVDir =
                            entry.Children.Add(vDirName, schema.Replace("Server", "VirtualDir"));
                        newVDir.Properties["Path"][0] = physicalPath;
                        newVDir.Properties["AccessScript"][0] = true;
                        newVDir.Properties["AppFriendlyName"][0] = vDirName;
                        newVDir.Properties["AppIsolated"][0] = "1";
                        newVDir.Properties["AppRoot"][0] = "/LM" + metabasePath.Substring(
                            metabasePath.IndexOf("/", "IIS://".Length));
                        newVDir.CommitChanges();
                        Console.WriteLine(" Done.");
                    }
                    else
                        Console.WriteLine(" Failed. A virtual directory can only be created in a site or virtual directory node.");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed in CreateVDir with the following exception: \n{0}",
                    e.Message);
            }


        }

        /// <summary>
        ///  assigns the specified virtual directory to a different application pool.
        /// </summary>
        /// <param name="metabasePath">The path to the virtual directory to move.</param>
        /// <param name="appPoolName">The application pool to which to assign the virtual directory.</param>
        private static void AssignVDirToAppPool(string metabasePath, string appPoolName)
        {
            Console.WriteLine("\nAssigning application {0} to the application pool named {1}:",
                metabasePath, appPoolName);
            try
            {
                using (DirectoryEntry entry = new DirectoryEntry(metabasePath))
                {
                    // Only nodes whose schema class ends in VirtualDir are accepted; any other
                    // node is refused with the console message below.
                    if (entry.SchemaClassName.ToString().EndsWith("VirtualDir"))
                    {
                        // Arguments for the ADSI AppCreate3 method: application mode 0
                        // (in-process), the pool name, and true to create the pool if it does not
                        // exist yet.
                        object[] param ={
							0,
							appPoolName, 
							true
						};
                        entry.Invoke("AppCreate3", param);
                        entry.Properties["AppIsolated"][0] = "2";
                        Console.WriteLine(" Done.");
                    }
                    else
                        Console.WriteLine(" Failed in AssignVDirToAppPool; only virtual directories can be assigned to application pools");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed in AssignVDirToAppPool with the following exception: \n{0}",
                    e.Message);
            }

        }

        /// <summary>
        /// Static field set only by Start. The two Config methods below declare a local of the same
        /// name that points at the WebTerminal subfolder, and those locals are what they use.
        /// </summary>
        private static string InstallPath;

        /// <summary>
        /// Writes the LDAP path from the settings table into the ADConnectionString entry of the
        /// WebTerminal web.config. The settings view must return a row, and the web.config must
        /// contain that connection string entry; otherwise a null access throws to the caller.
        /// </summary>
        public static void ConfigADConnectionStringToWebConfig()
        {
            using (ContextTIMECARD cont = new ContextTIMECARD(MainWindow.Connection, true))
            {
                var InstallPath = Path.Combine(MainWindow.Config.Get(Settings.InstallPath), "WebTerminal");

                // The first row of the key-name view gives the settings key under which the LDAP
                // path is stored.
                var keyLDAPPath = cont.viewSettingsKeyname.FirstOrDefault().KeyLDAPPath;
                var ldapSetting = cont.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keyLDAPPath));
                // When no setting row exists an empty string is written. Only a setting whose
                // StringValue is null skips the file update below.
                var LdapPath = ldapSetting != null ? ldapSetting.StringValue : "";
                if (LdapPath != null)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(Path.Combine(InstallPath, @"web.config"));
                    XmlNode node = doc.DocumentElement.SelectNodes(@"/configuration/connectionStrings/add[@name='ADConnectionString']")[0];
                    XmlAttribute xmlAttribute2 = node.Attributes["connectionString"];
                    xmlAttribute2.Value = LdapPath;
                    // The document is saved back to the same path, replacing the previous
                    // web.config.
                    doc.Save(Path.Combine(InstallPath, @"web.config"));
                }
            }
        }

        public static bool ConfigServerUrl()
        {
            bool websiteEdit = false;
            string serverUrl = "https://localhost";
            using (ContextTIMECARD contSys = new ContextTIMECARD(MainWindow.Connection, true))
            {
                // Count() runs as a query against the database before anything else is read.
                websiteEdit = contSys.tblPERSON.Count() <= 1;
                var keyDomainName = contSys.viewSettingsKeyname.FirstOrDefault().KeyDomainName;

                var setting = (from s in contSys.tblSETTINGS where s.Key.Equals(keyDomainName) select s).FirstOrDefault();
                if (setting != null)
                {
                    serverUrl = setting.StringValue;
                    int portIndex = serverUrl.LastIndexOf(':');
                    if (portIndex > 7)
                    {
                        serverUrl = serverUrl.Substring(0, portIndex);
                        websiteEdit = true;
                    }
                }
                // #SERVER_URL# is the only placeholder; the directives, hosts and ports listed
                // here are written to the header exactly as they stand.
                var contentSecurityPolicyTemplate = "default-src 'self' #SERVER_URL#; " +
                                                    "script-src 'self' 'unsafe-inline' 'unsafe-eval' cdnjs.cloudflare.com 127.0.0.1:8800 devhost.example:8801; " +
                                                    "connect-src 'self' lic.vendor.example *.datev.de " +
                                                    "help.vendor.example; " +
                                                    "img-src 'self' *.openstreetmap.de data:; " +
                                                    "style-src 'self' 'unsafe-inline';" +
                                                    "base-uri 'self';" +
                                                    "form-action 'self'";

                // append a wildcard to match any port number such as -> ":*"

                contentSecurityPolicyTemplate = contentSecurityPolicyTemplate.TrimEnd('/').Replace("#SERVER_URL#", serverUrl + ":*");


                var InstallPath = Path.Combine(MainWindow.Config.Get(Settings.InstallPath), "WebTerminal");

                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(InstallPath, @"web.config"));
                // The web.config must already contain a custom header named
                // Content-Security-Policy; only its value attribute is replaced, and the header's
                // place in the file stays the same.
                XmlNode node = doc.DocumentElement.SelectNodes(@"/configuration/system.webServer/httpProtocol/customHeaders/add[@name='Content-Security-Policy']")[0];
                XmlAttribute xmlAttribute2 = node.Attributes["value"];
                xmlAttribute2.Value = contentSecurityPolicyTemplate;
                doc.Save(Path.Combine(InstallPath, @"web.config"));
            }
            // websiteEdit is true when the person table has at most one row or when a port was
            // stripped from the stored server URL.
            return websiteEdit;
        }
    }
}

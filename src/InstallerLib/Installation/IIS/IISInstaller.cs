using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.Installer.Installation.IIS;
using Brabenia.TimeCard.InstallerLib.Sys;
using Microsoft.Web.Administration;
using NLog;

namespace Brabenia.TimeCard.InstallerLib.Installation.IIS
{
    /// <summary>
    /// The web server part of the installation: the IIS features (through dism), the application
    /// pool timeCard10appPool and the five timeCard sites with their https bindings and
    /// self-signed certificates, and the settings that the web terminal's web.config takes from
    /// the database. The sites, ports and pool are those of the GUI installer's IISInstaller (015).
    /// </summary>
    public static class IISInstaller
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public const string AppPoolName = "timeCard10appPool";
        public const string DismProgram = "dism.exe";

        /// <summary>dism's exit code when the features are enabled and Windows must restart.</summary>
        private const int DismRestartRequired = 3010;

        private sealed class SiteDefinition
        {
            public string Name;
            public int Port;
            /// <summary>The site's folder below the installation folder.</summary>
            public string Folder;
            /// <summary>The terminal server has a certificate of its own; the other sites share the web terminal's.</summary>
            public bool TerminalServerCertificate;
            /// <summary>Windows authentication instead of anonymous access.</summary>
            public bool WindowsAuthentication;
        }

        private static readonly SiteDefinition[] Sites =
        {
            new SiteDefinition { Name = "WebTerminal", Port = 443, Folder = "WebTerminal" },
            new SiteDefinition { Name = "TerminalServer", Port = 8001, Folder = "TerminalServer", TerminalServerCertificate = true },
            new SiteDefinition { Name = "eAUtimeCard", Port = 4447, Folder = "eAU_timeCard" },
            new SiteDefinition { Name = "WebTerminalLoginWinAuth", Port = 4448, Folder = "WebTerminalLoginWinAuth", WindowsAuthentication = true },
            new SiteDefinition { Name = "WebTerminalEntraLogin", Port = 4449, Folder = "WebTerminalEntraLogin" },
        };

        public static readonly string[] SiteNames = Sites.Select(s => s.Name).ToArray();

        private static readonly string[] Features =
        {
            "IIS-WebServerRole", "IIS-WebServer", "IIS-CommonHttpFeatures", "IIS-HttpErrors", "IIS-HttpRedirect",
            "IIS-ApplicationDevelopment", "IIS-NetFxExtensibility", "IIS-NetFxExtensibility45", "IIS-HealthAndDiagnostics",
            "IIS-HttpLogging", "IIS-LoggingLibraries", "IIS-RequestMonitor", "IIS-HttpTracing", "IIS-Security",
            "IIS-URLAuthorization", "IIS-RequestFiltering", "IIS-IPSecurity", "IIS-Performance", "IIS-HttpCompressionDynamic",
            "IIS-WebServerManagementTools", "IIS-ManagementScriptingTools", "IIS-IIS6ManagementCompatibility", "IIS-Metabase",
            "IIS-HostableWebCore", "IIS-CertProvider", "IIS-WindowsAuthentication", "IIS-DigestAuthentication",
            "IIS-ClientCertificateMappingAuthentication", "IIS-IISCertificateMappingAuthentication", "IIS-ODBCLogging",
            "IIS-StaticContent", "IIS-DefaultDocument", "IIS-DirectoryBrowsing", "IIS-WebDAV", "IIS-WebSockets",
            "IIS-ApplicationInit", "IIS-ASPNET", "IIS-ASPNET45", "IIS-ASP", "IIS-CGI", "IIS-ISAPIExtensions", "IIS-ISAPIFilter",
            "IIS-ServerSideIncludes", "IIS-CustomLogging", "IIS-BasicAuthentication", "IIS-HttpCompressionStatic",
            "IIS-ManagementConsole", "IIS-ManagementService", "IIS-WMICompatibility", "IIS-LegacyScripts", "IIS-LegacySnapIn",
            "IIS-FTPServer", "IIS-FTPSvc", "IIS-FTPExtensibility",
        };

        /// <summary>
        /// Enables the IIS features (with the features they depend on) in one dism run; throws when
        /// dism fails.
        /// </summary>
        public static void EnableFeatures()
        {
            string args = "/NoRestart /Online /Enable-Feature /All " + string.Join(" ", Features.Select(f => "/FeatureName:" + f));
            int exitCode = ProcessAndServices.RunHost(DismProgram, args, out string output);
            if (exitCode != 0 && exitCode != DismRestartRequired)
                throw new InvalidOperationException(string.Format("dism endete mit dem Exitcode {0}: {1}", exitCode, output));
        }

        /// <summary>
        /// Sets up the application pool and the sites (each with its folder below installPath and
        /// an https binding on its port); sites that exist already keep their bindings and are
        /// only moved into the pool. The certificates are looked up (or made) for the sites that are
        /// added. Throws when the configuration cannot be written.
        /// </summary>
        public static void SetupApplications(string installPath)
        {
            X509Certificate2 webTerminalCert = null;
            X509Certificate2 terminalServerCert = null;

            using (ServerManager serverManager = new ServerManager())
            {
                ApplicationPool pool = serverManager.ApplicationPools.FirstOrDefault(p => p.Name == AppPoolName)
                    ?? serverManager.ApplicationPools.Add(AppPoolName);
                pool.ManagedRuntimeVersion = "v4.0";
                pool.ManagedPipelineMode = ManagedPipelineMode.Integrated;
                pool.StartMode = StartMode.AlwaysRunning;
                pool.ProcessModel.IdentityType = ProcessModelIdentityType.LocalSystem;

                foreach (SiteDefinition definition in Sites)
                {
                    Site site = serverManager.Sites[definition.Name];
                    if (site == null)
                    {
                        X509Certificate2 certificate = definition.TerminalServerCertificate
                            ? terminalServerCert ?? (terminalServerCert = GetOrCreateCertificate(CertificateUtil.NameOfTerminalCert))
                            : webTerminalCert ?? (webTerminalCert = GetOrCreateCertificate(CertificateUtil.NameOfWebterminalCert));
                        site = serverManager.Sites.Add(definition.Name, "*:" + definition.Port + ":*", Path.Combine(installPath, definition.Folder),
                            certificate.GetCertHash(), CertificateUtil.StoreName, SslFlags.None);
                        site.ApplicationDefaults.ApplicationPoolName = AppPoolName;
                        if (definition.WindowsAuthentication)
                        {
                            Configuration config = serverManager.GetApplicationHostConfiguration();
                            config.GetSection("system.webServer/security/authentication/anonymousAuthentication", definition.Name)["enabled"] = false;
                            config.GetSection("system.webServer/security/authentication/windowsAuthentication", definition.Name)["enabled"] = true;
                        }
                    }
                    else
                    {
                        foreach (Application application in site.Applications)
                            application.ApplicationPoolName = AppPoolName;
                    }
                }
                serverManager.CommitChanges();
            }
        }

        /// <summary>
        /// Removes the sites and the application pool; a part that is missing is skipped.
        /// </summary>
        public static void DeleteApplications()
        {
            using (ServerManager serverManager = new ServerManager())
            {
                foreach (string name in SiteNames)
                {
                    Site site = serverManager.Sites[name];
                    if (site != null)
                        serverManager.Sites.Remove(site);
                }
                ApplicationPool pool = serverManager.ApplicationPools.FirstOrDefault(p => p.Name == AppPoolName);
                if (pool != null)
                    serverManager.ApplicationPools.Remove(pool);
                serverManager.CommitChanges();
            }
        }

        public static void StopSites()
        {
            ForEachSite(site => site.Stop());
        }

        public static void StartSites()
        {
            ForEachSite(site => site.Start());
        }

        private static void ForEachSite(Action<Site> action)
        {
            using (ServerManager serverManager = new ServerManager())
            {
                foreach (string name in SiteNames)
                {
                    Site site = serverManager.Sites[name];
                    if (site != null)
                        action(site);
                }
            }
        }

        /// <summary>
        /// Writes the database's settings into the web terminal's web.config: the
        /// Content-Security-Policy header for the configured domain (https://localhost without
        /// one) and the LDAP path as the ADConnectionString.
        /// </summary>
        public static void ConfigWebTerminal(string installPath, string connection)
        {
            string serverUrl = "https://localhost";
            string ldapPath;
            using (ContextTIMECARD ctx = new ContextTIMECARD(connection, true))
            {
                var keys = ctx.viewSettingsKeyname.FirstOrDefault();
                string domain = ctx.tblSETTINGS.Where(s => s.Key == keys.KeyDomainName).Select(s => s.StringValue).FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(domain))
                {
                    serverUrl = domain;
                    // A configured "https://host:port": the policy allows every port of the host.
                    int portIndex = serverUrl.LastIndexOf(':');
                    if (portIndex > 7)
                        serverUrl = serverUrl.Substring(0, portIndex);
                }
                ldapPath = ctx.tblSETTINGS.Where(s => s.Key == keys.KeyLDAPPath).Select(s => s.StringValue).FirstOrDefault() ?? string.Empty;
            }

            string contentSecurityPolicy = "default-src 'self' " + serverUrl.TrimEnd('/') + ":*; " +
                                           "script-src 'self' 'unsafe-inline' 'unsafe-eval' cdnjs.cloudflare.com 127.0.0.1:8800 devhost.example:8801; " +
                                           "connect-src 'self' lic.vendor.example *.datev.de " +
                                           "help.vendor.example; " +
                                           "img-src 'self' *.openstreetmap.de data:; " +
                                           "style-src 'self' 'unsafe-inline';" +
                                           "base-uri 'self';" +
                                           "form-action 'self'";

            string webConfig = Path.Combine(installPath, "WebTerminal", "web.config");
            XmlDocument doc = new XmlDocument();
            doc.Load(webConfig);
            SetAttribute(doc, "/configuration/system.webServer/httpProtocol/customHeaders/add[@name='Content-Security-Policy']", "value", contentSecurityPolicy);
            SetAttribute(doc, "/configuration/connectionStrings/add[@name='ADConnectionString']", "connectionString", ldapPath);
            doc.Save(webConfig);
        }

        private static void SetAttribute(XmlDocument doc, string xpath, string attribute, string value)
        {
            XmlElement element = doc.SelectSingleNode(xpath) as XmlElement;
            if (element == null)
                throw new InvalidOperationException("web.config enthält " + xpath + " nicht.");
            element.SetAttribute(attribute, value);
        }

        /// <summary>
        /// The certificate of that friendly name in the LocalMachine store "Webhosting", or a new
        /// self-signed one (RSA 2048, SHA-256, for this machine, ten years), placed there with its
        /// key in the machine key set.
        /// </summary>
        private static X509Certificate2 GetOrCreateCertificate(string name)
        {
            if (CertificateUtil.GetExistingCert(name) is X509Certificate2 existing)
                return existing;

            X509Certificate2 created;
            using (Pluralsight.Crypto.CryptContext ctx = new Pluralsight.Crypto.CryptContext())
            {
                ctx.Open();
                created = ctx.CreateSelfSignedCertificate(new Pluralsight.Crypto.SelfSignedCertProperties
                {
                    IsPrivateKeyExportable = true,
                    KeyBitLength = 2048,
                    Name = new X500DistinguishedName("CN=" + Environment.MachineName),
                    ValidFrom = DateTime.Today.AddDays(-1),
                    ValidTo = DateTime.Today.AddDays(3650),
                });
            }
            string password = Guid.NewGuid().ToString("N");
            X509Certificate2 certificate = new X509Certificate2(created.Export(X509ContentType.Pfx, password), password,
                X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            try
            {
                certificate.FriendlyName = name;
            }
            catch (PlatformNotSupportedException)
            {
                // Mono on Unix keeps no friendly names: the certificate is found by none and made anew.
                Log.Debug("Der Anzeigename {0} kann hier nicht gesetzt werden", name);
            }
            CertificateUtil.PlaceInStore(certificate, CertificateUtil.StoreName);
            return certificate;
        }
    }
}

/*
 * Reads and updates the HTTPS setup of a local IIS site through Microsoft.Web.Administration,
 * which is loaded at runtime by reflection from the Windows inetsrv folder and used only through
 * dynamic calls. Each public method gets a new ServerManager from LoadServerManager and looks up
 * the site named by the "timecard-website-name" setting. It then picks an HTTPS binding: first one
 * whose port part equals the "timecard-website-port" setting (default "443"), otherwise the first
 * HTTPS binding of the site. GetTimeCardPort returns that binding's port, ReadLicense describes
 * its certificate as a LicenseInfo, and InstallCertificate imports a new certificate and rebinds
 * every HTTPS binding that used the old one. The loaded assembly is cached in a static field
 * shared by all calls.
 */
using Newtonsoft.Json;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using Welrodex.Tc10RemoteManagementAgent.License;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Threading.Tasks;
using log4net;

namespace Welrodex.Tc10RemoteManagementAgent.Info
{
    public class IISInfo
    {
        /// <summary>
        /// Receives the warnings written by GetTimeCardPort and ReadLicense when reading the IIS
        /// configuration throws.
        /// </summary>
        public readonly static ILog Logger = LogManager.GetLogger(typeof(IISInfo));
        /// <summary>
        /// Windows service name of the IIS World Wide Web Publishing Service.
        /// </summary>
        public static readonly string ServiceName = "W3SVC";

        /// <summary>
        /// Set by the first successful LoadFile so later calls only search its exported types;
        /// while loading fails it stays null and each call tries again.
        /// </summary>
        private static Assembly dll = null;

        /// <summary>
        /// Returns a new ServerManager as dynamic, or null when the DLL cannot be loaded or exports
        /// no type named ServerManager; every exception is swallowed, so callers only ever see
        /// null. The caller owns the instance and disposes it, which each caller here does with
        /// using.
        /// </summary>
        static dynamic LoadServerManager()
        {
            try
            {
                if (dll == null)
                    dll = Assembly.LoadFile(Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\System32\inetsrv\Microsoft.Web.Administration.dll");

                if (dll != null)
                {
                    var exportedTypes = dll.GetExportedTypes();
                    foreach (var type in exportedTypes)
                    {
                        // Matches on the simple type name only, and the first exported type with
                        // that name is the one created.
                        if (type.Name == "ServerManager")
                            return Activator.CreateInstance(type);
                    }
                }
            }
            catch (Exception ex)
            {

            }

            return null;
        }



        /// <summary>
        /// Returns the port of the chosen HTTPS binding, 0 when IIS cannot be loaded, the site is
        /// not found or it has no HTTPS binding, and -1 after logging when any call throws.
        /// </summary>
        public static int GetTimeCardPort()
        {
            try
            {
                dynamic serverManager = LoadServerManager();
                // A null serverManager is allowed here; using skips disposal for null, and the
                // check below then falls through to return 0.
                using (serverManager)
                {
                    if (serverManager != null)
                    {
                        string siteName = Startup.GetSetting("timecard-website-name", "AppSettings");
                        string port = Startup.GetSetting("timecard-website-port", "AppSettings", "443");
                        dynamic site = serverManager.Sites[siteName];

                        if (site != null)
                        {
                            foreach (dynamic bindings in site.Bindings)
                            {
                                if (bindings.Protocol == "https")
                                {
                                    string bindingInfo = bindings.BindingInformation;
                                    // BindingInformation has the form "address:port:host", so
                                    // "*:443:" splits into "*", "443" and "", and element 1 is
                                    // compared as text with the setting; "*:8443:" does not match
                                    // the default "443".
                                    string[] bindingInfos = bindingInfo.Split(':');

                                    //Nur falls der Port stimmt
                                    if (bindingInfos.Length > 1 && bindingInfos[1] == port)
                                    {
                                        return bindings.EndPoint.Port;
                                    }
                                }
                            }

                            // Fallback when no HTTPS binding has the configured port: the first
                            // HTTPS binding is used, whatever its port.
                            foreach (dynamic bindings in site.Bindings)
                            {
                                if (bindings.Protocol == "https")
                                {
                                    return bindings.EndPoint.Port;
                                }
                            }
                        }
                    }
                }

                return 0;
            }
            catch (Exception ex)
            {
                Logger.WarnFormat("Could not read IIS configuration: {0}", ex.Message);
                return -1;
            }
        }



        /// <summary>
        /// Runs on a thread-pool task and returns a list with at most one entry, built from the
        /// certificate bound to the chosen HTTPS binding; on any exception the warning is logged
        /// and the empty list is returned.
        /// </summary>
        public static async Task<IEnumerable<LicenseInfo>> ReadLicense(string organisation)
        {
            return await Task.Run(() =>
            {

                List<LicenseInfo> licenses = new List<LicenseInfo>();

                try
                {
                    dynamic serverManager = LoadServerManager();
                    using (serverManager)
                    {
                        if (serverManager != null)
                        {
                            string siteName = Startup.GetSetting("timecard-website-name", "AppSettings");
                            string port = Startup.GetSetting("timecard-website-port", "AppSettings", "443");
                            dynamic site = serverManager.Sites[siteName];

                            if (site != null)
                            {
                                dynamic bnd = null;
                                string thumbprint = null;

                                foreach (dynamic bindings in site.Bindings)
                                {
                                    if (bindings.Protocol == "https")
                                    {
                                        string bindingInfo = bindings.BindingInformation;
                                        string[] bindingInfos = bindingInfo.Split(':');

                                        //Nur falls der Port stimmt
                                        if (bindingInfos.Length > 1 && bindingInfos[1] == port)
                                        {
                                            bnd = bindings;
                                            // BitConverter.ToString writes uppercase hex pairs
                                            // joined by dashes, for example bytes 0xAB, 0x01 give
                                            // "AB-01"; store certificates are formatted the same
                                            // way below, so both sides of the comparison must use
                                            // this format.
                                            thumbprint = BitConverter.ToString(bindings.CertificateHash);
                                            break;
                                        }
                                    }
                                }

                                if (bnd == null)
                                {
                                    foreach (dynamic bindings in site.Bindings)
                                    {
                                        if (bindings.Protocol == "https")
                                        {
                                            bnd = bindings;
                                            thumbprint = BitConverter.ToString(bindings.CertificateHash);
                                            break;
                                        }
                                    }
                                }

                                // If the site has no HTTPS binding, bnd is still null, this
                                // dynamic member access throws, and the catch below logs it and
                                // leaves the list empty.
                                using (var store = new X509Store(bnd.CertificateStoreName, StoreLocation.LocalMachine))
                                {
                                    // Opened with OpenExistingOnly and no write flag, so the store
                                    // is only read and must already exist.
                                    store.Open(OpenFlags.OpenExistingOnly);

                                    foreach (X509Certificate2 certificate in store.Certificates)
                                    {
                                        if(BitConverter.ToString(certificate.GetCertHash()) == thumbprint)
                                        {
                                            // licKey carries the thumbprint and module the
                                            // subject; NotBefore and NotAfter are local times, so
                                            // the "o" format keeps their offset, while ts is
                                            // written in UTC.
                                            LicenseInfo licenseInfo = new LicenseInfo
                                            {
                                                systemId = Persistence.SystemId,
                                                customerId = Persistence.CustomerId,
                                                org = organisation,
                                                name = "IIS/" + siteName,
                                                licKey = certificate.Thumbprint,
                                                module = certificate.Subject,
                                                active = true,
                                                activeValue = 0,
                                                validFrom = certificate.NotBefore.ToString("o"),
                                                validTo = certificate.NotAfter.ToString("o"),
                                                ts = DateTime.UtcNow.ToString("o"),
                                            };

                                            licenses.Add(licenseInfo);
                                            // Only the first certificate with the matching hash is
                                            // reported.
                                            break;
                                        }
                                    }
                                }

                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WarnFormat("Could not read IIS configuration: {0}", ex.Message);
                }

                return licenses;
            });
        }





        /// <summary>
        /// Imports the certificate into the store of the chosen binding, moves every HTTPS binding
        /// whose hash equals that binding's old hash to the new certificate, and commits. Unlike
        /// the other methods it catches nothing, so failures reach the awaiting caller; when IIS
        /// cannot be loaded or the site is not found it changes nothing.
        /// </summary>
        public static async Task InstallCertificate(byte[] certificate, string password)
        {
            await Task.Run(() =>
            {
                dynamic serverManager = LoadServerManager();
                using (serverManager)
                {
                    if (serverManager != null)
                    {
                        // MachineKeySet puts the private key in the machine key store so IIS can
                        // reach it, and PersistKeySet keeps that key after fCert is disposed,
                        // which the stored copy needs; a wrong password makes this constructor
                        // throw.
                        using (var fCert = new X509Certificate2(certificate, password, X509KeyStorageFlags.MachineKeySet
                            | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet))
                        {
                            string siteName = Startup.GetSetting("timecard-website-name", "AppSettings");
                            string port = Startup.GetSetting("timecard-website-port", "AppSettings", "443");
                            dynamic site = serverManager.Sites[siteName];

                            if (site != null)
                            {
                                dynamic bnd = null;
                                string thumbprint = null;

                                foreach (dynamic bindings in site.Bindings)
                                {
                                    // Bindings without a certificate hash are skipped here and in
                                    // the fallback, so the old thumbprint is never built from
                                    // null.
                                    if (bindings.Protocol == "https" && bindings.CertificateHash != null)
                                    {
                                        string bindingInfo = bindings.BindingInformation;
                                        string[] bindingInfos = bindingInfo.Split(':');

                                        //Nur falls der Port stimmt
                                        if (bindingInfos.Length > 1 && bindingInfos[1] == port)
                                        {
                                            bnd = bindings;
                                            thumbprint = BitConverter.ToString(bindings.CertificateHash);
                                            break;
                                        }
                                    }
                                }

                                if (bnd == null)
                                {
                                    foreach (dynamic bindings in site.Bindings)
                                    {
                                        if (bindings.Protocol == "https" && bindings.CertificateHash != null)
                                        {
                                            bnd = bindings;
                                            thumbprint = BitConverter.ToString(bindings.CertificateHash);
                                            break;
                                        }
                                    }
                                }

                                // The new certificate goes into the same store as the old one, so
                                // the unchanged CertificateStoreName of the updated bindings still
                                // names a store that holds it.
                                using (var store = new X509Store(bnd.CertificateStoreName, StoreLocation.LocalMachine))
                                {
                                    // ReadWrite is needed for Add; the old certificate is left in
                                    // the store.
                                    store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
                                    store.Add(fCert);
                                }

                                // Walks all sites, not just the configured one, so any other site
                                // sharing the old certificate is moved to the new one as well.
                                foreach (dynamic iisSite in serverManager.Sites)
                                {
                                    foreach (dynamic bindings in iisSite.Bindings)
                                    {
                                        if (bindings.Protocol == "https" && bindings.CertificateHash != null
                                            && BitConverter.ToString(bindings.CertificateHash) == thumbprint)
                                        {
                                            // Only the hash bytes are replaced; address, port,
                                            // host and store name of the binding stay as they
                                            // were.
                                            bindings.CertificateHash = fCert.GetCertHash();
                                        }
                                    }
                                }

                                // The edits above live only in memory until this call writes them
                                // to the IIS configuration.
                                serverManager.CommitChanges(); 
                            }
                        }
                    }
                }
            });
        }
    }
}

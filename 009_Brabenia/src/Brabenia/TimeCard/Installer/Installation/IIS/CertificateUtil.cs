/*
 * Creates, finds, stores and removes self-signed certificates in the local machine certificate
 * store, and grants file access to a certificate's private key. MakeCert builds a key pair,
 * requests a self-signed certificate for this machine and hands it to PlaceInStore, which adds it
 * to the "Webhosting" store. GetExistingCert later finds it there again by friendly name. Store
 * errors are logged as JSON and rethrown, except in RemoveCertFromStore, which ignores them.
 * AddAccessToCertificate relies on FindKeyLocation to turn a key container name into the directory
 * holding its key file.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using Newtonsoft.Json;
using NLog;

namespace Brabenia.TimeCard.Installer.Installation.IIS {
    public class CertificateUtil {
        private static readonly ILogger Log = LogManager.GetLogger("CertificateUtil");
        private const int PROV_RSA_AES = 24;
        private static string pwd = "PFX_PASSWORD_PLACEHOLDER";
        public static readonly string NameOfWebterminalCert = "TCWebterminalCert";
        public static readonly string NameOfTerminalCert = "TCTerminalServerCert";
        public static readonly string StoreName = "Webhosting";

        /// <summary>
        /// Returns the first certificate in the "Webhosting" store whose FriendlyName equals name,
        /// or null when none does. The store is opened read-only and closed in the finally block on
        /// both success and error.
        /// </summary>
        public static X509Certificate GetExistingCert(string name) {
            X509Store store = new X509Store(StoreName, StoreLocation.LocalMachine);

            try {
                store.Open(OpenFlags.ReadOnly);
                return store.Certificates.OfType<X509Certificate2>().FirstOrDefault(x => x.FriendlyName == name);
            } catch (Exception e) {
                Log.Fatal("Error checking if cert exists: " + JsonConvert.SerializeObject(e));
                throw;
            } finally {
                store.Close();
            }
        }

        public static X509Certificate MakeCert(string name) {
            // Each call gets its own key container, because the container name is a fresh GUID, so
            // keys from earlier certificates are not reused.
            var rsa = new RSACryptoServiceProvider(2048, new CspParameters(PROV_RSA_AES, "Microsoft Enhanced RSA and AES Cryptographic Provider", Guid.NewGuid().ToString()));

            try {
                var san = new SubjectAlternativeNameBuilder();
                san.AddIpAddress(IPAddress.Parse("127.0.0.1"));
                san.AddDnsName("localhost");

                try {
                    string fqdn = Dns.GetHostEntry(Environment.MachineName).HostName;
                    san.AddDnsName(fqdn);
                } catch (Exception ex) {
                    Log.Warn("Error querying fqdn" + JsonConvert.SerializeObject(ex));
                }

                var createRequest = new CertificateRequest("cn=" + Environment.MachineName, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                createRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.DataEncipherment | X509KeyUsageFlags.KeyEncipherment, false));
                OidCollection oidc = new OidCollection();
                oidc.Add(new Oid("1.3.6.1.5.5.7.3.1"));
                // The enhanced key usage extension is marked critical, while the key usage
                // extension above is not.
                createRequest.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(oidc, true));
                createRequest.CertificateExtensions.Add(san.Build());
                // Validity starts one day before the current UTC time and ends 3650 days (365 *
                // 10) after it.
                X509Certificate2 issuedCert = createRequest.CreateSelfSigned(new DateTimeOffset(DateTime.UtcNow.AddDays(-1)), new DateTimeOffset(DateTime.UtcNow.AddDays(365 * 10)));
                issuedCert.FriendlyName = name;
                // Exporting to PFX and importing again with MachineKeySet and PersistKeySet gives
                // a certificate whose private key is kept in the machine key set, and Exportable
                // lets it be exported again.
                X509Certificate2 cert = new X509Certificate2(issuedCert.Export(X509ContentType.Pfx, pwd), pwd, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);

                PlaceInStore(cert, StoreName);
                return cert;
            } finally { 
                rsa?.Dispose();
            }
        }

        /// <summary>
        /// The StoreName parameter hides the class field of the same name, so the certificate goes
        /// to whichever store the caller names. It is added only when the store does not already
        /// contain it, so repeated calls do not add duplicates.
        /// </summary>
        public static void PlaceInStore(X509Certificate2 cert, string StoreName) {
            X509Store store = new X509Store(StoreName, StoreLocation.LocalMachine);

            try {
                store.Open(OpenFlags.ReadWrite);

                if (!store.Certificates.Contains(cert)) {
                    store.Add(cert);
                }

                int index = store.Certificates.IndexOf(cert);
                cert = store.Certificates[index];
            } catch (Exception e) {
                Log.Fatal("Error placing cert in store: " + JsonConvert.SerializeObject(e));
                throw;
            } finally {
                store.Close();
            }
        }

        /// <summary>
        /// Takes the StoreName enumeration rather than a store name string, so it works on one of
        /// the predefined system stores. A certificate that is not present is skipped, and any
        /// exception is ignored.
        /// </summary>
        public static void RemoveCertFromStore(X509Certificate2 cert, StoreName pStore) {
            X509Store store = new X509Store(pStore, StoreLocation.LocalMachine);

            try {
                store.Open(OpenFlags.ReadWrite);

                if (store.Certificates.Contains(cert)) {
                    store.Remove(cert);
                }
            } catch { }

            store.Close();
        }

        /// <summary>
        /// Returns without change when the certificate has no private key. Otherwise it adds an
        /// allow rule granting the given account full control of the key file and writes the
        /// changed access list back to the file.
        /// </summary>
        private static void AddAccessToCertificate(X509Certificate2 cert, string user) {
            //  first, get filename of certificate's keypair file
            var rsa = (RSACryptoServiceProvider)cert.PrivateKey;

            if (rsa == null) {
                return;
            }

            string fileName = FindKeyLocation(rsa.CspKeyContainerInfo.UniqueKeyContainerName) + "\\" + rsa.CspKeyContainerInfo.UniqueKeyContainerName;

            //  get the file info and current file access control
            var fi = new FileInfo(fileName);
            var fSecurity = fi.GetAccessControl();

            //  add new full control access rule for group or user
            var account = new NTAccount(user);
            fSecurity.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.FullControl, AccessControlType.Allow));

            //  save modified access rules
            fi.SetAccessControl(fSecurity);
        }

        /// <summary>
        /// Searches the machine key directory first, then each subdirectory of the current user's
        /// roaming RSA key directory, and returns the first directory holding the named file. If no
        /// directory holds it, a fixed message string is returned instead of a path.
        /// </summary>
        private static string FindKeyLocation(string keyFileName) {
            //  look for key file in machine key directory
            string keyLocation = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Microsoft\\Crypto\\RSA\\MachineKeys";
            var files = Directory.GetFiles(keyLocation, keyFileName);

            if (files.Length != 0) {
                return keyLocation;
            }

            //  if we still didn't find the file, look in user profile directories
            var userKeyPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Microsoft\\Crypto\\RSA\\";
            var userKeyDirs = Directory.GetDirectories(userKeyPath);

            if (userKeyDirs.Length != 0) {
                foreach (string keyDir in userKeyDirs) {
                    files = Directory.GetFiles(keyDir, keyFileName);

                    if (files.Length != 0) {
                        return keyDir;
                    }
                }
            }

            return @"Private key exists but is not accessible";
        }
    }
}

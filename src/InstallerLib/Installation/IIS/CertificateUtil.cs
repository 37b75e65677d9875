using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using Brabenia.TimeCard.Installer.Sys;
using System.IO;
using System.Security.AccessControl;
using System.Net;

namespace Brabenia.TimeCard.Installer.Installation.IIS {
public class CertificateUtil {
    private static NLog.ILogger Log = NLog.LogManager.GetLogger(nameof(CertificateUtil));
    /// <summary>
    /// Protects the PFX that MakeCert exports and immediately re-imports.
    /// </summary>
    private static string pwd = "<pfx-password>";
    public static readonly string NameOfWebterminalCert = "TCWebterminalCert";
    public static readonly string NameOfTerminalCert = "TCTerminalServerCert";
    /// <summary>
    /// Custom store name, opened under LocalMachine by GetExistingCert and MakeCert.
    /// </summary>
    public static readonly string StoreName = "Webhosting";

    /// <summary>
    /// Returns the first certificate whose FriendlyName equals name, or null. Null is returned both
    /// when nothing matches and when opening the store fails, so callers cannot tell the two apart.
    /// </summary>
    public static X509Certificate GetExistingCert(string name) {
        X509Store store = new X509Store(StoreName, StoreLocation.LocalMachine);
        try {
            store.Open(OpenFlags.ReadOnly);
            var cert = store.Certificates.OfType<X509Certificate2>().FirstOrDefault(x => x.FriendlyName == name);
            return cert;
        } catch (Exception exc) {
            Log.Fatal("Error checking if cert exists: " + Newtonsoft.Json.JsonConvert.SerializeObject(exc));
            return null;
        } finally {
            store.Close();
        }
    }

    public static X509Certificate MakeCert(string name) {
        // A fresh GUID as the key container name gives every call its own container, so a second
        // certificate does not reuse or overwrite an earlier key.
        using (RSA rsa = new RSACryptoServiceProvider(2048, new CspParameters(24, "Microsoft Enhanced RSA and AES Cryptographic Provider", Guid.NewGuid().ToString()))){

            SubjectAlternativeNameBuilder subAltName = new SubjectAlternativeNameBuilder();
            subAltName.AddIpAddress(IPAddress.Parse("127.0.0.1"));
            subAltName.AddDnsName("localhost");
            // If the host name lookup throws, the error is only logged and the certificate covers
            // just localhost and 127.0.0.1.
            try {
                string hostName = Dns.GetHostEntry(Environment.MachineName).HostName;
                subAltName.AddDnsName(hostName);
            } catch (Exception e) {
                Log.Warn("Error querying fqdn" + Newtonsoft.Json.JsonConvert.SerializeObject(e));
            }

            // The subject holds the short machine name, while the SAN may also carry the fully
            // qualified name found above.
            var req = new CertificateRequest(
                                                "cn=" + Environment.MachineName,
                                                rsa,
                                                HashAlgorithmName.SHA256,
                                                RSASignaturePadding.Pkcs1);
            req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DataEncipherment | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.DigitalSignature, false));
            // 1.3.6.1.5.5.7.3.1 is the server authentication purpose; the extension is marked
            // critical, while the key usage extension above is not.
            req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
                new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, true));
            req.CertificateExtensions.Add(subAltName.Build());

            // Valid from one day before now for 3650 days, so a machine whose clock is up to a day
            // behind already accepts it.
            var cert = req.CreateSelfSigned(
                                            new DateTimeOffset(DateTime.UtcNow.AddDays(-1)),
                                            new DateTimeOffset(DateTime.UtcNow.AddDays(3650)));
            cert.FriendlyName = name;
            // The PFX round trip re-imports the key with MachineKeySet and PersistKeySet so it is
            // kept in machine key storage, and Exportable allows exporting it again later.
            X509Certificate2 newCert = new X509Certificate2(
                cert.Export(X509ContentType.Pfx, pwd),
                pwd,
                X509KeyStorageFlags.MachineKeySet
                | X509KeyStorageFlags.Exportable
                | X509KeyStorageFlags.PersistKeySet);
            // PlaceInStore rethrows on failure, so MakeCert then throws instead of returning a
            // certificate that was never stored.
            PlaceInStore(newCert, StoreName);
            return newCert;
        }
    }

    public static void PlaceInStore(X509Certificate2 cert, string StoreName) {
        var store = new X509Store(StoreName, StoreLocation.LocalMachine);
        try {
            store.Open(OpenFlags.ReadWrite);
            // Adds only when no equal certificate is present, so calling this twice with the same
            // certificate does not create a duplicate.
            if(!store.Certificates.Contains(cert)) {
                store.Add(cert);
            }
            int idx = store.Certificates.IndexOf(cert);
            cert = store.Certificates[idx];
        } catch (Exception exc) {
            Log.Fatal("Error placing cert in store: " + Newtonsoft.Json.JsonConvert.SerializeObject(exc));
            // Rethrows after logging, unlike RemoveCertFromStore, which swallows errors.
            throw;
        } finally {
            store.Close();
        }
    }

    /// <summary>
    /// Takes a StoreName enum value, so it targets one of the standard stores rather than a custom
    /// name such as StoreName above. Any error is swallowed, and the store is closed afterwards
    /// either way.
    /// </summary>
    public static void RemoveCertFromStore(X509Certificate2 cert, StoreName pStore) {
        var store = new X509Store(pStore, StoreLocation.LocalMachine);
        try {
            store.Open(OpenFlags.ReadWrite);
            if(store.Certificates.Contains(cert)) {
                store.Remove(cert);
            }
        } catch {
        }
        store.Close();
    }

    /// <summary>
    /// Gives to the specified user full access to the certificate
    /// </summary>
    /// <param name="cert">Certificate you want to set, a WithPrivateKey certificate</param>
    /// <param name="user">For IIS: IIS APPPOOL\\DefaultAppPool</param>
    private static void AddAccessToCertificate(X509Certificate2 cert, string user) {
        var rsa = (RSACryptoServiceProvider)cert.PrivateKey;

        // Returns without changes when the certificate has no private key.
        if(rsa == null) return;

        // The key file path is the folder FindKeyLocation returns plus the container's unique
        // name, which is also the key file's name.
        FileInfo fInfo = new FileInfo(FindKeyLocation(rsa.CspKeyContainerInfo.UniqueKeyContainerName) + "\\" + rsa.CspKeyContainerInfo.UniqueKeyContainerName);
        // Get the current ACL of this file.
        FileSecurity fSecurity = fInfo.GetAccessControl();

        // Retrieve user IdentityReference
        NTAccount usr = new NTAccount(user);

        // Adds an allow rule to the existing ACL and leaves the other entries in place.
        fSecurity.AddAccessRule(new FileSystemAccessRule(usr, FileSystemRights.FullControl, AccessControlType.Allow));

        fInfo.SetAccessControl(fSecurity);
    }

	/// <summary>
	/// Finds the location of a key by its filename in the common application data folder and the personal data folder
	/// </summary>
	/// <param name="keyFileName">the filename of the key to search for</param>
	/// <returns></returns>
	private static string FindKeyLocation(string keyFileName)
	{
		// Certificates stored in the Certificates (Local Computer) certificate store
		// tend to have their keys stored in the the common application data folder
		var dir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Microsoft\\Crypto\\RSA\\MachineKeys";
		// Uses the container name as the search pattern and searches only the top level of
		// MachineKeys.
		var files = Directory.GetFiles(dir, keyFileName);
		if (files.Length > 0) return dir;

		// Certificates stored in the Certificates (Current User) certificate store
		// tend to have their keys stored in the personal data folder
		var result = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Microsoft\\Crypto\\RSA\\";
		// Each per-user RSA subfolder is searched in turn, and the first one holding the file
		// wins.
		var dirs = Directory.GetDirectories(result);
		if (dirs.Length > 0)
		{
			foreach (var item in dirs)
			{
				files = Directory.GetFiles(item, keyFileName);
				if (files.Length > 0)
					return item;
			}
		}

		// When neither location holds the file, the method returns this message text instead of a
		// folder path.
		return "Private key exists but is not accessible";
	}
}
}

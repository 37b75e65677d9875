/*
 * Keeps every application setting in an in-memory string dictionary keyed by the enum member's
 * name, loaded from the registry when the object is built and written back through RegistryUtils
 * on each change. Plain Settings are stored as-is. SecretSettings are decrypted into the cache on
 * load and encrypted on write. Reads fall back to a caller-given or built-in default when the
 * cache has no value. The class also chooses a free local port for callbacks, computes MD5 hashes
 * and parses the stored version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Common.Logging;
using Microsoft.Win32;

namespace Brabenia.TimeCard.Core {
    public class ApplicationProperties {

        /// <summary>
        /// Updates the cache before the registry write. If either step throws, the key is removed
        /// from the cache, so its earlier value is lost too and Get falls back to defaults.
        /// </summary>
        public void Add(Settings key, string value) {
            try {
                if (properties.ContainsKey(key.ToString())) {
                    properties[key.ToString()] = value;
                } else {
                    properties.Add(key.ToString(), value);
                }
                RegistryUtils.WriteString(key.ToString(), value);
            } catch (Exception e) {
                log.Fatal("Error adding value", e);
                properties.Remove(key.ToString());
            }
        }

        public void Add(SecretSettings key, string value) {
            try {
                if (properties.ContainsKey(key.ToString())) {
                    properties[key.ToString()] = value;
                } else {
                    properties.Add(key.ToString(), value);
                }
                // The cache keeps the plaintext, while the registry receives only the
                // CryptoUtils-encrypted form, which the constructor decrypts on the next load.
                RegistryUtils.WriteString(key.ToString(), CryptoUtils.EncryptString(value));
            } catch (Exception e) {
                log.Fatal("Error adding value", e);
                properties.Remove(key.ToString());
            }
        }

        /// <summary>
        /// The value is written unchanged to both the cache and the registry. Until the next load,
        /// Get returns this stored form rather than a decrypted one.
        /// </summary>
        public void AddAllreadyEncrypted(SecretSettings key, string value) {
            try {
                if (properties.ContainsKey(key.ToString())) {
                    properties[key.ToString()] = value;
                } else {
                    properties.Add(key.ToString(), value);
                }
                RegistryUtils.WriteString(key.ToString(), value);
            } catch (Exception e) {
                log.Fatal("Error adding value", e);
                properties.Remove(key.ToString());
            }
        }

        /// <summary>
        /// Removes the key from the cache first, so it is gone from memory even when the registry
        /// delete throws. Dictionary.Remove on an absent key simply returns false.
        /// </summary>
        public void Remove(Settings key) {
            try {
                properties.Remove(key.ToString());
                RegistryUtils.DeleteKey(key.ToString());
            } catch (Exception e) {
                log.Fatal("Error removing value", e);
                properties.Remove(key.ToString());
            }
        }

        public void Remove(SecretSettings key) {
            try {
                properties.Remove(key.ToString());
                RegistryUtils.DeleteKey(key.ToString());
            } catch (Exception e) {
                log.Fatal("Error removing value", e);
                try {
                    properties.Remove(key.ToString());
                } catch (Exception e2) {
                    log.Debug(e2);
                }
            }
        }

        /// <summary>
        /// Only SQLDbPwd has a built-in default. Every other secret key yields null.
        /// </summary>
        public string GetDefaultValue(SecretSettings setting) {
            switch (setting) {
                case SecretSettings.SQLDbPwd:
                    return "";
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Keys without a case, such as Settings.Version, return null. Get(Settings) then passes
        /// that null on to its caller.
        /// </summary>
        public string GetDefaultValue(Settings setting) {
            switch (setting) {
                case Settings.InstallPath:
                    return DefaultValues.InstallPath;
                case Settings.WorkingPath:
                    return DefaultValues.WorkingPath;
                case Settings.BackupPath:
                    return DefaultValues.BackupPath;
                case Settings.WorkingDataPath:
                    return DefaultValues.WorkingDataPath;
                case Settings.WorkingLogPath:
                    return DefaultValues.WorkingLogPath;
                case Settings.WorkingArchivePath:
                    return DefaultValues.WorkingArchivePath;
                case Settings.Locale:
                    return DefaultValues.Locale;
                case Settings.LogLevel:
                    return DefaultValues.LogLevel;
                case Settings.RemoteHost:
                    return DefaultValues.RemoteHost;
                case Settings.RemotePort:
                    return DefaultValues.RemotePort;
                case Settings.RemoteType:
                    return DefaultValues.RemoteType;
                case Settings.CallbackPort:
                    return DefaultValues.CallbackPort;
                case Settings.SQLHost:
                    return DefaultValues.SQLHost; ;
                case Settings.SQLServer:
                    return DefaultValues.SQLServer;
                case Settings.SQLPort:
                    return DefaultValues.SQLPort;
                case Settings.SQLDatabase:
                    return DefaultValues.SQLDatabase;
                case Settings.SQLDbUser:
                    return DefaultValues.SQLDbUser;
                case Settings.WithRandomWaitForLicenseTask:
                    return DefaultValues.WithRandomWaitForLicenseTask;
                case Settings.EAUDatabase:
                    return DefaultValues.EAUDatabase;
                case Settings.SQLDbUserRW:
                    return DefaultValues.SQLDbUserRW;
                case Settings.ReleaseColorEnabled:
                    return DefaultValues.ReleaseColorEnabled;
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// A null in the cache and an absent key are treated alike: both return defaultValue.
        /// </summary>
        public string Get(SecretSettings key, string defaultValue = null) {
            string value;
            properties.TryGetValue(key.ToString(), out value);
            if (value == null) {
                value = defaultValue;
            }
            return value;
        }

        /// <summary>
        /// Registry entries that were missing at load time are cached as null, so they also fall
        /// back to GetDefaultValue here.
        /// </summary>
        public string Get(Settings key) {
            string value;
            properties.TryGetValue(key.ToString(), out value);
            if (value == null) {
                value = GetDefaultValue(key);
            }
            return value;
        }

        public string Get(Settings key, string defaultValue) {
            string value;
            properties.TryGetValue(key.ToString(), out value);
            if (value == null) {
                value = defaultValue;
            }
            return value;
        }

        private readonly ILog log = LogManager.GetLogger(typeof(ApplicationProperties));
        /// <summary>
        /// Holds Settings and SecretSettings under the same string keys. Secret entries hold
        /// plaintext after a normal load.
        /// </summary>
        private Dictionary<string, string> properties = new Dictionary<string, string>();

        /// <summary>
        /// Each Settings key is added even when the registry read returns null. Secret keys are
        /// added only when an encrypted value exists. A failed read or decryption is logged, and
        /// loading continues with the next key.
        /// </summary>
        public ApplicationProperties() {
            foreach (Settings key in Enum.GetValues(typeof(Settings))) {
                try {
                    properties.Add(key.ToString(), RegistryUtils.ReadString(key.ToString()));
                } catch (Exception e) {
                    log.Error("Error loading setting", e);
                }
            }
            foreach (SecretSettings key in Enum.GetValues(typeof(SecretSettings))) {
                try {
                    string encStr = RegistryUtils.ReadString(key.ToString());
                    if (encStr != null) {
                        properties.Add(key.ToString(), CryptoUtils.DecryptString(encStr));
                    }
                } catch (Exception e) {
                    log.Fatal("Error loading setting", e);
                }
            }
        }

        /// <summary>
        /// Resolves the CallbackPort setting in three ways, in order: a positive integer is used
        /// directly; a "min-max" pair searches that range; anything else searches upward from
        /// 49152.
        /// </summary>
        public int SearchCallbackPort() {
            int singleVal = 0;
            // Example: "5000" returns 5000. "0" parses but fails the positive check, so it falls
            // through to the range test.
            if (int.TryParse(Get(Settings.CallbackPort), out singleVal) && singleVal > 0) return singleVal;
            // Example: "5000-5100" splits into two parts and calls GetAvailablePort(5000, 5100). A
            // single part or non-numeric parts fall through to the 49152 search.
            string[] deltaPorts = Get(Settings.CallbackPort).Split('-');
            if (deltaPorts != null && deltaPorts.Length == 2) {
                int dmin = 0;
                int dmax = 0;
                if (int.TryParse(deltaPorts[0], out dmin) && int.TryParse(deltaPorts[1], out dmax)) {
                    return GetAvailablePort(dmin, dmax);
                }

            }
            return GetAvailablePort(49152);
        }

        /// <summary>
        /// Collects the local ports in use from active TCP connections, TCP listeners and UDP
        /// listeners. It returns the first candidate counting up from startingPort that appears in
        /// none of them.
        /// </summary>
        public int GetAvailablePort(int startingPort, int maxPort = 0) {
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            IEnumerable<int> tcpConnectionPorts = maxPort == 0 ? ipGlobalProperties.GetActiveTcpConnections().Where(n => n.LocalEndPoint.Port >= startingPort).Select(n => n.LocalEndPoint.Port) : ipGlobalProperties.GetActiveTcpConnections().Where(n => n.LocalEndPoint.Port >= startingPort && n.LocalEndPoint.Port <= maxPort).Select(n => n.LocalEndPoint.Port);
            IEnumerable<int> tcpListenerPorts = ipGlobalProperties.GetActiveTcpListeners().Where(n => n.Port >= startingPort).Select(n => n.Port);
            IEnumerable<int> udpListenerPorts = ipGlobalProperties.GetActiveUdpListeners().Where(n => n.Port >= startingPort).Select(n => n.Port);

            // Candidates run from startingPort through startingPort + 65534. If all are taken,
            // FirstOrDefault yields 0.
            int port = Enumerable.Range(startingPort, UInt16.MaxValue).Where(
                i => !tcpConnectionPorts.Contains(i)).Where(
                    i => !tcpListenerPorts.Contains(i)).Where(
                        i => !udpListenerPorts.Contains(i)).FirstOrDefault();

            return port;
        }

        /// <summary>
        /// Returns the 16-byte MD5 digest of the string's UTF-8 bytes.
        /// </summary>
        public byte[] Hash(string str) {
            using (MD5 md5 = MD5.Create()) {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(str));
            }
        }

        /// <summary>
        /// Maps each decimal digit d to the character with code 97 + 2d. For example, "30" becomes
        /// 'g' (103) followed by 'a' (97).
        /// </summary>
        public static string GetAsOldPwd(string intValue) {
            string oldPwdStr = "";
            foreach (char kar in intValue) {
                // Int16.Parse throws on any non-digit character, so the whole input must be
                // digits.
                int charVal = 97 + (2 * Int16.Parse(kar.ToString()));
                oldPwdStr += ((char)charVal).ToString();
            }
            return oldPwdStr;
        }

        /// <summary>
        /// Returns null when no version is stored. Version.Parse throws on a malformed value.
        /// </summary>
        public Version GetVersion() {
            string value = Get(Settings.Version);
            if (value == null) return null;
            return Version.Parse(value);
        }
    }
}

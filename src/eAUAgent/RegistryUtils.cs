/*
 * Reads, writes and deletes values and subkeys under one fixed key in HKEY_LOCAL_MACHINE;
 * ReadString and DeleteKeySubtree can also take a path from the caller. Each call opens the base
 * key with RegistryView.Default, which follows the bitness of the process, and disposes it
 * afterwards.
 */
using Microsoft.Win32;

namespace eAU_Agent {
    public abstract class RegistryUtils {
        public static readonly string TIMECARD_KEY = @"SOFTWARE\REINER SCT\timeCard";

        /// <summary>
        /// Returns null when either the key or the value is missing; otherwise it returns the
        /// value's ToString, so a DWORD 5 comes back as "5".
        /// </summary>
        public static string ReadString(string registryKey, string key) {
            using (var view32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default)) {
                using (var timeCardKey = view32.OpenSubKey(registryKey, false)) {
                    if (timeCardKey == null)
                        return null;

                    var returnValue = timeCardKey.GetValue(key);

                    return returnValue?.ToString();
                }
            }

        }

        public static string ReadString(string key) {
            return ReadString(TIMECARD_KEY, key);
        }

        public static void WriteString(string key, string value) {
            using (var view32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default)) {
                var timeCardKey = view32.OpenSubKey(TIMECARD_KEY, true);

                // A missing key is created instead of failing, so the first write succeeds even
                // when the key does not exist yet.
                if (timeCardKey == null) {
                    timeCardKey = Registry.LocalMachine.CreateSubKey(RegistryUtils.TIMECARD_KEY);
                }

                timeCardKey.SetValue(key, value);

            }
        }

        public static void DeleteKey(string key) {
            using (var view32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default)) {
                // With false, DeleteValue does not throw when the value is missing.
                view32.OpenSubKey(TIMECARD_KEY, true)?.DeleteValue(key, false);
            }
        }

        public static void GenerateSubKey(string key, string value) {
            using (var view32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default)) {
                // Creates a subkey named key and stores a value with the same name inside it. For
                // ("A", "1") the result is subkey A holding value A = "1".
                view32.OpenSubKey(RegistryUtils.TIMECARD_KEY, true).CreateSubKey(key, true).SetValue(key, value);
            }
        }

        /// <summary>
        /// Protected, so subclasses of this abstract class can read values from the fixed key.
        /// </summary>
        protected static string GetTimeCardRegistryValue(string name) {
            return ReadString(TIMECARD_KEY, name);
        }

        /// <summary>
        /// Splits the path at its last backslash and deletes the last segment from the parent
        /// opened for writing. For example, "A\B\C" opens "A\B" and deletes "C" with all its
        /// subkeys.
        /// </summary>
        public static void DeleteKeySubtree(string keyPath) {
            using (var view32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default)) {
                var timeCardKey = view32.OpenSubKey(keyPath.Substring(0, keyPath.LastIndexOf("\\")), true);
                timeCardKey.DeleteSubKeyTree(keyPath.Substring(keyPath.LastIndexOf("\\") + 1));
            }
        }
    }
}

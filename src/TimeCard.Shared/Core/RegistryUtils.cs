/*
 * Reads, writes and deletes values and subkeys of the timeCard key in the local machine's
 * registry, default view. Each method opens the LocalMachine base key afresh and disposes it when
 * done. Reads give null when the key or value is missing, and writes create the timeCard key when
 * it is absent.
 */
using Microsoft.Win32;
using System;

namespace Brabenia.TimeCard.Core
{
    public abstract class RegistryUtils
    {
        public static readonly string TIMECARD_KEY = @"SOFTWARE\Northwind Systems\timeCard";

        public static string ReadString(string registryKey, string key)
        {
            // Try to open the key.
            using (RegistryKey localMachineRegistryKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default))
            {
                using (RegistryKey settingsKey = localMachineRegistryKey.OpenSubKey(registryKey, false))
                {
                    if (settingsKey == null)
                        return null;

                    object resultObject = settingsKey.GetValue(key);
                    // Any stored kind becomes text: a DWORD of 5 reads as "5".
                    return resultObject != null ? resultObject.ToString() : null;
                }
            }
        }


        /// <summary>
        /// Reads the value from the timeCard key itself.
        /// </summary>
        public static string ReadString(string key)
        {
            return ReadString(TIMECARD_KEY, key);
        }

        public static void WriteString(string key, string value)
        {
            // Try to open the key.
            using (RegistryKey localMachineRegistryKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default))
            {
                RegistryKey settingsKey = localMachineRegistryKey.OpenSubKey(TIMECARD_KEY, true);

                // The first write creates the timeCard key; later writes open it writable.
                if (settingsKey == null)
                    settingsKey = Registry.LocalMachine.CreateSubKey(TIMECARD_KEY);


                // A string value is stored as REG_SZ, replacing any value of that name.
                settingsKey.SetValue(key, value);

            }
        }

        public static void DeleteKey(string key)
        {
            // Try to open the key.
            using (RegistryKey localMachineRegistryKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default))
            {
                RegistryKey settingsKey = localMachineRegistryKey.OpenSubKey(TIMECARD_KEY, true);
                // Removes a value, not a key; with false, a missing value throws nothing.
                if (settingsKey != null)
                    settingsKey.DeleteValue(key, false);
            }
        }

        public static void GenerateSubKey(string key, string value)
        {
            using (RegistryKey localMachineRegistryKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default))
            {
                RegistryKey settingsKey = localMachineRegistryKey.OpenSubKey(TIMECARD_KEY, true);
                RegistryKey subKey = settingsKey.CreateSubKey(key, true);
                // The subkey and its value share the name, so GenerateSubKey("X", "1") gives
                // timeCard\X holding X = "1". CreateSubKey also opens an existing subkey for
                // writing.
                subKey.SetValue(key, value);
            }
        }

        protected static string GetTimeCardRegistryValue(string name)
        {
            return ReadString(TIMECARD_KEY, name);
        }

        public static void DeleteKeySubtree(string keyPath)
        {
            // Try to open the key.
            using (RegistryKey localMachineRegistryKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default))
            {
                // keyPath needs a backslash: the part before the last one is opened for writing,
                // and the part after names the subtree removed with all its subkeys.
                RegistryKey settingsKey = localMachineRegistryKey.OpenSubKey(keyPath.Substring(0, keyPath.LastIndexOf(@"\")), true);
                settingsKey.DeleteSubKeyTree(keyPath.Substring(keyPath.LastIndexOf(@"\") + 1));
            }
        }
    }
}

/*
 * Keeps the installer's registry and configuration records. It writes and deletes the Windows
 * uninstall entry, reads the stored version, and fills default settings through MainWindow.Config
 * on a first install. GenerateIfNotExisting writes paths and generated values only while no
 * version is recorded, so an existing installation keeps its settings.
 */
using Microsoft.Win32;
using Brabenia.TimeCard.Core;
using TcCore.utils;
using MainWindow = global::Installer.MainWindow;

namespace Brabenia.TimeCard.Installer.Sys {
    public class RegistryInstall {
        #region INSTALLPATH WORKINGDIREKTORY
        /// <summary>
        /// Both defaults are read once, when the class is first used, so later changes to the
        /// defaults are not seen here.
        /// </summary>
        public static readonly string INSTALLPATH = MainWindow.Config.GetDefaultValue(Settings.InstallPath);
        public static readonly string WORKINGDIREKTORY = MainWindow.Config.GetDefaultValue(Settings.WorkingPath);
        #endregion

        #region Registry Generation
        /// <summary>
        /// Creates or opens the "timeCard 10" key under the machine-wide uninstall list and points
        /// UninstallString at Installer.exe in the install path read from the registry, wrapped in
        /// double quotes.
        /// </summary>
        public static void GenerateUninstallEntry() {
            string InstallPath = RegistryUtils.ReadString(Settings.InstallPath.ToString());
            string uninstallRegKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

            using (RegistryKey inst = Registry.LocalMachine.OpenSubKey(uninstallRegKey, true)) {
                RegistryKey sk1 = inst.CreateSubKey("timeCard 10");
                sk1.SetValue("DisplayName", "timeCard 10");
                sk1.SetValue("Publisher", "DALTAVIK SCT");
                sk1.SetValue("UninstallString", "\"" + InstallPath + "\\Installer.exe" + "\"");
            }
        }

        public static string GetCurrentVersion() {
            string v = RegistryUtils.ReadString("Version");
            return v;
        }

        /// <summary>
        /// Returns true for any non-null key and false for null.
        /// </summary>
        public static bool checkIfKeyExists(RegistryKey subKey) {
            bool keyStatus = true;
            if (subKey == null) {
                keyStatus = false;
            }
            return keyStatus;
        }

        public static void GenerateTimeCardReg() {
            MainWindow.Config.Add(Settings.InstallState, "0");
        }

        /// <summary>
        /// Always resets the install state to "0" first. Install path, working path, backup path
        /// and AppId are written only when no Version value is stored, and the backup path and
        /// AppId only when still empty, so the generated 32-character AppId is never replaced.
        /// </summary>
        public static void GenerateIfNotExisting(string version, string path = null) {
            GenerateTimeCardReg();

            if (RegistryUtils.ReadString("Version") == null) {
                if (path == null) {
                    path = INSTALLPATH;
                }
                MainWindow.Config.Add(Settings.InstallPath, path);
                MainWindow.Config.Add(Settings.WorkingPath, WORKINGDIREKTORY);

                if (string.IsNullOrEmpty(MainWindow.Config.Get(Settings.BackupPath, string.Empty))) {
                    MainWindow.Config.Add(Settings.BackupPath, DefaultValues.BackupPath);
                }

                if (string.IsNullOrEmpty(MainWindow.Config.Get(SecretSettings.AppId, string.Empty))) {
                    MainWindow.Config.Add(SecretSettings.AppId, RandomDomainsavePasswordGenerator.GetSavePassword(32));
                }
            }
        }

        public static void DeleteTimeCardRegistryEntries() {
            string rootPath = @"SOFTWARE\DALTAVIK SCT";

            // The null-conditional call skips deletion when the parent key is missing.
            // DeleteSubKey still throws if the child key is absent or has subkeys of its own.
            using (RegistryKey inst = Registry.LocalMachine.OpenSubKey(rootPath, true)) {
                inst?.DeleteSubKey("timeCard");
            }

            string uninstallRegKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

            using (RegistryKey inst = Registry.LocalMachine.OpenSubKey(uninstallRegKey, true)) {
                inst?.DeleteSubKey("timeCard 10");
            }
        }

        /// <summary>
        /// Set the current install state via registry.
        /// </summary>
        /// <param name="state">State of installation/upgrade.</param>
        public static void SetInstallState(int state) {
            // Stores the number as its decimal string, in the same setting that
            // GenerateTimeCardReg resets to "0".
            MainWindow.Config.Add(Settings.InstallState, state.ToString());
        }
        #endregion
    }
}

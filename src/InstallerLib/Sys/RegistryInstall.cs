/*
 * Writes and removes the installer's registry entries and its InstallerNew.Config values.
 * GenerateIfNotExisting always records install state "0". Only when no "Version" value can be read
 * does it also fill in the install path, working path, backup path and app id, and it keeps any
 * backup path or app id already set. GenerateUninstallEntry registers the product under the
 * Windows Uninstall key, pointing at Installer.exe in the stored install path.
 * DeleteTimeCardRegistryEntries removes that entry and the product key, and SetInstallState
 * overwrites the state value.
 */
using System;
using Microsoft.Win32;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.Installer;
using TcCore.utils;

namespace Brabenia.TimeCard.Installer.Sys {
public class RegistryInstall {
    /// <summary>
    /// Both defaults are read from InstallerNew.Config before any member of this class runs, so that
    /// config must exist by then.
    /// </summary>
    public static readonly string INSTALLPATH = global::Brabenia.TimeCard.InstallerLib.InstallerNew.Config.GetDefaultValue(Settings.InstallPath);
    public static readonly string WORKINGDIREKTORY = global::Brabenia.TimeCard.InstallerLib.InstallerNew.Config.GetDefaultValue(Settings.WorkingPath);

    public static void GenerateUninstallEntry() {
        // If no install path is stored, this is null and the uninstall string becomes just
        // "\Installer.exe" in quotes.
        var installpath = RegistryUtils.ReadString(Settings.InstallPath.ToString());
        string registryUninstallKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        // CreateSubKey opens the key or creates it, and writing under LocalMachine needs
        // administrative rights.
        using (RegistryKey hklmRegKey = Registry.LocalMachine.CreateSubKey(registryUninstallKeyName)) {
            var         uninstallkeySubkey    = hklmRegKey.CreateSubKey("timeCard 10");
            uninstallkeySubkey.SetValue("DisplayName", "timeCard 10");
            uninstallkeySubkey.SetValue("Publisher",   "Example Vendor");
            // The path is quoted so that spaces survive; for example C:\Program Files\X becomes
            // "C:\Program Files\X\Installer.exe".
            uninstallkeySubkey.SetValue("UninstallString", "\"" + installpath + "\\Installer.exe\"");
        }
    }

    public static string GetCurrentVersion() {
        return RegistryUtils.ReadString("Version");
    }

    /// <summary>
    /// Checks only the reference: any non-null key gives true and null gives false, without
    /// touching the registry.
    /// </summary>
    public static bool checkIfKeyExists(RegistryKey subKey) {
        var isExists = true;
        if(subKey == null) {
            isExists = false;

        }
        return isExists;

    }

    public static void GenerateTimeCardReg() {
        global::Brabenia.TimeCard.InstallerLib.InstallerNew.Config.Add(Settings.InstallState, "0");
    }

    public static void GenerateIfNotExisting(string version, string path = null) {
        // Runs before the version check, so the state is reset to "0" even on an existing
        // installation.
        GenerateTimeCardReg();
        // A missing Version value marks a fresh install; otherwise none of the paths or secrets
        // below are touched.
        if (RegistryUtils.ReadString("Version") == null) {
            if (path == null) {
                path = INSTALLPATH;
            }
            global::Brabenia.TimeCard.InstallerLib.InstallerNew.Config.Add(Settings.InstallPath, path);
            global::Brabenia.TimeCard.InstallerLib.InstallerNew.Config.Add(Settings.WorkingPath, WORKINGDIREKTORY);
            // Get with an empty default lets an empty stored value count the same as an absent
            // one, so it gets replaced.
            if(string.IsNullOrEmpty(global::Brabenia.TimeCard.InstallerLib.InstallerNew.Config.Get(Settings.BackupPath, string.Empty))) {
                global::Brabenia.TimeCard.InstallerLib.InstallerNew.Config.Add(Settings.BackupPath, DefaultValues.BackupPath);
            }
            if(string.IsNullOrEmpty(global::Brabenia.TimeCard.InstallerLib.InstallerNew.Config.Get(SecretSettings.AppId, string.Empty))) {
                // A new app id is generated only when none is stored, so an existing one survives
                // reinstalls.
                global::Brabenia.TimeCard.InstallerLib.InstallerNew.Config.Add(SecretSettings.AppId, RandomDomainsavePasswordGenerator.GetSavePassword(32));
            }
        }
    }

    /// <summary>
    /// Each delete is skipped when its parent key is missing, and an absent child key is
    /// silently ignored.
    /// </summary>
    public static void DeleteTimeCardRegistryEntries() {
        string softwareRegKeyName = @"SOFTWARE\Northwind Systems";
        using (RegistryKey hklmRegKey = Registry.LocalMachine.OpenSubKey(softwareRegKeyName, true)) {
            // DeleteSubKey with false does not throw for a missing key, but it still throws
            // InvalidOperationException if "timeCard" has subkeys of its own.
            if (hklmRegKey != null)
                hklmRegKey.DeleteSubKey("timeCard", false);
        }
        string registryUninstallKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        using (RegistryKey uninstallRegKey = Registry.LocalMachine.OpenSubKey(registryUninstallKeyName, true)) {
            if (uninstallRegKey != null)
                uninstallRegKey.DeleteSubKey("timeCard 10", false);
        }

    }

    public static void SetInstallState(int state) {
        // Stored as a decimal string, for example 2 becomes "2".
        global::Brabenia.TimeCard.InstallerLib.InstallerNew.Config.Add(Settings.InstallState, state.ToString());
    }

}
}

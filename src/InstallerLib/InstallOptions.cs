namespace Brabenia.TimeCard.InstallerLib
{
    /// <summary>
    /// How InstallerNew.Install runs. The defaults are those of the GUI installer; the silent
    /// installer's flags change them. Where a rule would stop the installation (too few processor
    /// cores, an outdated installer, an existing database, no automatic backup), the option is the
    /// answer that a silent installation gives, and the GUI asks the user with it as the default.
    /// </summary>
    public class InstallOptions
    {
        /// <summary>Typical: the local SQL Server Express instance that the installer sets up; otherwise the custom server of SetCustomSQLServer.</summary>
        public bool IsTypicalInstall { get; set; } = true;

        /// <summary>timeCard is installed already (InstallerNew.IsUpdate): its databases are updated, not created.</summary>
        public bool IsUpdate { get; set; }

        /// <summary>The partner number ("TCP" and four characters), stored as the partner's token; empty for none.</summary>
        public string TCPNumber { get; set; }

        /// <summary>Goes on although the machine has fewer processor cores than required.</summary>
        public bool IgnoreNotEnoughCoresError { get; set; }

        /// <summary>Goes on although this installer's release is more than two months old.</summary>
        public bool Ignore2MonthError { get; set; }

        /// <summary>On a fresh installation, drops the timeCard databases that the server holds already (false: updates them).</summary>
        public bool OverrideExistingDB { get; set; } = true;

        /// <summary>Updates the databases without the automatic backup before it (false: backs both up first, and stops if that fails).</summary>
        public bool ContinueWithoutAutomaticBackup { get; set; } = true;
    }

    /// <summary>
    /// How InstallerNew.Uninstall runs.
    /// </summary>
    public class UninstallOptions
    {
        /// <summary>Typical: the databases lie in the local instance, whose data files are removed with them.</summary>
        public bool IsTypicalInstall { get; set; } = true;

        /// <summary>Stops the timeCard services and web sites first.</summary>
        public bool KillProcesses { get; set; } = true;

        /// <summary>Drops the TIMECARD and eAU_TIMECARD databases too (the backups stay).</summary>
        public bool RemoveDB { get; set; }
    }
}

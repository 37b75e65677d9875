namespace InstallerLib
{
    /// <summary>
    /// The exit codes of the silent installer: 0 when everything went through, otherwise the code
    /// of the first failure.
    /// </summary>
    public enum EInstallerErrorCode
    {
        Success = 0,
        /// <summary>A flag or its value is wrong; nothing was changed.</summary>
        InvalidArguments = 1,
        /// <summary>An unexpected exception.</summary>
        InternalError = 2,
        /// <summary>The machine has too few processor cores (see InstallOptions.IgnoreNotEnoughCoresError).</summary>
        NotEnoughCores = 3,
        /// <summary>The installer's release is more than two months old (see InstallOptions.Ignore2MonthError).</summary>
        InstallerOutdated = 4,
        /// <summary>The automatic backup before the database update failed.</summary>
        BackupFailed = 5,
        /// <summary>The program files could not be copied into the installation folder.</summary>
        CopyFailed = 6,
        /// <summary>The web server (IIS features, application pool, sites, certificates) could not be set up.</summary>
        IISFailed = 7,
        /// <summary>The SQL Server instance could not be set up or started, or the custom server is not usable.</summary>
        SQLServerFailed = 8,
        /// <summary>A database could not be created or updated.</summary>
        DatabaseFailed = 9,
        /// <summary>The timeCard services or web sites could not be started.</summary>
        ServicesFailed = 10,
        /// <summary>A part of timeCard could not be removed.</summary>
        UninstallFailed = 11,
    }
}

namespace InstallerLib.Utils
{
    /// <summary>
    /// The exit code of an installer run, passed through Install and Uninstall so that every step
    /// can set it.
    /// </summary>
    public class ExitResult
    {
        public int exitCode = (int)EInstallerErrorCode.Success;

        public void SetExitCode(EInstallerErrorCode code)
        {
            exitCode = (int)code;
        }

        /// <summary>
        /// Sets the code only while no failure is recorded, so the first failure is the one reported.
        /// </summary>
        public void SetExitCodeIfSuccess(EInstallerErrorCode code)
        {
            if (exitCode == (int)EInstallerErrorCode.Success)
                exitCode = (int)code;
        }
    }
}

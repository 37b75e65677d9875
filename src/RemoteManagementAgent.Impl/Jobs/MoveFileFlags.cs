using System;

namespace Welrodex.Tc10RemoteManagementAgent.Jobs
{
    /// <summary>
    /// dwFlags of kernel32 MoveFileEx.
    /// </summary>
    [Flags]
    internal enum MoveFileFlags : uint
    {
        /// <summary>
        /// MOVEFILE_DELAY_UNTIL_REBOOT: the move (or, with no new name, the deletion) happens at the
        /// next restart.
        /// </summary>
        DelayUntilReboot = 0x00000004
    }
}

using System;

namespace Brabenia.TimeCard.InstallerLib.Utils
{
    /// <summary>How far an installation or uninstallation is, from 0 to 100.</summary>
    public class InstallProgressEventArgs : EventArgs
    {
        public int Progress { get; set; }
    }

    /// <summary>A line for the installer's log window.</summary>
    public class MessageAddedEventArgs : EventArgs
    {
        public string Message { get; set; }

        /// <summary>A long message (a serialized exception): the window shows only its end.</summary>
        public bool OnlyLastCharacters { get; set; }
    }

    /// <summary>
    /// A SQL Server of the customer's own, instead of the local instance of a typical installation:
    /// the host (name or address, "host,port" allowed), the instance, and a login with the server
    /// role sysadmin.
    /// </summary>
    public class CustomSQLServerData
    {
        public string HostName { get; set; }
        public string InstanceName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}

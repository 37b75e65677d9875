using Brabenia.TimeCard.Core;

namespace Brabenia.TimeCard.InstallerLib
{
    /// <summary>
    /// The SQL Server login with which the database update scripts (GenerateUpdateSkripts) work:
    /// they read the server, database and administrator login from the settings Hostname,
    /// Instance, Database, Username and Password, which this class fills from the installer's own
    /// SQL settings.
    /// </summary>
    public static class SQLServerHelper
    {
        /// <summary>
        /// Points the update scripts at the installer's SQL Server and administrator: sa of the local
        /// instance for a typical installation, else the custom server's login (SQLDbUser, whose
        /// password the installer keeps as AppId). A port (SQLPort, or "host,port" in SQLHost) goes
        /// after the instance, as the scripts connect to "Hostname\Instance".
        /// </summary>
        public static void ChangeSaUserToCustomUser(bool isTypicalInstall)
        {
            ApplicationProperties config = InstallerNew.Config;
            string host = config.Get(Settings.SQLHost);
            string port = config.Get(Settings.SQLPort);
            int comma = host == null ? -1 : host.IndexOf(',');
            if (comma >= 0)
            {
                port = host.Substring(comma + 1);
                host = host.Substring(0, comma);
            }
            string instance = config.Get(Settings.SQLServer);
            if (!string.IsNullOrWhiteSpace(port))
                instance += "," + port.Trim();

            config.Add(Settings.Hostname, host);
            config.Add(Settings.Instance, instance);
            config.Add(Settings.Database, config.Get(Settings.SQLDatabase));
            config.Add(Settings.Username, isTypicalInstall ? DefaultValues.SQLDbUser : config.Get(Settings.SQLDbUser));
            config.Add(SecretSettings.Password, config.Get(SecretSettings.AppId));
        }
    }
}

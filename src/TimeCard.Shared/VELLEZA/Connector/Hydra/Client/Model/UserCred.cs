using Newtonsoft.Json;

namespace VELLEZA.Connector.Hydra.Client.Model
{
    /// <summary>
    /// UserCred
    /// </summary>
    public class UserCred
    {
        /// <summary>
        /// Username
        /// </summary>
        /// <value>Username</value>
        public string Username { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        /// <value>Password</value>
        public string Password { get; set; }
    }
}

/*
 * Keeps the agent's stored credentials for the local time-card web application working and moves
 * them off the default password. Execute first runs CheckTimeCardPort, which may rewrite a
 * localhost URL from the IIS port. Then, only while the stored username and password still equal
 * the defaults, it logs in over HTTP, sets a random password, stores it and logs out.
 * FixTimeCardConnection writes the default password hash straight into the application's SQL
 * database, stores the default credentials and then calls Execute, so the default is replaced
 * right away. Both paths read and write the same "timecard" credential entry.
 */
using System;
using System.Data.SqlClient;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using Welrodex.Tc10RemoteManagementAgent.Info;
using log4net;
using Newtonsoft.Json;

namespace Welrodex.Tc10RemoteManagementAgent.Jobs
{
    public class CheckTimeCardConnectionJob
    {
        public static readonly ILog Logger = LogManager.GetLogger(typeof(CheckTimeCardConnectionJob));

        /// <summary>
        /// Throws ApplicationException when login or SetPassword is rejected, and returns quietly
        /// when the credentials are incomplete or no longer the defaults.
        /// </summary>
        public static async Task Execute()
        {
            // Runs first so that the URL used for the login below already reflects the current IIS
            // port.
            var credsOrg = CheckTimeCardPort();

            if (string.IsNullOrEmpty(credsOrg.Username) || string.IsNullOrEmpty(credsOrg.Password) || string.IsNullOrEmpty(credsOrg.Url))
            {
                Logger.Warn("No authentication information configured for timeCard 10");
                return;
            }
            Logger.InfoFormat("Configured timeCard 10 user: {0}, url: {1}", credsOrg.Username, credsOrg.Url);

            // Check whether timeCard password is too weak...
            if (credsOrg.Username != Startup.DefUsernameTimeCard || credsOrg.Password != Startup.DefPasswordTimeCard)
                return;

            // Change password if still default...
            string pw = GeneratePassword(30);

            // The same client instance sends the login, SetPassword and logout requests.
            using (var client = TimecardInfo.CreateClient())
            {
                string url = $"{credsOrg.Url}/Home/Login";
                var req = new HttpRequestMessage()
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Post,
                    Content = new StringContent($"Username={Uri.EscapeDataString(credsOrg.Username)}&Password={Uri.EscapeDataString(credsOrg.Password)}", System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")
                };
                Logger.InfoFormat("Login to timeCard 10: {0}", url);
                var response = await client.SendAsync(req);
                // A failed login throws before the try block, so no logout request is sent in that
                // case.
                if (!response.IsSuccessStatusCode)
                {
                    Logger.WarnFormat("Login to timecard 10 \"{0}\" failed", url);
                    throw new ApplicationException("Login failed");
                }

                // The finally block sends the logout whether SetPassword succeeds or throws.
                try
                {
                    url = $"{credsOrg.Url}/Home/SetPassword";
                    // Only the new password is sent, as JSON of the form {"password": "..."}.
                    req = new HttpRequestMessage()
                    {
                        RequestUri = new Uri(url),
                        Method = HttpMethod.Post,
                        Content = new StringContent(JsonConvert.SerializeObject(new { password = pw }), System.Text.Encoding.UTF8, "application/json")
                    };
                    Logger.DebugFormat("SetPassword of timeCard RMM user: {0}", url);
                    response = await client.SendAsync(req);
                    if (!response.IsSuccessStatusCode)
                    {
                        Logger.WarnFormat("SetPassword of timecard RMM user failed: {0}", url);
                        throw new ApplicationException("SetPassword failed");
                    }

                    // The new password is stored only after the server accepted it, so a rejected
                    // change leaves the stored default in place for the next run.
                    credsOrg.Password = pw;
                    Persistence.StoreCredentials("timecard", credsOrg);
                    Logger.Info("Successfully changed password of timeCard RMM user");
                }
                finally
                {
                    url = $"{credsOrg.Url}/Home/Logout";
                    req = new HttpRequestMessage()
                    {
                        RequestUri = new Uri(url),
                        Method = HttpMethod.Get
                    };
                    Logger.DebugFormat("Logout from timeCard 10: {0}", url);
                    // A failed logout is only logged, so it does not replace an exception thrown
                    // by the try block.
                    response = await client.SendAsync(req);
                    if (!response.IsSuccessStatusCode)
                    {
                        Logger.WarnFormat("Logout from timecard 10 \"{0}\" failed", url);
                    }
                }
            }
        }

        /// <summary>
        /// For example, 30 random bytes give a 40-character Base64 string, since every 3 bytes
        /// encode to 4 characters; 30 divides by 3, so no '=' padding appears.
        /// </summary>
        private static string GeneratePassword(int len)
        {
            using (var rng = new RNGCryptoServiceProvider())
            {
                var data = new byte[len];
                rng.GetBytes(data);
                return Convert.ToBase64String(data);
            }
        }

        /**
         * Make sure RMM user has correct port (timeCard may store a random port independent of the IIS port).
         */
        private static StoredCredentials CheckTimeCardPort()
        {
            var creds = Persistence.ReadCredentials("timecard");
            if (string.IsNullOrEmpty(creds.Username) || string.IsNullOrEmpty(creds.Password))
            {
                Logger.Warn("No authentication information configured for timeCard 10");
                return creds;
            }

            if (string.IsNullOrEmpty(creds.Url) || creds.Url.StartsWith("https://localhost"))
            {
                var port = IISInfo.GetTimeCardPort();
                // A port of zero or less leaves the URL unchanged.
                if (port > 0)
                {
                    var timecardUrl = "https://localhost";
                    if (port != 443)
                        timecardUrl += ":" + port;

                    // Storage is written only when the URL actually changes.
                    if (timecardUrl != creds.Url)
                    {
                        Logger.InfoFormat("Changing timeCard url to {0}", timecardUrl);
                        creds.Url = timecardUrl;
                        Persistence.StoreCredentials("timecard", creds);
                    }
                }
            }

            return creds;
        }

        /**
         * Also used in setup to fix timeCard password with default (less secure)
         */
        public static async Task<bool> FixTimeCardConnection()
        {
            StoredCredentials creds;

            // If reading fails, a blank entry holding only the localhost URL is used, and the
            // default username and password are filled in further down.
            try
            {
                creds = Persistence.ReadCredentials("timecard");
            }
            catch (Exception)
            {
                creds = new StoredCredentials()
                {
                    Url = "https://localhost"
                };
            }

            // Directly access DB, as timeCard may reject login, if password is too insecure...
            var instName = Startup.GetSetting("sql-server-connection", "AppSettings", ".\\SQLTIMECARD");
            var dbName = Startup.GetSetting("timecard-database", "AppSettings", "TIMECARD");
            // Windows integrated authentication is used, and the instance and database names come
            // from app settings, falling back to the defaults given above.
            using (var conn = new SqlConnection($"Server={instName}; Database={dbName}; Trusted_Connection=True;"))
            {
                await conn.OpenAsync();

                // Only for robustness: check whether user still exists...
                using (var cmd = new SqlCommand("select count(*) from tblUSER where UserName = @un", conn))
                {
                    // The parameter size equals the length of the username bound to it.
                    cmd.Parameters.Add(new SqlParameter("@un", System.Data.SqlDbType.NVarChar, Startup.DefUsernameTimeCard.Length)).Value = Startup.DefUsernameTimeCard;
                    cmd.Prepare();
                    // count(*) comes back as an int, and zero means the default user is gone, so
                    // nothing is changed and false is returned.
                    int res = (int)await cmd.ExecuteScalarAsync();
                    if (res == 0)
                    {
                        Logger.InfoFormat("Standard user {0} is not available in db", Startup.DefUsernameTimeCard);
                        return false;
                    }
                }

                // The new password hash and a zero failed-login count are written in one
                // statement.
                using (var cmd = new SqlCommand("update tblUSER set Password = @pw, FailedLogins = 0 where UserName = @un", conn))
                {
                    // Will convert the string of hex bytes to the actual byte sequence...
                    var pwBytes = new byte[Startup.DefPasswordHashTimeCard.Length / 2];
                    // Each pair of hex characters becomes one byte, so "A1FF" gives {0xA1, 0xFF};
                    // with an odd length, the integer division drops the last character.
                    for (int i = 0; i < pwBytes.Length; ++i)
                    {
                        pwBytes[i] = Convert.ToByte(Startup.DefPasswordHashTimeCard.Substring(i * 2, 2), 16);
                    }

                    cmd.Parameters.Add(new SqlParameter("@pw", System.Data.SqlDbType.VarBinary, pwBytes.Length)).Value = pwBytes;
                    cmd.Parameters.Add(new SqlParameter("@un", System.Data.SqlDbType.NVarChar, Startup.DefUsernameTimeCard.Length)).Value = Startup.DefUsernameTimeCard;
                    cmd.Prepare();
                    await cmd.ExecuteNonQueryAsync();
                }
            }

            // The stored password must equal the default here, because Execute only changes the
            // password when it finds the default credentials.
            creds.Username = Startup.DefUsernameTimeCard;
            creds.Password = Startup.DefPasswordTimeCard;
            Persistence.StoreCredentials("timecard", creds);

            // Exceptions from Execute reach the caller, so true means the database update ran and
            // Execute did not throw.
            await Execute();

            return true;
        }
    }
}

/*
 * Keeps this agent's identity and secrets in one JSON file per system name under the ProgramData
 * folder. The Username, Password, BearerToken, RefreshToken and Data fields are encrypted with
 * Windows DPAPI and stored as Base64. The static constructor runs before any member is used: it
 * loads the "system" file, creates a SystemId if there is none, and writes the file back.
 * StoreCredentials and ReadCredentials are exact inverses on those five fields. Both put the
 * static SystemId and CustomerId in place of the record's values whenever the static values are
 * non-empty, and both lock on the Persistence type.
 */
using Newtonsoft.Json;
using System;

namespace Welrodex.Tc10RemoteManagementAgent.Credentials
{
    public class Persistence
    {
        public static readonly string SystemId;
        public static string CustomerId { get; private set; }
        /// <summary>
        /// While this runs, SystemId and CustomerId are still null, so the ReadCredentials and
        /// StoreCredentials calls here keep the record's own ids. If only CustomerId is missing,
        /// the file is still rewritten, using the SystemId that was read from it.
        /// </summary>
        static Persistence()
        {
            try
            {
                StoredCredentials storedCredentials = ReadCredentials("system");
                if (string.IsNullOrEmpty(storedCredentials.SystemId) || string.IsNullOrEmpty(storedCredentials.CustomerId))
                {
                    if (string.IsNullOrEmpty(storedCredentials.SystemId))
                    {
                        // Sixteen random bytes become 32 lowercase hex digits. For example, bytes
                        // 0A FF give "0A-FF", which becomes "0aff" once the dashes are removed and
                        // the text is lowercased.
                        SystemId = BitConverter.ToString(GenerateRandomCryptographicKey(16)).Replace("-", "").ToLower();
                        storedCredentials.SystemId = SystemId;
                    }
                    StoreCredentials("system", storedCredentials);
                }
                SystemId = storedCredentials.SystemId;
                CustomerId = storedCredentials.CustomerId;
            }
            catch (Exception)
            {
                // This path runs on any exception, such as a missing file, bad JSON, or data that
                // cannot be unprotected. It replaces the whole record with a new SystemId and
                // leaves CustomerId null.
                StoredCredentials storedCredentials = new StoredCredentials()
                {
                    SystemId = BitConverter.ToString(GenerateRandomCryptographicKey(16)).Replace("-", "").ToLower(),
                };
                SystemId = storedCredentials.SystemId;
                CustomerId = storedCredentials.CustomerId;
                StoreCredentials("system", storedCredentials);
            }
        }

        /// <summary>
        /// ReadCredentials puts the static CustomerId in place of the file's value when the static
        /// one is non-empty. So this call only picks up the stored value while CustomerId is null
        /// or empty.
        /// </summary>
        public static void InitCustomerId()
        {
            CustomerId = ReadCredentials("system").CustomerId;
        }
        /// <summary>
        /// This is a read-modify-write under one lock. The nested locks in ReadCredentials and
        /// StoreCredentials are taken again by the same thread, which Monitor allows.
        /// </summary>
        public static void InitCustomerId(string id)
        {
            // make thread safe
            lock (typeof(Persistence))
            {
                CustomerId = id;
                StoredCredentials creds = ReadCredentials("system");
                creds.CustomerId = id;
                StoreCredentials("system", creds);
            }
        }
        /// <summary>
        /// StoredCredentials is a struct, so the encryption below changes only this method's copy
        /// and the caller's record stays plaintext. Null or empty fields are written as they are.
        /// </summary>
        public static void StoreCredentials(string system, StoredCredentials creds)
        {
            // make thread safe
            lock (typeof(Persistence))
            {
                if (!string.IsNullOrEmpty(creds.Username))
                    creds.Username = Convert.ToBase64String(System.Security.Cryptography.ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(creds.Username), null, System.Security.Cryptography.DataProtectionScope.LocalMachine));
                if (!string.IsNullOrEmpty(creds.Password))
                    creds.Password = Convert.ToBase64String(System.Security.Cryptography.ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(creds.Password), null, System.Security.Cryptography.DataProtectionScope.LocalMachine));
                if (!string.IsNullOrEmpty(creds.BearerToken))
                    creds.BearerToken = Convert.ToBase64String(System.Security.Cryptography.ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(creds.BearerToken), null, System.Security.Cryptography.DataProtectionScope.LocalMachine));
                if (!string.IsNullOrEmpty(creds.RefreshToken))
                    creds.RefreshToken = Convert.ToBase64String(System.Security.Cryptography.ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(creds.RefreshToken), null, System.Security.Cryptography.DataProtectionScope.LocalMachine));
                if (!string.IsNullOrEmpty(creds.Data))
                    creds.Data = Convert.ToBase64String(System.Security.Cryptography.ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(creds.Data), null, System.Security.Cryptography.DataProtectionScope.LocalMachine));
                if (!string.IsNullOrEmpty(SystemId))
                    creds.SystemId = SystemId;
                if (!string.IsNullOrEmpty(CustomerId))
                    creds.CustomerId = CustomerId;
                // The system name is put into the path unchanged. For example, "system" gives
                // ...\system.credentials.
                string filename = Environment.ExpandEnvironmentVariables(string.Format("%ProgramData%\\Welrodex\\Remote Management Agent für timeCard 10\\{0}.credentials", system));
                // Nothing happens here if the folder already exists.
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filename));
                System.IO.File.WriteAllText(filename, JsonConvert.SerializeObject(creds, new JsonSerializerSettings() { DateParseHandling = DateParseHandling.None }));
            }
        }
        /// <summary>
        /// Throws ApplicationException when the file is missing. Base64 and DPAPI errors are passed
        /// on to the caller.
        /// </summary>
        public static StoredCredentials ReadCredentials(string system)
        {
            // make thread safe
            lock (typeof(Persistence))
            {
                string fileName = Environment.ExpandEnvironmentVariables(string.Format("%ProgramData%\\Welrodex\\Remote Management Agent für timeCard 10\\{0}.credentials", system));
                if (!System.IO.File.Exists(fileName))
                    throw new ApplicationException("Credentials file not found: " + fileName);
                // DateParseHandling.None keeps date-like text, such as the expiry fields, exactly
                // as stored instead of letting Json.NET turn it into a date and format it again.
                StoredCredentials creds = JsonConvert.DeserializeObject<StoredCredentials>(System.IO.File.ReadAllText(fileName), new JsonSerializerSettings() { DateParseHandling = DateParseHandling.None });
                if (!string.IsNullOrEmpty(creds.Username))
                    creds.Username = System.Text.Encoding.UTF8.GetString(System.Security.Cryptography.ProtectedData.Unprotect(Convert.FromBase64String(creds.Username), null, System.Security.Cryptography.DataProtectionScope.LocalMachine));
                if (!string.IsNullOrEmpty(creds.Password))
                    creds.Password = System.Text.Encoding.UTF8.GetString(System.Security.Cryptography.ProtectedData.Unprotect(Convert.FromBase64String(creds.Password), null, System.Security.Cryptography.DataProtectionScope.LocalMachine));
                if (!string.IsNullOrEmpty(creds.BearerToken))
                    creds.BearerToken = System.Text.Encoding.UTF8.GetString(System.Security.Cryptography.ProtectedData.Unprotect(Convert.FromBase64String(creds.BearerToken), null, System.Security.Cryptography.DataProtectionScope.LocalMachine));
                if (!string.IsNullOrEmpty(creds.RefreshToken))
                    creds.RefreshToken = System.Text.Encoding.UTF8.GetString(System.Security.Cryptography.ProtectedData.Unprotect(Convert.FromBase64String(creds.RefreshToken), null, System.Security.Cryptography.DataProtectionScope.LocalMachine));
                if (!string.IsNullOrEmpty(creds.Data))
                    creds.Data = System.Text.Encoding.UTF8.GetString(System.Security.Cryptography.ProtectedData.Unprotect(Convert.FromBase64String(creds.Data), null, System.Security.Cryptography.DataProtectionScope.LocalMachine));
                // The in-memory ids take precedence over the values in the file.
                if (!string.IsNullOrEmpty(SystemId))
                    creds.SystemId = SystemId;
                if (!string.IsNullOrEmpty(CustomerId))
                    creds.CustomerId = CustomerId;
                return creds;
            }
        }
        /// <summary>
        /// Returns keyLength bytes from the cryptographic random generator, and the provider is
        /// disposed after use.
        /// </summary>
        public static byte[] GenerateRandomCryptographicKey(int keyLength)
        {
            using (System.Security.Cryptography.RNGCryptoServiceProvider cryptoProvider = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                var randomBytes = new byte[keyLength];
                cryptoProvider.GetBytes(randomBytes);
                return randomBytes;
            }
        }
    }

    /// <summary>
    /// Because this is a value type, every method gets its own copy of the record. Url, both expiry
    /// fields, SystemId and CustomerId are stored unencrypted.
    /// </summary>
    public struct StoredCredentials
    {
        public string SystemId;
        public string CustomerId;
        public string Url;
        public string Username;
        public string Password;
        public string BearerToken;
        public string BearerTokenExpires;
        public string RefreshToken;
        public string RefreshTokenExpires;
        public string Data;
    }
}

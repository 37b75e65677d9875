/*
 * Builds the HttpClient used to talk to the backend and obtains bearer tokens for it. CreateClient
 * fixes the proxy, redirect, cookie, timeout and API-key settings. Authenticate chooses between
 * reusing the stored bearer token, RefreshToken and Login. The latter two write new tokens into
 * the StoredCredentials they were given and return that same object, which Connector saves when
 * the token changed. A non-success response becomes UnauthorizedException for 401,
 * NotFoundException for 404, and otherwise an ApplicationException carrying the response body.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using Welrodex.Tc10RemoteManagementAgent.License;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Welrodex.Tc10RemoteManagementAgent
{
    public class HttpClientFactory
    {
        public static readonly ILog Logger = LogManager.GetLogger(typeof(HttpClientFactory));

        public static HttpClient CreateClient()
        {
            // The default proxy is used unless HTTP_PROXY holds a parseable URI, which then
            // replaces it. A malformed value is only logged, and the default stays.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            if (proxy == null)
                proxy = WebRequest.GetSystemWebProxy();
            var pstr = Environment.GetEnvironmentVariable("HTTP_PROXY");
            if (!string.IsNullOrWhiteSpace(pstr))
            {
                try
                {
                    var uri = new Uri(pstr);
                    proxy = new WebProxy(uri);
                }
                catch (Exception e)
                {
                    Logger.ErrorFormat("Malformed proxy address '{0}': {1}", pstr, e.Message);
                }
            }

            // Cookies are disabled and redirects are not followed. A 3xx response therefore
            // reaches the methods below as a non-success status and ends in their generic
            // ApplicationException branch.
            var handler = new HttpClientHandler
            {
                UseCookies = false,
                Proxy = proxy,
                AllowAutoRedirect = false
            };

            var client = new HttpClient(handler);
            client.Timeout = TimeSpan.FromSeconds(60);

            // The API key comes from the last entry of Startup.LicenseFiles and is sent as a
            // default header on every request from this client. Enumerable.Last throws
            // InvalidOperationException if that sequence is empty.
            var apikey = LicenceUtils.GetSetting(Startup.LicenseFiles.Last(), "api-key", "server");
            client.DefaultRequestHeaders.Add("x-segubox-api-key", apikey);
            return client;
        }

        public static async Task<StoredCredentials> Authenticate(HttpClient client, string backend, StoredCredentials creds)
        {
            // A bearer token is reused when it has no recorded expiry or expires more than five
            // minutes from now. For example, a token expiring at 10:30 is still used at 10:24 but
            // not at 10:26.
            if (!string.IsNullOrEmpty(creds.BearerToken)
                && (string.IsNullOrEmpty(creds.BearerTokenExpires) || DateTime.Parse(creds.BearerTokenExpires) > DateTime.Now + new TimeSpan(0, 5, 0)))
                return creds;

            // The refresh token gets the same five-minute margin. Any failure while refreshing,
            // including a 401, falls back to a full login with username and password.
            if (!string.IsNullOrEmpty(creds.RefreshToken)
                   && (string.IsNullOrEmpty(creds.RefreshTokenExpires) || DateTime.Parse(creds.RefreshTokenExpires) > DateTime.Now + new TimeSpan(0, 5, 0)))
            {
                try
                {
                    return await RefreshToken(client, backend, creds);
                }
                catch (Exception)
                {
                    return await Login(client, backend, creds);
                }
            }
            else
                return await Login(client, backend, creds);
        }

        public static async Task<StoredCredentials> RefreshToken(HttpClient client, string backend, StoredCredentials creds)
        {
            // The refresh request sends the stored refresh token together with SystemId as the
            // device id.
            var payload = new
            {
                token = creds.RefreshToken,
                type = "refresh_token",
                deviceId = creds.SystemId
            };

            string url = string.Format("{0}/segubox/v1/oauth/token", backend);
            Logger.InfoFormat("Refreshing access token: {0}", url);

            var req = new HttpRequestMessage
            {
                RequestUri = new Uri(url),
                Method = HttpMethod.Post,
                Content = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json")
            };
            var response = await client.SendAsync(req);

            if (response.IsSuccessStatusCode)
            {
                string msg = await response.Content.ReadAsStringAsync();
                Logger.Debug("Result received");
                var res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

                creds.BearerToken = (string)res["access_token"];
                // The server's lifetime in seconds becomes an absolute UTC timestamp in round-trip
                // format, which Authenticate later parses back. For example, expires_in 3600
                // stores now plus one hour. The refresh token is replaced with whatever the
                // response holds.
                creds.BearerTokenExpires = (DateTime.UtcNow + new TimeSpan(0, 0, (int)res["expires_in"])).ToString("o");
                creds.RefreshToken = (string)res["refresh_token"];
                return creds;
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                throw new UnauthorizedException();
            else if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                throw new NotFoundException();
            else
            {
                string res = await response.Content.ReadAsStringAsync();
                throw new ApplicationException(res);
            }
        }

        public static async Task<StoredCredentials> Login(HttpClient client, string backend, StoredCredentials creds)
        {
            string url = string.Format("{0}/segubox/v1/nonce", backend);
            Logger.DebugFormat("Loading nonce for login: {0}", url);

            // The client nonce is the byte array from GenerateRandomCryptographicKey, rendered as
            // lowercase hex with BitConverter's dashes removed.
            var cnonce = BitConverter.ToString(Welrodex.Tc10RemoteManagementAgent.Credentials.Persistence.GenerateRandomCryptographicKey(32)).Replace("-", "").ToLower();
            var payload = new
            {
                cnonce = cnonce
            };
            var req = new HttpRequestMessage
            {
                RequestUri = new Uri(url),
                Method = HttpMethod.Post,
                Content = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json")
            };
            var response = await client.SendAsync(req);

            // Login takes two POSTs. The first trades the client nonce for a server nonce. The
            // second sends both nonces along with the username, password and device id.
            if (response.IsSuccessStatusCode)
            {
                string msg = await response.Content.ReadAsStringAsync();
                Logger.DebugFormat("Result: {0}", msg);
                var res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

                url = string.Format("{0}/segubox/v1/login", backend);
                Logger.InfoFormat("Login: {0}, username: {1}", url, creds.Username);

                var payload2 = new
                {
                    nonce = (string)res["nonce"],
                    cnonce = (string)res["cnonce"],
                    username = creds.Username,
                    password = creds.Password,
                    deviceId = creds.SystemId
                };
                req = new HttpRequestMessage
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Post,
                    Content = new StringContent(JsonConvert.SerializeObject(payload2), Encoding.UTF8, "application/json")
                };
                // The server nonce goes out both in the body and in the x-login-nonce header.
                req.Headers.Add("x-login-nonce", (string)res["nonce"]);
                response = await client.SendAsync(req);

                if (response.IsSuccessStatusCode)
                {
                    msg = await response.Content.ReadAsStringAsync();
                    Logger.Debug("Result received");
                    res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

                    // Unlike RefreshToken, this stores the expiry exactly as the server returns it
                    // under client.expires. Authenticate therefore relies on that string being
                    // readable by DateTime.Parse.
                    creds.BearerToken = (string)res["client"]["token"];
                    creds.BearerTokenExpires = (string)res["client"]["expires"];
                    creds.RefreshToken = (string)res["client"]["refreshToken"];
                    return creds;
                }
            }

            // Reached when either POST fails. Since response then holds the request that failed,
            // the status of the nonce call or of the login call decides the exception type.
            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                throw new UnauthorizedException();
            else if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                throw new NotFoundException();
            else
            {
                string res = await response.Content.ReadAsStringAsync();
                throw new ApplicationException(res);
            }
        }
    }
}

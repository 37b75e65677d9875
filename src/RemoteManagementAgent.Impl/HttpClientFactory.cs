/*
 * Creates the HttpClient used for backend calls and obtains bearer tokens for it. CreateClient
 * picks a proxy and adds an API-key header taken from licence settings. Authenticate uses the
 * expiry times in a StoredCredentials object to decide whether to reuse the bearer token, refresh
 * it, or log in with username and password through a nonce exchange. RefreshToken and Login update
 * that same credentials object in place, return it, and record the server's clock offset in
 * TimeDiffSecs. The reflection helper drops a cached ServicePoint so later requests open new
 * connections.
 */
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Welrodex.Tc10RemoteManagementAgent.License;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Timers;

namespace Welrodex.Tc10RemoteManagementAgent
{
    public class HttpClientFactory
    {
        public static readonly log4net.ILog Logger = log4net.LogManager.GetLogger
            (typeof(HttpClientFactory));

        /// <summary>
        /// Local time minus server time, in whole seconds, from the latest response that carried a
        /// server timestamp; zero until one arrives.
        /// </summary>
        public static int TimeDiffSecs { get; private set; }

        public static HttpClient CreateClient(int timeout = 60)
        {
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // Falls back to the system proxy settings when no default proxy is set.
            if (proxy == null) proxy = WebRequest.GetSystemWebProxy();

            var environmentProxy = Environment.GetEnvironmentVariable("HTTP_PROXY");
            // A parseable HTTP_PROXY value overrides the proxy chosen above. A malformed value is
            // logged and the earlier proxy is kept.
            if (!string.IsNullOrWhiteSpace(environmentProxy))
            {
                try
                {
                    var proxyUri = new Uri(environmentProxy);
                    proxy = new WebProxy(proxyUri);
                }
                catch (Exception e)
                {
                    Logger.ErrorFormat("Malformed proxy address '{0}': {1}", environmentProxy, e.Message);
                }
            }

            // Redirects are not followed, so a 3xx response reaches callers as a non-success
            // status and takes their error path.
            var handler = new HttpClientHandler()
            {
                UseCookies = false,
                Proxy = proxy,
                AllowAutoRedirect = false
            };

            var client = new HttpClient(handler);
            client.Timeout = TimeSpan.FromSeconds(timeout);
            // The API key comes from the setting named api-key with server, read from the last
            // entry of Startup.LicenseFiles, and is sent on every request.
            var key = LicenceUtils.GetSetting(Startup.LicenseFiles.Last(), "api-key", "server");
            client.DefaultRequestHeaders.Add("x-segubox-api-key", key);
            return client;
        }

        public static async Task<StoredCredentials> Authenticate(HttpClient client, string backend, StoredCredentials creds)
        {
            // The bearer token is reused when it has no expiry or expires more than five minutes
            // from now. An expiry three minutes away counts as expired and triggers renewal.
            if (!String.IsNullOrEmpty(creds.BearerToken)
                && (String.IsNullOrEmpty(creds.BearerTokenExpires)
                || DateTime.Parse(creds.BearerTokenExpires) > (DateTime.Now + new TimeSpan(0, 5, 0))))
                return creds;

            // bearer token expired or about to expire: renew
            if (!String.IsNullOrEmpty(creds.RefreshToken) &&
                (String.IsNullOrEmpty(creds.RefreshTokenExpires)
                || DateTime.Parse(creds.RefreshTokenExpires) > (DateTime.Now + new TimeSpan(0, 5, 0))))
            {
                // Any refresh failure falls back to a full login. A refresh token that is missing
                // or expiring within five minutes goes straight to login.
                try
                {
                    return await RefreshToken(client, backend, creds);
                }
                catch (Exception)
                {
                    return await Login(client, backend, creds);
                }
            }

            return await Login(client, backend, creds);
        }

        public static async Task<StoredCredentials> RefreshToken(HttpClient client, string backend, StoredCredentials creds)
        {
            // Sends the refresh token and system id as JSON to the token endpoint.
            var payload = new
            {
                refreshToken = creds.RefreshToken,
                type = "refresh_token",
                systemId = creds.SystemId
            };

            var url = $"{backend}/segubox/v1/oauth/token";
            Logger.InfoFormat("Refreshing access token: {0}", url);
            var req = new HttpRequestMessage()
            {
                RequestUri = new Uri(url),
                Method = HttpMethod.Post,
                Content = new StringContent(JsonConvert.SerializeObject(payload),
                    Encoding.UTF8, "application/json"),
            };

            var response = await client.SendAsync(req);
            if (response.IsSuccessStatusCode)
            {
                var msg = await response.Content.ReadAsStringAsync();
                Logger.DebugFormat("Result: {0}", response.StatusCode);

                var res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings
                {
                    DateParseHandling = DateParseHandling.None
                });

                creds.BearerToken = (string)res["access_token"];
                // Stored as UTC in round-trip format. For example, expires_in 3600 gives an expiry
                // one hour after the response arrived.
                creds.BearerTokenExpires = (DateTime.UtcNow + new TimeSpan(0, 0, (int)res["expires_in"])).ToString("o");
                // The refresh token is replaced by the one returned; its stored expiry is left as
                // it was.
                creds.RefreshToken = (string)res["refresh_token"];
                CheckServerTimeDiff(response);
                return creds;
            }

            if (response.StatusCode == HttpStatusCode.Unauthorized)
                throw new UnauthorizedException();
            if (response.StatusCode == HttpStatusCode.NotFound)
                throw new NotFoundException();
            else
            {
                var res = await response.Content.ReadAsStringAsync();
                throw new ApplicationException(res);
            }
        }

        public static async Task<StoredCredentials> Login(HttpClient client, string backend, StoredCredentials creds)
        {
            // Login has two steps: fetch a server nonce while sending a client nonce, then post
            // the credentials with both nonces.
            var url = $"{backend}/segubox/v1/nonce";
            Logger.DebugFormat("Loading nonce for login: {0}", url);

            // 32 random bytes become a 64-character lowercase hex string.
            var cnonce = BitConverter.ToString(
                Persistence.GenerateRandomCryptographicKey(32)).Replace("-", "").ToLower();
            var payload = new
            {
                cnonce = cnonce
            };

            var req = new HttpRequestMessage()
            {
                RequestUri = new Uri(url),
                Method = HttpMethod.Post,
                Content = new StringContent(JsonConvert.SerializeObject(payload),
                    Encoding.UTF8, "application/json"),
            };

            var response = await client.SendAsync(req);
            if (response.IsSuccessStatusCode)
            {
                var msg = await response.Content.ReadAsStringAsync();
                Logger.DebugFormat("Result: {0}", msg);

                var res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings
                {
                    DateParseHandling = DateParseHandling.None
                });

                url = $"{backend}/segubox/v1/login";
                Logger.InfoFormat("Login: {0}, username: {1}", url, creds.Username);
                var payload2 = new
                {
                    nonce = (string)res["nonce"],
                    cnonce = (string)res["cnonce"],
                    username = creds.Username,
                    password = creds.Password,
                    systemId = creds.SystemId
                };

                req = new HttpRequestMessage()
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Post,
                    Content = new StringContent(JsonConvert.SerializeObject(payload2),
                        Encoding.UTF8, "application/json"),
                };
                // The server nonce is also sent as a header alongside the body.
                req.Headers.Add("x-login-nonce", (string)res["nonce"]);

                response = await client.SendAsync(req);
                if (response.IsSuccessStatusCode)
                {
                    msg = await response.Content.ReadAsStringAsync();
                    Logger.DebugFormat("Result: {0}", response.StatusCode);

                    res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings
                    {
                        DateParseHandling = DateParseHandling.None
                    });

                    // Token, expiry and refresh token are read from the client object of the login
                    // response; the expiry is stored as given by the server.
                    creds.BearerToken = (string)res["client"]["token"];
                    creds.BearerTokenExpires = (string)res["client"]["expires"];
                    creds.RefreshToken = (string)res["client"]["refreshToken"];
                    CheckServerTimeDiff(response);
                    return creds;
                }
            }

            // Reached when either the nonce request or the login request fails, using that
            // request's response.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
                throw new UnauthorizedException();
            if (response.StatusCode == HttpStatusCode.NotFound)
                throw new NotFoundException();
            else
            {
                var res = await response.Content.ReadAsStringAsync();
                throw new ApplicationException(res);
            }
        }

        public static void CheckServerTimeDiff(HttpResponseMessage response)
        {
            IEnumerable<string> ts;
            if (response.Headers.TryGetValues("x-server-ts", out ts)
                && ts.Count() > 0)
            {
                DateTime serverTimestamp;
                // An unparseable timestamp leaves the previous offset unchanged. For example,
                // local 12:00:30 against server 12:00:00 gives 30.
                if (DateTime.TryParse(ts.First(), out serverTimestamp))
                {
                    TimeDiffSecs = (int)(DateTime.Now - serverTimestamp).TotalSeconds;
                    Logger.DebugFormat("Server time diff secs: {0}", TimeDiffSecs);
                }
            }
        }

        // this is required so that connection ranges are re-balanced for existing hosts on
        // DNS change/TTL expiry/etc.

        // otherwise .NET will reuse the existing connection
        public static void EnsureNoServicePointCertificate(Uri uri)
        {
            ServicePoint sp = ServicePointManager.FindServicePoint(uri);
            // Acts only on a cached ServicePoint that already holds a certificate, which is the
            // case after a TLS connection to that host.
            if (sp != null && sp.Certificate != null)
            {
                try
                {
                    // Remove the ServicePoint entry from the ServicePointManager
                    Type spType = sp.GetType();
                    // The private lookup key and the static service point table are read through
                    // reflection. The entry is removed under a lock on the table so the next
                    // lookup for this URI creates a new ServicePoint.
                    PropertyInfo prop = spType.GetProperty("LookupString",
                        BindingFlags.Instance | BindingFlags.NonPublic);
                    string lookupString = (string)prop.GetValue(sp, null);
                    Hashtable t = (Hashtable)typeof(ServicePointManager)
                        .InvokeMember("s_ServicePointTable",
                            BindingFlags.GetField | BindingFlags.Static |
                            BindingFlags.NonPublic, null, null, null);
                    lock (t) { t.Remove(lookupString); }

                    // Release all connections in the connection group and clear
                    // the associated Certificate
                    MethodInfo releaseMethod = spType.GetMethod
                       ("ReleaseAllConnectionGroups",
                           BindingFlags.Instance | BindingFlags.NonPublic);
                    // Closes the old ServicePoint's pooled connections so they are not kept open
                    // after its entry is removed.
                    releaseMethod.Invoke(sp, null);
                }
                catch
                {
                    // Ignore if this approach doesn't work in later .NET versions
                }
            }
        }

    }
}

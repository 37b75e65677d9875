using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Http.Cors;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.TerminalServer;
using Brabenia.TimeCard.TerminalServer.Controllers.Terminal;
using TerminalServer.Tests.Harness;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TerminalServer.Tests
{
    /// <summary>
    /// The TerminalServer's Web API in memory, configured as WebApiConfig.Register does it (JSON,
    /// the browser formatter, CORS, the route api/{controller}/{action}) without its recycle
    /// watcher, which writes to the database at start (HostedSiteTests start the site as it is).
    /// The settings the jobs read (folders, the database server) are put into the registry before
    /// the process object first reads them: the database is the tests' own TIMECARD database behind
    /// the SQL Server stand-in (a closed port of this machine when PostgreSQL can't be had).
    /// </summary>
    public sealed class TerminalServerFixture : IDisposable
    {
        public TimecardDatabase Database { get; } = new TimecardDatabase();

        private static readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        private readonly Dictionary<string, string> saved = new Dictionary<string, string>();

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "terminalserver-" + Guid.NewGuid().ToString("N"));
        public string LogFolder => Path.Combine(Folder, "logs");
        public string UpdateFolder => Path.Combine(Folder, "updates");
        public HttpServer Server { get; }
        public HttpClient Client { get; }

        public TerminalServerFixture()
        {
            Directory.CreateDirectory(Folder);
            Set(Settings.System_TerminalLogs, LogFolder);
            Set(Settings.System_ClientUpdates, UpdateFolder);
            Set(Settings.System_DataDirectory, Path.Combine(Folder, "data"));
            Set(Settings.WorkingLogPath, Path.Combine(Folder, "applog"));
            Set(Settings.CONNECTION_DB_SERVER, "127.0.0.1," + (TimecardDatabase.Unavailable == null ? Database.Port : 1));
            Set(Settings.CONNECTION_DB_NAME, TimecardDatabase.Database);
            Set(Settings.CONNECTION_DB_USER, TimecardDatabase.Login);
            Set(SecretSettings.CONNECTION_DB_PASSWORD, CryptoUtils.EncryptString(Database.Password));

            var config = new HttpConfiguration();
            config.Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/json"));
            config.Formatters.Add(new BrowserJsonFormatter());
            config.MapHttpAttributeRoutes();
            config.EnableCors();
            config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Always;
            config.Routes.MapHttpRoute(name: "DefaultApi", routeTemplate: "api/{controller}/{action}", defaults: new { action = RouteParameter.Optional });
            // The controller's assembly is loaded, so the controller selector finds it.
            GC.KeepAlive(typeof(HardwareTerminalController));
            Server = new HttpServer(config);
            Client = new HttpClient(Server) { BaseAddress = new Uri("http://localhost/") };
        }

        private void Set(Enum setting, string value)
        {
            saved[setting.ToString()] = RegistryUtils.ReadString(setting.ToString());
            RegistryUtils.WriteString(setting.ToString(), value);
        }

        /// <summary>A request as a paired terminal sends it, with its headers.</summary>
        public static HttpRequestMessage TerminalRequest(HttpMethod method, string action, string terminalId = "T3-0001", HttpContent content = null, string userAgent = "Terminal3", string appVersion = "1.2.3.4")
        {
            var request = new HttpRequestMessage(method, "api/HardwareTerminal/" + action) { Content = content };
            request.Headers.Add("X-Request-Id", Guid.NewGuid().ToString());
            request.Headers.Add("X-Request-Time", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff"));
            request.Headers.Add("AppVersion", appVersion);
            request.Headers.Add("UserAgent", userAgent);
            request.Headers.Add("TerminalId", terminalId);
            return request;
        }

        /// <summary>Posts the JSON body to the action as the terminal does and gives back its JSON answer.</summary>
        public JObject Post(string action, string json, string terminalId = "T3-0001", string userAgent = "Terminal3", string appVersion = "1.2.3.4") =>
            Post(Client, action, json, terminalId, userAgent, appVersion);

        /// <summary>Posts the JSON body to the action through the client as the terminal does and gives back its JSON answer.</summary>
        public static JObject Post(HttpClient client, string action, string json, string terminalId = "T3-0001", string userAgent = "Terminal3", string appVersion = "1.2.3.4")
        {
            HttpResponseMessage response = client.SendAsync(TerminalRequest(HttpMethod.Post, action, terminalId,
                new StringContent(json, Encoding.UTF8, "application/json"), userAgent, appVersion)).Result;
            string body = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.StatusCode == HttpStatusCode.OK, body);
            return JObject.Parse(body);
        }

        /// <summary>
        /// The signature of a paired terminal's request (RequestData's DeviceId, TimeStamp and Token:
        /// Base64 of the SHA-256 of the time stamp and the PIN), as JSON members.
        /// </summary>
        public static string Auth(string deviceId = "T3-0001", string pin = "4711")
        {
            string timeStamp = DateTime.Now.Ticks.ToString();
            using (var sha = SHA256.Create())
            {
                string token = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(timeStamp + pin)));
                return $"\"DeviceId\":\"{deviceId}\",\"TimeStamp\":\"{timeStamp}\",\"Token\":\"{token}\"";
            }
        }

        public void Dispose()
        {
            Client.Dispose();
            Server.Dispose();
            Database.Dispose();
            foreach (var s in saved)
            {
                if (s.Value == null) RegistryUtils.DeleteKey(s.Key);
                else RegistryUtils.WriteString(s.Key, s.Value);
            }
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>Tests that write the registry or use the TerminalServer's process object run one after another.</summary>
    [CollectionDefinition("Registry")]
    public class RegistryCollection : ICollectionFixture<TerminalServerFixture>
    {
    }
}

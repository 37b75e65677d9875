using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace TcCore.utils
{
    /// <summary>
    /// Reads the IIS configuration of the timeCard sites. Microsoft.Web.Administration is loaded
    /// by name at run time and used through dynamic, so the shared library needs it only where a
    /// program runs with it (IIS's assembly on Windows, its replacement elsewhere).
    /// </summary>
    public static class IISUtilities
    {
        private static readonly NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();

        public const string WebTerminalSite = "WebTerminal";

        /// <summary>
        /// The bindings of a site: one pair (protocol, port) per binding, e.g. ("https", "443"),
        /// and for each binding with a certificate the pair ("Cert", certificate hash in hex).
        /// Throws when the IIS configuration cannot be read or has no such site.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> GetBindings(string siteName = WebTerminalSite)
        {
            var result = new List<KeyValuePair<string, string>>();
            dynamic serverManager = CreateServerManager();
            try
            {
                dynamic site = serverManager.Sites[siteName];
                if (site == null)
                    throw new InvalidOperationException("Die IIS-Site '" + siteName + "' existiert nicht.");

                foreach (dynamic binding in site.Bindings)
                {
                    string protocol = binding.Protocol;
                    string information = binding.BindingInformation;
                    // "IP:port:host", e.g. "*:443:".
                    string[] parts = (information ?? string.Empty).Split(':');
                    if (parts.Length > 1)
                        result.Add(new KeyValuePair<string, string>(protocol, parts[1]));

                    byte[] hash = binding.CertificateHash;
                    if (hash != null && hash.Length > 0)
                        result.Add(new KeyValuePair<string, string>("Cert", BitConverter.ToString(hash).Replace("-", string.Empty)));
                }
            }
            finally
            {
                (serverManager as IDisposable)?.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Sends a first request to the web terminal (its login page on the https port of its
        /// binding, 443 when that cannot be read), so that IIS starts it. The answer is not
        /// looked at; the web terminal's own certificate is not checked.
        /// </summary>
        public static async Task<bool> StartWebterminal()
        {
            try
            {
                string port = "443";
                try
                {
                    port = GetBindings().First(x => x.Key == "https").Value;
                }
                catch (Exception)
                {
                }

                var handler = new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) => true,
                };
                using (var client = new HttpClient(handler))
                {
                    client.BaseAddress = new Uri("https://localhost:" + port + "/");
                    client.Timeout = TimeSpan.FromMinutes(2);
                    client.DefaultRequestHeaders.Add("UserAgent", "tcAgent");
                    using (HttpResponseMessage response = await client.GetAsync("Home/Login"))
                    {
                        log.Trace("Web terminal answered {0}", response.StatusCode);
                    }
                }
            }
            catch (Exception e)
            {
                log.Fatal(e);
            }
            return true;
        }

        private static dynamic CreateServerManager()
        {
            Type type = Type.GetType("Microsoft.Web.Administration.ServerManager, Microsoft.Web.Administration", false);
            if (type == null)
                throw new InvalidOperationException("Microsoft.Web.Administration ist nicht verfügbar; die IIS-Konfiguration kann nicht gelesen werden.");
            return Activator.CreateInstance(type);
        }
    }
}

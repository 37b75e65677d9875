// Stand-in for the Windows Device Portal wrapper's DevicePortal (which NuGet does not serve): the
// calls of the Agent's T3 update, made as the Device Portal's REST requests over HTTPS to the
// address given, with basic authentication:
//   GET    /api/os/machinename                         -> {"ComputerName": "..."}
//   POST   /api/app/packagemanager/package?package=F   multipart/form-data: the package F, its
//                                                      dependencies and the certificate, each a
//                                                      part named by its file name
//   GET    /api/app/packagemanager/state               -> 204 while installing; 200 with
//                                                      {"Code", "CodeText", "Reason", "Success"}
//                                                      when done; 404 when no installation runs
//   POST   /api/iot/appx/default?appid=BASE64(app)     sets the app started with the device
//   POST   /api/control/restart                        restarts the device
// A device that sets the cookie CSRF-Token (path /) gets it back as the header X-CSRF-Token on each POST.
// Answers other than 2xx throw DevicePortalException (001's, built from the answer).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.Tools.WindowsDevicePortal.RSCT
{
    public enum ApplicationInstallStatus
    {
        None,
        InProgress,
        Completed,
        Failed,
    }

    public enum ApplicationInstallPhase
    {
        Idle,
        CopyingFile,
        Installing,
    }

    public enum DeviceConnectionStatus
    {
        None,
        Connecting,
        Connected,
        Failed,
    }

    public enum DeviceConnectionPhase
    {
        Idle,
        Connecting,
    }

    public delegate void ApplicationInstallStatusEventHandler(DevicePortal sender, ApplicationInstallStatusEventArgs args);

    /// <summary>Asked when the device's certificate does not validate; true accepts it.</summary>
    public delegate bool UnvalidatedCertEventHandler(DevicePortal sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors);

    /// <summary>The device's address ("https://host:port") and the account to sign in with.</summary>
    public class DefaultDevicePortalConnection
    {
        public DefaultDevicePortalConnection(string address, string userName, string password)
        {
            Connection = new Uri(address);
            Credentials = new NetworkCredential(userName, password);
        }

        public Uri Connection { get; }

        public NetworkCredential Credentials { get; }
    }

    public class DevicePortal : IDisposable
    {
        private const string MachineNameApi = "api/os/machinename";
        private const string PackageApi = "api/app/packagemanager/package";
        private const string InstallStateApi = "api/app/packagemanager/state";
        private const string StartupAppApi = "api/iot/appx/default";
        private const string RestartApi = "api/control/restart";

        private readonly DefaultDevicePortalConnection connection;
        private readonly CookieContainer cookies = new CookieContainer();
        private readonly HttpClient client;

        /// <summary>
        /// Unlike the library's DevicePortal, this one has no ConnectAsync and no connection-status
        /// event, so requests go straight to the given address. The CSRF-Token cookie is taken from
        /// whichever answer sets it first.
        /// </summary>
        public DevicePortal(DefaultDevicePortalConnection connection)
        {
            this.connection = connection ?? throw new ArgumentNullException(nameof(connection));
            var handler = new HttpClientHandler
            {
                CookieContainer = cookies,
                ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) =>
                    errors == SslPolicyErrors.None || (UnvalidatedCert?.Invoke(this, certificate, chain, errors) ?? false),
            };
            client = new HttpClient(handler);
            string account = connection.Credentials.UserName + ":" + connection.Credentials.Password;
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(account)));
        }

        public event ApplicationInstallStatusEventHandler AppInstallStatus;

        public event UnvalidatedCertEventHandler UnvalidatedCert;

        public async Task<string> GetDeviceNameAsync()
        {
            using (HttpResponseMessage response = await SendAsync(HttpMethod.Get, MachineNameApi).ConfigureAwait(false))
                return (await ReadAsync<DeviceName>(response).ConfigureAwait(false))?.ComputerName;
        }

        /// <summary>
        /// Uploads the package with its dependencies and certificate, then asks for the installation's
        /// state every stateCheckIntervalMs until it ends or timeoutInMinutes pass. The progress and
        /// the outcome, failures included, are told through AppInstallStatus, not thrown.
        /// </summary>
        public async Task InstallApplicationAsync(string appName, string packageFileName, List<string> dependencyFileNames, string certificateFileName = null, short stateCheckIntervalMs = 500, short timeoutInMinutes = 15)
        {
            string name = string.IsNullOrEmpty(appName) ? Path.GetFileName(packageFileName) : appName;
            try
            {
                var files = new List<string> { packageFileName };
                files.AddRange(dependencyFileNames ?? new List<string>());
                if (!string.IsNullOrEmpty(certificateFileName))
                    files.Add(certificateFileName);

                SendAppInstallStatus(ApplicationInstallStatus.InProgress, ApplicationInstallPhase.CopyingFile, $"Copying {name} to the device");
                using (var content = new MultipartFormDataContent())
                {
                    foreach (string file in files)
                    {
                        var part = new StreamContent(File.OpenRead(file));
                        part.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                        part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                        {
                            Name = Quote(Path.GetFileName(file)),
                            FileName = Quote(Path.GetFileName(file)),
                        };
                        content.Add(part);
                    }
                    string query = "package=" + Uri.EscapeDataString(Path.GetFileName(packageFileName));
                    (await SendAsync(HttpMethod.Post, PackageApi, query, content).ConfigureAwait(false)).Dispose();
                }

                SendAppInstallStatus(ApplicationInstallStatus.InProgress, ApplicationInstallPhase.Installing, $"Installing {name}");
                DateTime deadline = DateTime.UtcNow.AddMinutes(timeoutInMinutes);
                while (true)
                {
                    await Task.Delay(stateCheckIntervalMs).ConfigureAwait(false);
                    using (HttpResponseMessage response = await SendAsync(HttpMethod.Get, InstallStateApi).ConfigureAwait(false))
                    {
                        if (response.StatusCode != HttpStatusCode.NoContent)
                        {
                            InstallState state = await ReadAsync<InstallState>(response).ConfigureAwait(false);
                            if (state == null || !state.WasSuccessful)
                            {
                                SendAppInstallStatus(ApplicationInstallStatus.Failed, ApplicationInstallPhase.Idle,
                                    $"Failed to install {name}: {state?.Reason ?? state?.CodeText ?? "no state"}");
                                return;
                            }
                            break;
                        }
                    }
                    if (DateTime.UtcNow >= deadline)
                    {
                        SendAppInstallStatus(ApplicationInstallStatus.Failed, ApplicationInstallPhase.Idle, $"Installing {name} did not end within {timeoutInMinutes} minutes");
                        return;
                    }
                }
                SendAppInstallStatus(ApplicationInstallStatus.Completed, ApplicationInstallPhase.Idle, $"Installed {name}");
            }
            catch (Exception e)
            {
                string reason = e is DevicePortalException portalError ? $"{portalError.StatusCode} {portalError.Reason}" : e.Message;
                SendAppInstallStatus(ApplicationInstallStatus.Failed, ApplicationInstallPhase.Idle, $"Failed to install {name}: {reason}");
            }
        }

        /// <summary>Makes the app of that id the one the device starts with.</summary>
        public async Task UpdateStartupAppAsync(string appId)
        {
            string query = "appid=" + Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(appId)));
            (await SendAsync(HttpMethod.Post, StartupAppApi, query).ConfigureAwait(false)).Dispose();
        }

        public async Task RebootAsync()
        {
            (await SendAsync(HttpMethod.Post, RestartApi).ConfigureAwait(false)).Dispose();
        }

        /// <summary>Reads JSON into T by its data contract; an empty stream gives default(T).</summary>
        public static T ReadJsonStream<T>(Stream dataStream)
        {
            if (dataStream == null || (dataStream.CanSeek && dataStream.Length == 0))
                return default(T);
            return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(dataStream);
        }

        public void Dispose()
        {
            client.Dispose();
        }

        private void SendAppInstallStatus(ApplicationInstallStatus status, ApplicationInstallPhase phase, string message)
        {
            AppInstallStatus?.Invoke(this, new ApplicationInstallStatusEventArgs(status, phase, message));
        }

        private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string api, string query = null, HttpContent content = null)
        {
            Uri uri = new UriBuilder(connection.Connection) { Path = api, Query = query ?? string.Empty }.Uri;
            using (var request = new HttpRequestMessage(method, uri) { Content = content })
            {
                if (method != HttpMethod.Get)
                {
                    Cookie token = cookies.GetCookies(uri)["CSRF-Token"];
                    if (token != null)
                        request.Headers.Add("X-CSRF-Token", token.Value);
                }
                HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    DevicePortalException error = await DevicePortalException.CreateAsync(response).ConfigureAwait(false);
                    response.Dispose();
                    throw error;
                }
                return response;
            }
        }

        private static async Task<T> ReadAsync<T>(HttpResponseMessage response)
        {
            using (var data = new MemoryStream())
            {
                await response.Content.CopyToAsync(data).ConfigureAwait(false);
                data.Position = 0;
                return ReadJsonStream<T>(data);
            }
        }

        private static string Quote(string text) => "\"" + text + "\"";

        [DataContract]
        private class DeviceName
        {
            [DataMember(Name = "ComputerName")]
            public string ComputerName { get; set; }
        }

        [DataContract]
        private class InstallState
        {
            [DataMember(Name = "Code")]
            public int Code { get; set; }

            [DataMember(Name = "CodeText")]
            public string CodeText { get; set; }

            [DataMember(Name = "Reason")]
            public string Reason { get; set; }

            [DataMember(Name = "Success")]
            public bool WasSuccessful { get; set; }
        }
    }
}

/*
 * Quartz job that checks a backend update channel for a new ZIP archive, downloads and verifies
 * it, and hands it to a separate updater program. Execute takes the shared ExclusiveExecution lock
 * and lists the channel with the backend bearer token. It picks the newest .zip entry and compares
 * its digest with the one stored under the "update" credentials. On a new digest, LoadUpdate
 * follows the download redirect into a temp file and checks its SHA-256. RunUpdate then validates
 * the updater's Authenticode signature and strong name, copies it to the temp folder and starts it
 * through WMI with the archive path.
 */
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using Welrodex.Tc10RemoteManagementAgent.Info;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quartz;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Management;
using System.Runtime.InteropServices;

namespace Welrodex.Tc10RemoteManagementAgent.Jobs
{
    [DisallowConcurrentExecution]
    public class UpdateService : IJob
    {
        public static readonly ILog Logger = LogManager.GetLogger(typeof(UpdateService));
        /// <summary>
        /// Compared with the helper assembly's public key token in the format BitConverter.ToString
        /// produces: uppercase hex pairs joined by dashes.
        /// </summary>
        private static readonly string ValidPubkeyToken = "2F-AE-AA-7A-B5-D3-B5-23";

        /// <summary>
        /// Win32 MoveFileEx; passing a null new name together with the delay-until-reboot flag
        /// marks the file for deletion at the next restart.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                // Waits at most 3000 ms for the lock shared with other jobs. On a timeout or
                // exception the job returns without touching the lock, so the Release below only
                // runs after a successful wait.
                bool _granted = await Startup.ExclusiveExecution.WaitAsync(3000);
                if (!_granted)
                {
                    Logger.Warn("Another job is currently running");
                    return;
                }
            }
            catch (Exception)
            {
                Logger.Warn("Another job is currently running");
                return;
            }

            try
            {
                var backend = context.MergedJobDataMap.GetString("backend");
                var updateChannel = context.MergedJobDataMap.GetString("update-channel");
                // The update channel path is appended to the drive API URL with no separator.
                var url = backend + "/segubox/v1/api/drive" + updateChannel;

                using (var client = HttpClientFactory.CreateClient(60))
                {
                    bool retry = true;

                    var creds = Persistence.ReadCredentials("backend");
                    // Without a username, password or refresh token the job returns, and the
                    // finally block still releases the lock.
                    if (string.IsNullOrEmpty(creds.Username) && string.IsNullOrEmpty(creds.Password) && string.IsNullOrEmpty(creds.RefreshToken))
                    {
                        Logger.Warn("No authentication information configured");
                        return;
                    }

                    HttpResponseMessage response;
                    while (true)
                    {
                        var _token = creds.BearerToken;
                        // A new bearer token from Authenticate is persisted to the backend entry
                        // only when it differs from the one held before.
                        creds = await HttpClientFactory.Authenticate(client, backend, creds);
                        if (creds.BearerToken != _token)
                            Persistence.StoreCredentials("backend", creds);

                        var req = new HttpRequestMessage()
                        {
                            RequestUri = new Uri(url),
                            Method = HttpMethod.Get
                        };
                        req.Headers.Add("authorization", "bearer " + creds.BearerToken);

                        Logger.InfoFormat("Loading update channel: {0}", url);

                        response = await client.SendAsync(req);
                        if (response.IsSuccessStatusCode)
                        {
                            var msg = await response.Content.ReadAsStringAsync();
                            // DateParseHandling.None keeps "created" as the raw string, so the
                            // ordering below compares text rather than parsed dates.
                            var res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings() { DateParseHandling = DateParseHandling.None });
                            var children = (JArray)res["children"];
                            // An empty or absent children list ends the run without an update.
                            if (children != null && children.Count > 0)
                            {
                                // Latest ZIP archive...
                                var item = children.OrderByDescending(x => x["created"].Value<string>()).Where(x =>
                                {
                                    // Only entries whose name ends in .zip, in any letter case,
                                    // qualify, and after sorting by created in descending order
                                    // the first of them is taken.
                                    var name = x["name"].Value<string>();
                                    return (Path.GetExtension(name).ToLower() == ".zip");
                                }).FirstOrDefault();
                                // When there is no ZIP entry, the loop ends quietly.
                                if (item == null)
                                    break;

                                // These defaults carry the backend's system and customer IDs and
                                // are used when no "update" entry can be read.
                                var updateCreds = new StoredCredentials()
                                {
                                    SystemId = creds.SystemId,
                                    CustomerId = creds.CustomerId
                                };
                                try
                                {
                                    updateCreds = Persistence.ReadCredentials("update");
                                }
                                catch (Exception)
                                {
                                }

                                // The download URL is the channel URL plus ":<id>:", so id 42
                                // gives ...:42:, and LoadUpdate then adds ?download=true.
                                var _url = url + ":" + item["id"].Value<string>() + ":";
                                var digest = item["digest"].Value<string>();
                                // Data holds the digest of the last archive handed to the updater.
                                // An equal digest means nothing to do, and an empty one means no
                                // update has run yet.
                                if (!string.IsNullOrEmpty(updateCreds.Data))
                                {
                                    if (digest != updateCreds.Data)
                                    {
                                        // New update...
                                        string fn = await LoadUpdate(client, creds, _url, digest);
                                        // The new digest is stored before RunUpdate, so later runs
                                        // do not download this archive again, even if the updater
                                        // cannot be started.
                                        updateCreds.Url = _url;
                                        updateCreds.Data = digest;
                                        Persistence.StoreCredentials("update", updateCreds);

                                        // Ceate updater copy and run update will copy...
                                        RunUpdate(fn);
                                    }
                                }
                                else
                                {
                                    // First update...
                                    string fn = await LoadUpdate(client, creds, _url, digest);
                                    updateCreds.Url = _url;
                                    updateCreds.Data = digest;
                                    Persistence.StoreCredentials("update", updateCreds);

                                    // Ceate updater copy and run update will copy...
                                    RunUpdate(fn);
                                }
                            }
                            // Any success response ends the loop, whether or not an update was
                            // started.
                            break;
                        }

                        // The first 401 clears the cached token for one retry, and the second
                        // throws.
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (retry)
                            {
                                creds.BearerToken = null;
                                creds.BearerTokenExpires = null;
                                retry = false;
                                continue;
                            }
                            throw new UnauthorizedException();
                        }

                        if (response.StatusCode == HttpStatusCode.NotFound)
                            throw new NotFoundException();

                        var _res = await response.Content.ReadAsStringAsync();
                        throw new ApplicationException(_res);
                    }
                }
            }
            finally
            {
                // Released even when the body throws, so other jobs can take the lock again.
                Startup.ExclusiveExecution.Release();
            }
        }

        /**
         * url - base url to load update from
         */
        private async Task<string> LoadUpdate(HttpClient client, StoredCredentials creds, string url, string digest)
        {
            // Load update...
            var req = new HttpRequestMessage()
            {
                RequestUri = new Uri(url + "?download=true"),
                Method = HttpMethod.Get
            };
            // The bearer token goes only with this request; the redirect target below is fetched
            // without it.
            req.Headers.Add("authorization", "bearer " + creds.BearerToken);

            Logger.InfoFormat("Downloading new update: {0}", url);

            var response = await client.SendAsync(req);
            // Only a 302 or 307 redirect counts as success here; any other status, including 200,
            // throws with the response body.
            if ((response.StatusCode == HttpStatusCode.Found) || (response.StatusCode == HttpStatusCode.TemporaryRedirect))
            {
                var location = response.Headers.Location;
                if (location == null)
                    throw new ApplicationException("No download redirect location");

                var readStream = await client.GetStreamAsync(location);

                string fn;
                // Random temp names are tried until one is found that does not exist yet.
                do
                {
                    fn = Path.Combine(
                        Path.GetTempPath(),
                        Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".zip"
                        );
                }
                while (File.Exists(fn));

                // FileMode.Create creates the file or truncates an existing one.
                using (var writeStream = new FileStream(fn, FileMode.Create))
                {
                    await readStream.CopyToAsync(writeStream);
                }

                Logger.InfoFormat("Successfully downloaded update archive to \"{0}\"", fn);

                using(SHA256 sha256 = SHA256.Create())
                {
                    using (FileStream fs = new FileStream(fn, FileMode.Open))
                    {
                        // BitConverter gives "AB-CD-...", and removing the dashes and lowercasing
                        // yields the "sha256:abcd..." form that the channel digest is compared
                        // with.
                        string _digest = "sha256:" + BitConverter.ToString(sha256.ComputeHash(fs)).Replace("-", "").ToLower();
                        if (digest != _digest)
                        {
                            // A mismatching file is deleted before throwing, so Execute neither
                            // records its digest nor runs it.
                            File.Delete(fn);
                            throw new ApplicationException("Digest mismatch");
                        }
                    }
                }

                return fn;
            }

            var res = await response.Content.ReadAsStringAsync();
            throw new ApplicationException(res);
        }

        private static void RunUpdate(string fn)
        {
            string _updater;
            // The helper is expected next to the running assembly; if it is missing, only a
            // warning is logged and no update starts.
            var dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var updater = Path.Combine(dir, "Welrodex.Tc10RemoteManagementAgent.Updater.exe");
            if (!File.Exists(updater))
            {
                Logger.WarnFormat("Update helper not found: {0}", updater);
            }
            else
            {
                // All three checks must pass before the helper is used: a trusted Authenticode
                // signature, the expected signer, and a strong-name public key token equal to
                // ValidPubkeyToken.
                if (!AuthenticodeTools.IsTrusted(updater))
                    throw new ApplicationException("Invalid update helper: validation of authenticode signature failed");

                if (!AuthenticodeTools.IsSignedByWelrodex(updater))
                    throw new ApplicationException("Invalid update archive: not signed by Welrodex GmbH");

                // LoadFile loads the helper into this process to read its name and public key
                // token, and ToUpper matches the uppercase stored form.
                var helper = Assembly.LoadFile(updater);
                string pubkeyToken = BitConverter.ToString(helper.GetName().GetPublicKeyToken()).ToUpper();
                if(pubkeyToken != ValidPubkeyToken)
                    throw new ApplicationException("Invalid update helper: validation of strong name failed");

                do
                {
                    // The temp copy is named <helper name>-<random>.exe, with new names tried
                    // until one is unused, so the installed helper file is not the one executed.
                    _updater = Path.Combine(
                        Path.GetTempPath(),
                        Path.GetFileNameWithoutExtension(updater) + "-" + Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".exe"
                        );
                } while (File.Exists(_updater));

                File.Copy(updater, _updater, true);
                // The temp copy is marked for deletion at the next reboot.
                MoveFileEx(_updater, null, MoveFileFlags.DelayUntilReboot);

                // The task is not awaited, so RunUpdate returns at once and Execute releases its
                // lock before the helper starts.
                Task.Factory.StartNew(() =>
                {
                    // Give us a bit of time to finish and exit properly...
                    Thread.Sleep(2000);

                    Logger.InfoFormat("Starting update with archive \"{0}\"", fn);

                    // Create remote process: this allows to hide the child process...
                    using (ManagementClass processClass = new ManagementClass("Win32_Process"))
                    using (ManagementClass startupClass = new ManagementClass("Win32_ProcessStartup"))
                    {
                        startupClass.Properties["CreateFlags"].Value = 8;
                        ManagementBaseObject inParams = processClass.GetMethodParameters("Create");
                        // We cannot pass binary data over command line/env vars and we need elevation anyway, so pack everything into one update archive. 
                        // Updater will find out what to do...
                        inParams["CommandLine"] = "\"" + _updater + "\" \"" + fn + "\"";
                        // The startup object carrying the creation flags is passed to
                        // Win32_Process.Create.
                        inParams["ProcessStartupInformation"] = startupClass;
                        ManagementBaseObject outParams = processClass.InvokeMethod("Create", inParams, null);
                        // A null result or a nonzero ReturnValue counts as failure; the downloaded
                        // archive is then deleted, while its digest stays stored.
                        if (outParams == null || (UInt32)outParams.Properties["ReturnValue"].Value != 0)
                        {
                            Logger.WarnFormat("Starting update failed");
                            File.Delete(fn);
                        }
                    }
                });
            }
        }
    }
}

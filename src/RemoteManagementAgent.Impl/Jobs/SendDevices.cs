/*
 * Quartz job that posts the stored device list as JSON to the backend's devices collection. It
 * skips the post when a SHA-256 hash of the devices, taken with their timestamps blanked, matches
 * the hash saved in a state file after the last successful send. Sending authenticates with the
 * stored backend credentials and saves any new bearer token. On a 401 it drops the token and
 * retries once; other failures throw.
 */
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using Welrodex.Tc10RemoteManagementAgent.Info;
using log4net;
using Newtonsoft.Json;
using Quartz;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Welrodex.Tc10RemoteManagementAgent.Jobs
{
    /// <summary>
    /// Quartz will not run two instances of this job definition at the same time.
    /// </summary>
    [DisallowConcurrentExecution]
    public class SendDevices : IJob
    {
        public static readonly ILog Logger = LogManager.GetLogger(typeof(SendDevices));

        public async Task Execute(IJobExecutionContext context)
        {
            // The backend and target values come from the merged job and trigger data map.
            var backend = context.MergedJobDataMap.GetString("backend");
            var target = context.MergedJobDataMap.GetString("target");
            var organisation = context.MergedJobDataMap.GetString("organisation");
            List<DeviceInfo> devices = DeviceInfo.ReadStoredDevices();
            // With no devices, nothing is sent and the state file is left untouched.
            if (devices.Count() == 0)
            {
                Logger.Warn("No devices to report");
                return;
            }

            // Check whether state file matches...
            string newHash = null;
            string stateFile = null;
            try
            {
                // Each device is copied with ts set to null before serializing, so a change only
                // in timestamps gives the same hash and does not trigger a send.
                string _devices = string.Join(" ", devices.Select(x =>
                {
                    DeviceInfo tmp = new DeviceInfo(x);
                    tmp.ts = null;
                    return JsonConvert.SerializeObject(tmp);
                }));
                using(SHA256 sha256 = SHA256.Create())
                {
                    string hash = Encoding.UTF8.GetString(sha256.ComputeHash(Encoding.UTF8.GetBytes(_devices)));
                    string fn = System.Environment.ExpandEnvironmentVariables("%ProgramData%\\Welrodex\\Remote Management Agent für timeCard 10\\devices.state");
                    // A missing state file means no previous successful send, so the post goes
                    // ahead.
                    if(System.IO.File.Exists(fn))
                    {
                        string lastHash = System.IO.File.ReadAllText(fn);
                        // The hash is written only after a successful send, so a failed send is
                        // tried again on the next run.
                        if (lastHash.Trim() == hash)
                        {
                            Logger.Debug("Devices did not change");
                            return;
                        }
                    }
                    // The new hash is only kept in memory here and is written after the backend
                    // accepts the post.
                    newHash = hash;
                    stateFile = fn;
                }
            }
            catch (Exception e)
            {
                // If hashing or reading the state fails, stateFile stays null, the devices are
                // sent anyway and no state is written afterwards.
                Logger.ErrorFormat("Could not read/write devices state: {0}", e.Message);
            }

            using (var client = HttpClientFactory.CreateClient(60))
            {
                bool retry = true;

                var creds = Persistence.ReadCredentials("backend");
                // The job stops only when username, password and refresh token are all missing;
                // any one of them lets Authenticate try.
                if (string.IsNullOrEmpty(creds.Username) && string.IsNullOrEmpty(creds.Password) && string.IsNullOrEmpty(creds.RefreshToken))
                {
                    Logger.Warn("No authentication information configured");
                    return;
                }

                HttpResponseMessage response;
                while (true)
                {
                    var _token = creds.BearerToken;
                    // Authenticate may return credentials with a new bearer token, and these are
                    // persisted only when the token differs from the one held before.
                    creds = await HttpClientFactory.Authenticate(client, backend, creds);
                    if (creds.BearerToken != _token)
                        Persistence.StoreCredentials("backend", creds);
                    // The target is appended with no separator, so a target of "/abc" yields
                    // .../data/abc?__collection=devices.
                    var url = backend + "/segubox/v1/api/data" + Uri.EscapeUriString(target) + "?__collection=devices";
                    var payload = JsonConvert.SerializeObject(devices);
                    var req = new HttpRequestMessage()
                    {
                        RequestUri = new Uri(url),
                        Method = HttpMethod.Post,
                        Content = new StringContent(payload, Encoding.UTF8, "application/json")
                    };
                    req.Headers.Add("authorization", "bearer " + creds.BearerToken);

                    Logger.InfoFormat("Sending {0} devices(s) to {1}", devices.Count(), url);

                    response = await client.SendAsync(req);
                    if (response.IsSuccessStatusCode)
                    {
                        var res = await response.Content.ReadAsStringAsync();
                        Logger.Debug(res);
                        if (stateFile != null)
                        {
                            try
                            {
                                System.IO.File.WriteAllText(stateFile, newHash);
                            }
                            catch (Exception e)
                            {
                                Logger.ErrorFormat("Could not read/write devices state: {0}", e.Message);
                            }
                        }
                        break;
                    }

                    // On the first 401, the cached token and its expiry are cleared so the next
                    // Authenticate call obtains a fresh one; a second 401 throws.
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

                    // Any other failure status throws, with the response body as the message.
                    var _res = await response.Content.ReadAsStringAsync();
                    throw new ApplicationException(_res);
                }
            }
        }
    }
}

/*
 * Quartz job that collects status records from four info sources, stamps them with one shared
 * timestamp and posts them to a backend. Before posting, it reconciles a persisted list of
 * warnings: it drops warnings whose condition has cleared and derives new ones for low free
 * licences or services that are not running. In the premium product it first tries to restart one
 * agent service. Warnings are posted only after the status post succeeds and are persisted only
 * once posted. Authentication goes through HttpClientFactory and Persistence, and a 401 gets
 * exactly one re-authentication per post.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Quartz;
using System.ServiceProcess;

using Welrodex.Tc10RemoteManagementAgent.Credentials;
using Welrodex.Tc10RemoteManagementAgent.Info;

namespace Welrodex.Tc10RemoteManagementAgent.Jobs
{
    /// <summary>
    /// Quartz will not run two instances of this job with the same job key at once, so two runs
    /// cannot interleave while reading, editing and saving the stored warning list.
    /// </summary>
    [DisallowConcurrentExecution]
    public class SendStatus : IJob
    {
        public static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(SendStatus));

        public async Task Execute(IJobExecutionContext context)
        {
            // MergedJobDataMap combines job and trigger data, with trigger values taking
            // precedence.
            var backend = context.MergedJobDataMap.GetString("backend");
            var target = context.MergedJobDataMap.GetString("target");
            var organisation = context.MergedJobDataMap.GetString("organisation");
            var product = context.MergedJobDataMap.GetString("product");

            var allStatus = new List<StatusInfo>();

            var status = ExchangeSyncInfo.GetStatus(organisation, product);
            allStatus.AddRange(status);

            status = RemoteManagementAgentInfo.GetStatus(organisation, product);
            allStatus.AddRange(status);

            status = TimecardInfo.GetStatus(organisation, product);
            allStatus.AddRange(status);

            status = SQLServerInfo.GetStatus(organisation, product);
            allStatus.AddRange(status);

            // All records of one run get the same round-trip ("o") UTC timestamp, so the backend
            // can group them as one snapshot.
            var ts = DateTime.UtcNow.ToString("o");
            allStatus.ForEach(x => x.ts = ts);

            var warnings = new List<WarningInfo>();
            var storedWarnings = WarningInfo.ReadStoredWarnings();

            var toRemove = new List<WarningInfo>();
            // A stored "service_" warning clears when any record with the same name reports
            // "running". A stored "low_" warning clears when any record with the same name has
            // free above 1. Warnings with other prefixes are kept. For example, a
            // low_free_licences warning for a product now reporting free = 3 is dropped.
            foreach (var _warning in storedWarnings) {
                if (_warning.warning.StartsWith("service_") && allStatus.Any(x => x.meta.name == _warning.name && x.status == "running")) {
                    toRemove.Add(_warning);
                }
                else if (_warning.warning.StartsWith("low_") && allStatus.Any(x => x.meta.name == _warning.name && x.free > 1)) {
                    toRemove.Add(_warning);
                }
            }

            // Removal runs in a separate loop because removing from storedWarnings inside the
            // foreach over it would throw.
            foreach (var _warning in toRemove) {
                Logger.InfoFormat("Removing warning: {0}: {1} signaled at {2}", _warning.name, _warning.warning, _warning.ts);
                storedWarnings.Remove(_warning);
            }

            for (var i = 0; i < allStatus.Count; i++)
            {
                var _status = allStatus[i];

                WarningInfo warning = null;
                // The licence check takes precedence over the service check. For example, total =
                // 10 and free = 1 yields low_free_licences with val 1, while free = 2 yields no
                // licence warning. A record that triggers the licence warning never also gets a
                // service warning.
                if (_status.total > 0 && !(_status.free > 1))
                {
                    warning = new WarningInfo()
                    {
                        org = organisation,
                        systemId = Persistence.SystemId,
                        customerId = Persistence.CustomerId,
                        name = _status.meta.name,
                        warning = "low_free_licences",
                        val = _status.free,
                        ts = DateTime.UtcNow.ToString("o")
                    };
                }
                else if (!String.IsNullOrEmpty(_status.status)
                    && _status.status != "not installed"
                    && _status.status != "running"
                    && _status.status != "disabled")
                {
                    // Any status other than null or empty, "not installed", "running" or
                    // "disabled" (for example "stopped") reaches this point. A restart is
                    // attempted only for the eAU agent in the premium product, and only when its
                    // start mode is Automatic.
                    if (product == "premium" && _status.meta.name == TimecardInfo.GeteAUAgentDisplayName())
                    {
                        ServiceController sc = new ServiceController(TimecardInfo.TceAUAgentServiceName);
                        if (sc.StartType == ServiceStartMode.Automatic)
                        {
                            var name = TimecardInfo.GeteAUAgentDisplayName();
                            Logger.InfoFormat("Trying to restart service \"{0}\"", name);
                            // A failed start or a service not running within 10 seconds is
                            // logged and falls through to the "service_not_running" warning.
                            try
                            {
                                sc.Start();
                                sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 10));
                            }
                            catch (InvalidOperationException ex)
                            {
                                Logger.Warn(String.Format("Starting service \"{0}\" failed", name), ex);
                            }
                            catch (System.ServiceProcess.TimeoutException ex)
                            {
                                Logger.Warn(String.Format("Service \"{0}\" did not start in time", name), ex);
                            }
                            if (sc.Status == ServiceControllerStatus.Running)
                            {
                                Logger.InfoFormat("Service \"{0}\" has been restarted automatically", name);
                                // On a successful restart, a new StatusInfo is built from the old
                                // one and marked running, then put back into allStatus so the
                                // posted payload shows the service as running. The continue skips
                                // creating a warning for it.
                                _status = new Info.StatusInfo(_status);
                                _status.status = "running";
                                allStatus[i] = _status;
                                continue;
                            }
                            else
                            {
                                Logger.WarnFormat("Service \"{0}\" could not be restarted automatically. Please check!", name);
                            }
                        }
                    }
                    warning = new WarningInfo()
                    {
                        org = organisation,
                        systemId = Persistence.SystemId,
                        customerId = Persistence.CustomerId,
                        name = _status.meta.name,
                        warning = "service_not_running",
                        ts = DateTime.UtcNow.ToString("o")
                    };
                }

                // New warnings that IsIncluded matches in the stored list are skipped, so a
                // condition that persists is not reported again on every run.
                if (warning != null && !warning.IsIncluded(storedWarnings))
                    warnings.Add(warning);
            }

            var sendWarnings = false;
            if (warnings.Count > 0)
            {
                sendWarnings = true;
            }

            // Cleared warnings are saved before anything is posted; new warnings are stored only
            // after they have been posted, so a failed post raises them again on the next run.
            WarningInfo.SaveStoredWarnings(storedWarnings);

            using (var client = HttpClientFactory.CreateClient())
            {
                // This flag allows one re-authentication after a 401. It is reset before the
                // warnings post so that post gets its own retry.
                var retry = true;

                // When username, password and refresh token are all empty, the job returns before
                // any request is sent, so neither statuses nor warnings are posted.
                var creds = Persistence.ReadCredentials("backend");
                if (String.IsNullOrEmpty(creds.Username)
                    && String.IsNullOrEmpty(creds.Password)
                    && String.IsNullOrEmpty(creds.RefreshToken))
                {
                    Logger.Warn("No authentication information configured");
                    // Returning here leaves this run's new warnings unstored, so they are raised
                    // again on later runs.
                    return;
                }

                while (true)
                {
                    // The previous token is kept so the credentials are written back only when
                    // Authenticate returned a different bearer token.
                    var _token = creds.BearerToken;
                    creds = await HttpClientFactory.Authenticate(client, backend, creds);
                    if (creds.BearerToken != _token)
                        Persistence.StoreCredentials("backend", creds);

                    // The target is appended directly after "data" and escaped with
                    // EscapeUriString. For example, a target of "/abc" gives the path segment
                    // "data/abc".
                    var url = String.Format("{0}/segubox/v1/api/data{1}?__collection=status", backend, Uri.EscapeUriString(target));

                    var payload = JsonConvert.SerializeObject(allStatus);
                    var req = new HttpRequestMessage()
                    {
                        RequestUri = new Uri(url),
                        Method = HttpMethod.Post,
                        Content = new StringContent(payload, Encoding.UTF8, "application/json")
                    };
                    req.Headers.Add("authorization", "bearer " + creds.BearerToken);

                    Logger.InfoFormat("Sending {0} status to {1}", allStatus.Count, url);
                    var response = await client.SendAsync(req);
                    if (response.IsSuccessStatusCode)
                    {
                        var res = await response.Content.ReadAsStringAsync();
                        Logger.Debug(res);

                        break;
                    }

                    // On the first 401, the cached token and its expiry are cleared before looping
                    // back to Authenticate. A second 401 throws UnauthorizedException.
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (!retry)
                            throw new UnauthorizedException ();

                        creds.BearerToken = null;
                        creds.BearerTokenExpires = null;
                        retry = false;
                        continue;
                    }
                    // A 404, or any other failure (which throws with the response body), ends the
                    // job with an exception. In that case this run's new warnings are neither
                    // posted nor stored, so they are raised again on the next run.
                    if (response.StatusCode == HttpStatusCode.NotFound)
                        throw new NotFoundException ();

                    var responseContent = await response.Content.ReadAsStringAsync();
                    throw new ApplicationException(responseContent);
                }

                // Warnings are posted only after the status post succeeded. The loop re-checks
                // authentication because the token may have changed during the first loop.
                if (sendWarnings)
                {
                    retry = true;
                    while (true)
                    {
                        var _token = creds.BearerToken;
                        creds = await HttpClientFactory.Authenticate(client, backend, creds);
                        if (creds.BearerToken != _token)
                            Persistence.StoreCredentials("backend", creds);

                        var url = String.Format("{0}/segubox/v1/api/data{1}?__collection=warnings", backend, Uri.EscapeUriString(target));

                        var payload = JsonConvert.SerializeObject(warnings);
                        var req = new HttpRequestMessage()
                        {
                            RequestUri = new Uri(url),
                            Method = HttpMethod.Post,
                            Content = new StringContent(payload, Encoding.UTF8, "application/json")
                        };
                        req.Headers.Add("authorization", "bearer " + creds.BearerToken);

                        Logger.InfoFormat("Sending {0} warnings to {1}", warnings.Count, url);
                        var response = await client.SendAsync(req);
                        if (response.IsSuccessStatusCode)
                        {
                            var res = await response.Content.ReadAsStringAsync();
                            Logger.Debug(res);

                            // Persisting the posted warnings lets IsIncluded suppress them on
                            // later runs until the clearing rules above remove them.
                            storedWarnings.AddRange(warnings);
                            WarningInfo.SaveStoredWarnings(storedWarnings);

                            break;
                        }

                        // This uses the same single-retry rule as the status post. An exception
                        // here leaves the statuses already posted, but the warnings unsaved.
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (!retry)
                                throw new UnauthorizedException();

                            creds.BearerToken = null;
                            creds.BearerTokenExpires = null;
                            retry = false;
                            continue;
                        }
                        if (response.StatusCode == HttpStatusCode.NotFound)
                            throw new NotFoundException();

                        var responseContent = await response.Content.ReadAsStringAsync();
                        throw new ApplicationException(responseContent);
                    }
                }
            }
        }
    }
}

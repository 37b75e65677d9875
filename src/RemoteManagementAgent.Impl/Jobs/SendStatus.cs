/*
 * A Quartz job that gathers status records from four info sources and stamps them with one shared
 * UTC timestamp. It reconciles them with warnings stored from earlier runs and posts the status
 * list, plus any new warnings, to a backend. Stored warnings are dropped when the condition behind
 * them no longer holds. New ones are raised for licence counts with one or fewer free and for
 * services in an unexpected state; premium products also get clock-drift and offline-terminal
 * warnings. For premium products a stopped service set to start automatically may first be
 * restarted, guarded by the semaphore and update flag on CheckActions.
 */
using log4net;
using Newtonsoft.Json;
using Quartz;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using Welrodex.Tc10RemoteManagementAgent.Info;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.ServiceProcess;
using System.Text;
using System.Threading.Tasks;

namespace Welrodex.Tc10RemoteManagementAgent.Jobs
{
    /// <summary>
    /// Quartz does not start a second run of this job while one is still executing, so two runs of
    /// this job do not interleave their reads and saves of the stored warnings.
    /// </summary>
    [DisallowConcurrentExecution]
    public class SendStatus : IJob
    {
        public static readonly ILog Logger = LogManager.GetLogger(typeof(SendStatus));
        /// <summary>
        /// Compared against the absolute value of HttpClientFactory.TimeDiffSecs, so a drift of 61
        /// or -61 raises system_time_sync while 60 or -60 does not.
        /// </summary>
        public static readonly int MaxTimeDiffSecs = 60;

        /// <summary>
        /// The four settings come from the merged job data map, which combines the job's and the
        /// trigger's data.
        /// </summary>
        public async Task Execute(IJobExecutionContext context)
        {
            var backend = context.MergedJobDataMap.GetString("backend");
            var target = context.MergedJobDataMap.GetString("target");
            var organisation = context.MergedJobDataMap.GetString("organisation");
            var product = context.MergedJobDataMap.GetString("product");

            // Sources are appended in a fixed order, and that order is the order of records in the
            // posted status payload.
            var allStatus = new List<StatusInfo>();

            IEnumerable<StatusInfo> status = ExchangeSyncInfo.GetStatus(organisation, product);
            allStatus.AddRange(status);

            status = RemoteManagementAgentInfo.GetStatus(organisation, product);
            allStatus.AddRange(status);

            status = TimecardInfo.GetStatus(organisation, product);
            allStatus.AddRange(status);

            status = SQLServerInfo.GetStatus(organisation, product);
            allStatus.AddRange(status);

            // One timestamp in round-trip ("o") format is taken once and written to every record,
            // so the whole batch carries the same ts.
            string ts = DateTime.UtcNow.ToString("o");
            allStatus.ForEach(x => x.ts = ts);

            var warnings = new List<WarningInfo>();

            var storedWarnings = WarningInfo.ReadStoredWarnings();

            var toRemove = new List<WarningInfo>();

            // Stored warnings are cleared by the prefix of their type: service_ when any record
            // with the same name is running, low_ when any such record has at least two free, and
            // system_time_sync when drift is back within the limit. Types matching none of these
            // are kept, except device warnings, which are handled further down.
            foreach (var _warning in storedWarnings)
            {
                if (_warning.warning.StartsWith("service_") && allStatus.Any(x => x.meta.name == _warning.name && x.status == "running"))
                {
                    toRemove.Add(_warning);
                }
                else if (_warning.warning.StartsWith("low_") && allStatus.Any(x => x.meta.name == _warning.name && x.free > 1))
                {
                    toRemove.Add(_warning);
                }
                else if (_warning.warning == "system_time_sync" && Math.Abs(HttpClientFactory.TimeDiffSecs) <= MaxTimeDiffSecs)
                {
                    toRemove.Add(_warning);
                }
            }

            // Removal happens in a second loop because storedWarnings is a List, and removing from
            // it inside the foreach above would make its enumerator throw.
            foreach (var _warning in toRemove)
            {
                Logger.InfoFormat("Removing warning: {0}: {1} signaled at {2}", _warning.name, _warning.warning, _warning.ts);
                storedWarnings.Remove(_warning);
            }

            bool sendWarnings = false;

            // An indexed loop is used because a successfully restarted service gets its entry
            // replaced at allStatus[n].
            for (int n = 0; n < allStatus.Count; n++)
            {
                var _status = allStatus[n];

                // total > 0 leaves out records without licence counts. Example: total 10 with free
                // 1 raises low_free_licences with val 1, while free 2 does not, and free 2 is also
                // what clears a stored one.
                if (_status.total > 0 && _status.free <= 1)
                {
                    var warning = new WarningInfo
                    {
                        org = organisation,
                        systemId = Persistence.SystemId,
                        customerId = Persistence.CustomerId,
                        name = _status.meta.name,
                        warning = "low_free_licences",
                        val = _status.free,
                        ts = DateTime.UtcNow.ToString("o")
                    };

                    // When IsIncluded reports a match in the stored list the warning is not added,
                    // so only warnings not yet recorded reach the warnings post.
                    if (!warning.IsIncluded(storedWarnings))
                        warnings.Add(warning);
                }

                // Any non-empty status other than not installed, running or disabled counts as a
                // fault; for example "stopped" enters this branch, while a null or empty status
                // skips it.
                if (!string.IsNullOrEmpty(_status.status) && _status.status != "not installed" && _status.status != "running" && _status.status != "disabled")
                {
                    string name = _status.meta.name;

                    // A restart is tried only for premium products and only for these three
                    // display names; any other faulty record goes straight to the
                    // service_not_running warning.
                    if (isPremium(product) && new string[] {
                        TimecardInfo.GeteAUAgentDisplayName(),
                        TimecardInfo.GetAgentDisplayName(),
                        ExchangeSyncInfo.GetDisplayName()
                    }.Contains(name)) {
                        // Maps the display name back to its Windows service name. If none of the
                        // three matches, serviceName stays empty and no restart is tried.
                        string serviceName = string.Empty;
                        if (name == TimecardInfo.GeteAUAgentDisplayName())
                            serviceName = TimecardInfo.TceAUAgentServiceName;
                        else if (name == TimecardInfo.GetAgentDisplayName())
                            serviceName = TimecardInfo.TcAgentServiceName;
                        else if (name == ExchangeSyncInfo.GetDisplayName())
                            serviceName = ExchangeSyncInfo.ServiceName;

                        if (!string.IsNullOrEmpty(serviceName))
                        {
                            using (var sc = new ServiceController(serviceName))
                            {
                                // Services whose start mode is manual or disabled are left alone
                                // and only produce a warning.
                                if (ServiceHelper.GetStartMode(serviceName) == ServiceStartMode.Automatic)
                                {
                                    bool granted = false;
                                    try
                                    {
                                        // Waits at most one second for the shared semaphore. A
                                        // timeout returns false and an exception is logged, and
                                        // either way granted stays false and the restart is
                                        // skipped for this run.
                                        granted = await CheckActions.ExclusiveExecution.WaitAsync(1000); 
                                    }
                                    catch (Exception)
                                    {
                                        Logger.Warn("Restart postponed: Another actions job is currently running");
                                    }

                                    if (granted)
                                    {
                                        try
                                        {
                                            // While CheckActions reports an update in progress, no
                                            // restart is attempted, but the semaphore is still
                                            // released below.
                                            if (!CheckActions.Updating)
                                            {
                                                Logger.InfoFormat("Trying to restart service \"{0}\"", name);
                                                // A failed start or a service not running within ten
                                                // seconds is logged and falls through to the
                                                // service_not_running warning below.
                                                try
                                                {
                                                    sc.Start();
                                                    sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
                                                }
                                                catch (InvalidOperationException ex)
                                                {
                                                    Logger.Warn(string.Format("Starting service \"{0}\" failed", name), ex);
                                                }
                                                catch (System.ServiceProcess.TimeoutException ex)
                                                {
                                                    Logger.Warn(string.Format("Service \"{0}\" did not start in time", name), ex);
                                                }

                                                if (sc.Status == ServiceControllerStatus.Running)
                                                {
                                                    Logger.InfoFormat("Service \"{0}\" has been restarted automatically", name);
                                                    // A new StatusInfo built from the old one, with
                                                    // status set to running, replaces the entry, so the
                                                    // payload reports the service as running. The
                                                    // continue skips the service_not_running warning. A
                                                    // stored service_ warning for it was already checked
                                                    // against the old status, so it is only cleared on a
                                                    // later run.
                                                    _status = new StatusInfo(_status);
                                                    _status.status = "running";
                                                    allStatus[n] = _status;
                                                    continue;
                                                }
                                                else
                                                {
                                                    Logger.WarnFormat("Service \"{0}\" could not be restarted automatically. Please check!", name);
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            // The semaphore is released in finally, and only when
                                            // it was acquired. This keeps its count balanced even
                                            // if Start throws something other than the two caught
                                            // exception types.
                                            CheckActions.ExclusiveExecution.Release();
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Reached for services that were not restarted: not premium, not one of the
                    // three, not automatic, lock or update blocking, or a failed start.
                    var warning = new WarningInfo
                    {
                        org = organisation,
                        systemId = Persistence.SystemId,
                        customerId = Persistence.CustomerId,
                        name = _status.meta.name,
                        warning = "service_not_running",
                        ts = DateTime.UtcNow.ToString("o")
                    };

                    if (!warning.IsIncluded(storedWarnings))
                        warnings.Add(warning);
                }
            }

            // Premium only. val keeps the signed drift, so the sign shows in which direction the
            // clock differs.
            if (isPremium(product) && Math.Abs(HttpClientFactory.TimeDiffSecs) > MaxTimeDiffSecs)
            {
                var warning = new WarningInfo
                {
                    org = organisation,
                    systemId = Persistence.SystemId,
                    customerId = Persistence.CustomerId,
                    name = "System",
                    module = "Datum/Zeit",
                    warning = "system_time_sync",
                    val = HttpClientFactory.TimeDiffSecs,
                    ts = DateTime.UtcNow.ToString("o")
                };

                if (!warning.IsIncluded(storedWarnings))
                    warnings.Add(warning);
            }

            if (isPremium(product))
            {
                var toRemoveDeviceWarnings = new List<WarningInfo>();

                // Only devices whose status is "aktiv" are checked. Warnings for other devices
                // stay in the stored list untouched.
                var devices = DeviceInfo.ReadStoredDevices().Where(x => x.status == "aktiv");
                foreach (var device in devices)
                {
                    // Compares local time with the parsed lastOnline. Example: last seen 20
                    // minutes ago raises device_not_online with val 20. A device seen within 15
                    // minutes, or one whose lastOnline does not parse, instead has its stored
                    // device_not_online warnings cleared.
                    if (DateTime.TryParse(device.lastOnline, out DateTime lastOnline) && DateTime.Now - lastOnline > TimeSpan.FromMinutes(15))
                    {
                        var warning = new WarningInfo
                        {
                            org = organisation,
                            systemId = Persistence.SystemId,
                            customerId = Persistence.CustomerId,
                            name = "Terminal",
                            module = device.meta.deviceName,
                            warning = "device_not_online",
                            val = (int)(DateTime.Now - lastOnline).TotalMinutes,
                            ts = DateTime.UtcNow.ToString("o")
                        };

                        if (!warning.IsIncluded(storedWarnings))
                            warnings.Add(warning);
                    }
                    else
                    {
                        foreach (var warning in storedWarnings.Where(x =>
                            x.name == "Terminal" &&
                            x.module == device.meta.deviceName &&
                            x.warning == "device_not_online"
                        ))
                            toRemoveDeviceWarnings.Add(warning);
                    }
                }

                // Except removes the collected entries from the stored list and rebuilds it as a
                // new List.
                storedWarnings = storedWarnings.Except(toRemoveDeviceWarnings).ToList();
            }

            if (warnings.Count > 0)
            {
                sendWarnings = true;
            }

            // Stored warnings are saved before any backend call with this run's removals; new
            // warnings are added and saved only after their post succeeds.
            WarningInfo.SaveStoredWarnings(storedWarnings);

            // One client is shared by the status post and the warnings post.
            using (var client = HttpClientFactory.CreateClient(60))
            {
                bool retry = true;

                var creds = Persistence.ReadCredentials("backend");
                // With no username, password or refresh token there is nothing to authenticate
                // with, so the job ends after saving the cleared warnings and sends nothing.
                if (string.IsNullOrEmpty(creds.Username) && string.IsNullOrEmpty(creds.Password) && string.IsNullOrEmpty(creds.RefreshToken))
                {
                    Logger.Warn("No authentication information configured");
                    return;
                }

                // Each pass calls Authenticate and persists the credentials when the bearer token
                // changed. The first 401 clears the token and its expiry so the next pass obtains
                // a fresh one, and a second 401 throws. A 404 or any other failure also throws,
                // which ends the job before warnings are posted.
                while (true)
                {
                    string _token = creds.BearerToken;
                    creds = await HttpClientFactory.Authenticate(client, backend, creds);

                    if (creds.BearerToken != _token)
                        Persistence.StoreCredentials("backend", creds);

                    // The escaped target is appended to the data path, and the __collection query
                    // parameter selects the status collection. The warnings post uses the same URL
                    // with warnings instead.
                    var url = $"{backend}/segubox/v1/api/data{Uri.EscapeUriString(target)}?__collection=status";
                    var payload = JsonConvert.SerializeObject(allStatus);

                    var req = new HttpRequestMessage
                    {
                        RequestUri = new Uri(url),
                        Method = HttpMethod.Post,
                        Content = new StringContent(payload, Encoding.UTF8, "application/json")
                    };
                    // Set on each pass because the token may have been renewed by Authenticate
                    // above.
                    req.Headers.Add("authorization", "bearer " + creds.BearerToken);

                    Logger.InfoFormat("Sending {0} status to {1}", allStatus.Count, url);

                    var response = await client.SendAsync(req);

                    if (response.IsSuccessStatusCode)
                    {
                        var res = await response.Content.ReadAsStringAsync();

                        Logger.Debug(res);

                        break;
                    }

                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (retry)
                        {
                            creds.BearerToken = null;
                            creds.BearerTokenExpires = null;

                            retry = false;
                        }
                        else
                        {
                            throw new UnauthorizedException();
                        }
                    }
                    else if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        throw new NotFoundException();
                    }
                    else
                    {
                        var res = await response.Content.ReadAsStringAsync();

                        throw new ApplicationException(res);
                    }
                }
            
                // Skipped when this run produced no new warnings. Its retry logic mirrors the
                // status post, with the retry flag reset first.
                if(sendWarnings)
                {
                    retry = true;

                    while (true)
                    {
                        string _token = creds.BearerToken;
                        creds = await HttpClientFactory.Authenticate(client, backend, creds);

                        if (creds.BearerToken != _token)
                            Persistence.StoreCredentials("backend", creds);

                        var url = $"{backend}/segubox/v1/api/data{Uri.EscapeUriString(target)}?__collection=warnings";
                        var payload = JsonConvert.SerializeObject(warnings);

                        var req = new HttpRequestMessage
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

                            // Only after a successful post are the new warnings added to the
                            // stored list and saved, so IsIncluded finds them on later runs. If
                            // this post throws they are not stored and will be raised and sent
                            // again next run.
                            storedWarnings.AddRange(warnings);
                            WarningInfo.SaveStoredWarnings(storedWarnings);

                            break;
                        }

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (retry)
                            {
                                creds.BearerToken = null;
                                creds.BearerTokenExpires = null;

                                retry = false;
                            }
                            else
                            {
                                throw new UnauthorizedException();
                            }
                        }
                        else if (response.StatusCode == HttpStatusCode.NotFound)
                        {
                            throw new NotFoundException();
                        }
                        else
                        {
                            var res = await response.Content.ReadAsStringAsync();

                            throw new ApplicationException(res);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A case-sensitive substring check where null or empty gives false. For example
        /// "tc10-premium" is premium, but "Premium" is not.
        /// </summary>
        private static bool isPremium(string val)
        {
            return !string.IsNullOrEmpty(val) && val.Contains("premium");
        }
    }
}

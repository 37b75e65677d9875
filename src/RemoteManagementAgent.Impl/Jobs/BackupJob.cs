/*
 * Uploads local backup folders to a remote backend through a Connector and reports the results.
 * The folders are the Exchange Sync backup folder, the timeCard 10 database and attachment folders
 * (read from its web settings), and the Dakota data folder. Execute loads a JSON state file
 * listing every item already committed. For each source it calls UploadDir, which skips files
 * already in that list and commits the rest as one job. CommitBackup then adds the new items to
 * the list, rewrites the state file and posts the item metadata. Backup warnings are reconciled
 * against the stored warnings, so only new ones are posted; Copy and CopyAll are a separate
 * folder-copy helper not used by Execute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Quartz;
using Newtonsoft.Json;
using Welrodex.Tc10RemoteManagementAgent.Info;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using System.Net.Http;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;

namespace Welrodex.Tc10RemoteManagementAgent.Jobs
{
    /// <summary>
    /// Quartz will not run two instances of this job definition at once; the static semaphore taken
    /// in Execute is a separate lock.
    /// </summary>
    [DisallowConcurrentExecution]
    public class BackupJob: IJob
    {
        public static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(BackupJob));

        public async Task Execute(IJobExecutionContext context)
        {
            bool granted;
            try {
                // Waits at most 3 seconds for the shared semaphore. On timeout or an exception,
                // granted is false, so the finally that calls Release is never reached without the
                // lock being held.
                granted = await Startup.ExclusiveExecution.WaitAsync(3000);
            }
            catch (Exception) {
                granted = false;
            }
            // A run that cannot get the lock is only logged; nothing in this method schedules
            // another attempt.
            if (granted == false) {
                Logger.Warn("Another job is currently running");
            }
            else {
                try
                {
                    // These job data values are passed unchanged to UploadDir, SendBackupInfo and
                    // SendWarnings.
                    string backend = context.MergedJobDataMap.GetString("backend");
                    string target = context.MergedJobDataMap.GetString("target");
                    string organisation = context.MergedJobDataMap.GetString("organisation");

                    // Holds every committed item ever recorded, each with name, size and folder.
                    // UploadDirRec matches on these fields to skip files, and it grows during the
                    // run as CommitBackup adds new items.
                    JArray uploadedItems = new JArray();

                    // The state file sits under ProgramData. CommitBackup rewrites it after every
                    // source that produced new items.
                    string fn = System.Environment.ExpandEnvironmentVariables(@"%ProgramData%\Welrodex\Remote Management Agent für timeCard 10\backup.state");
                    try {
                        // Any existing file with the ".bak" suffix is deleted before the state is
                        // read; nothing in this class creates one.
                        string backupFn = fn + ".bak";
                        if (System.IO.File.Exists(backupFn)) {
                            System.IO.File.Delete(backupFn);
                        }
                        if (System.IO.File.Exists(fn)) {
                            string cnt = System.IO.File.ReadAllText(fn);
                            // DateParseHandling.None keeps the stored "ts" strings as written, so
                            // they are not turned into dates and re-serialized differently. An
                            // empty or "null" file gives null, which becomes an empty array.
                            uploadedItems = JsonConvert.DeserializeObject<JArray>(cnt, new JsonSerializerSettings {
                                DateParseHandling = DateParseHandling.None
                            }) ?? new JArray();
                        }
                    }
                    catch (Exception) {
                    }

                    // A missing, unreadable or malformed state file is silently ignored above,
                    // leaving the list empty, so every file in every folder is uploaded again.
                    Logger.Info("Startup backup upload");
                    List<WarningInfo> warnings = new List<WarningInfo>();
                    List<WarningInfo> storedWarnings = WarningInfo.ReadStoredWarnings().Where(x => x.warning.StartsWith("backup_")).ToList();

                    try {
                        string dir = null;
                        try {
                            // An ApplicationException here means there is no Exchange Sync backup
                            // folder; the section is skipped without a warning. Other exceptions
                            // reach the outer catch and give backup_failed.
                            dir = ExchangeSyncInfo.GetBackupDir();
                        }
                        catch (ApplicationException) {
                        }
                        if (dir != null) {
                            JArray items = await UploadDir(backend, target, organisation, "Backup", "Exchange Sync für timeCard 10", dir, uploadedItems);

                            // The state is committed per source, so uploads that already succeeded
                            // stay recorded even if a later source throws.
                            await CommitBackup(backend, target, organisation, fn, uploadedItems, items);
                            // Any empty result raises backup_not_possible: a missing folder, a
                            // folder whose files all match the state, or a commit that returned
                            // nothing.
                            if (items.Count == 0) {
                                WarningInfo warning = new WarningInfo {
                                    org = organisation,
                                    systemId = Persistence.SystemId,
                                    customerId = Persistence.CustomerId,
                                    name = "Exchange Sync für timeCard 10",
                                    warning = "backup_not_possible",
                                    ts = DateTime.UtcNow.ToString("o")
                                };
                                warnings.Add(warning);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.ErrorFormat("Backup of Exchange Sync failed: {0}", ex.Message);
                        WarningInfo warning = new WarningInfo {
                            org = organisation,
                            systemId = Persistence.SystemId,
                            customerId = Persistence.CustomerId,
                            name = "Exchange Sync für timeCard 10",
                            warning = "backup_failed",
                            ts = DateTime.UtcNow.ToString("o")
                        };
                        warnings.Add(warning);
                    }

                    try {
                        // GetTimecardBackupDirs throws on missing credentials or a failed login or
                        // settings request. A throw while uploading one folder also stops the
                        // remaining folders; either way this gives a single backup_failed warning
                        // with no module.
                        var dirs = await GetTimecardBackupDirs();
                        foreach (var dir in dirs) {
                            JArray items = await UploadDir(backend, target, organisation, "Backup", "timeCard 10/" + dir.Key, dir.Value, uploadedItems);

                            await CommitBackup(backend, target, organisation, fn, uploadedItems, items);
                            // FileAttachment is excluded, so an empty or fully uploaded attachment
                            // folder raises no warning. Only the Database folder can give
                            // backup_not_possible.
                            if (items.Count == 0 && dir.Key != "FileAttachment") {
                                WarningInfo warning = new WarningInfo {
                                    org = organisation,
                                    systemId = Persistence.SystemId,
                                    customerId = Persistence.CustomerId,
                                    name = "timeCard 10",
                                    module = dir.Key,
                                    warning = "backup_not_possible",
                                    ts = DateTime.UtcNow.ToString("o")
                                };
                                warnings.Add(warning);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.ErrorFormat("Backup of timeCard 10 failed: {0}", ex.Message);
                        WarningInfo warning = new WarningInfo {
                            org = organisation,
                            systemId = Persistence.SystemId,
                            customerId = Persistence.CustomerId,
                            name = "timeCard 10",
                            warning = "backup_failed",
                            ts = DateTime.UtcNow.ToString("o")
                        };
                        warnings.Add(warning);
                    }

                    // Dakota is uploaded only when it is installed and its ProgramData folder
                    // exists. Unlike the other sources, an empty result raises no warning here.
                    if (DakotaInfo.IsDakotaInstalled()) {
                        try {
                            string dir = System.Environment.ExpandEnvironmentVariables(@"%ProgramData%\ITSG\dakota_s");
                            if (Directory.Exists(dir)) {
                                JArray items = await UploadDir(backend, target, organisation, "Backup", "Dakota", dir, uploadedItems);
                                await CommitBackup(backend, target, organisation, fn, uploadedItems, items);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.ErrorFormat("Backup of Dakota failed: {0}", ex.Message);
                            WarningInfo warning = new WarningInfo {
                                org = organisation,
                                systemId = Persistence.SystemId,
                                customerId = Persistence.CustomerId,
                                name = "Dakota",
                                warning = "backup_failed",
                                ts = DateTime.UtcNow.ToString("o")
                            };
                            warnings.Add(warning);
                        }
                    }

                    // Reconciles this run's warnings with the stored ones. A stored backup_
                    // warning not raised again is treated as resolved and removed. One raised
                    // again stays stored and is dropped from the new list so it is not sent twice.
                    // For example, stored {timeCard 10/Database backup_not_possible} and current
                    // {the same, Dakota backup_failed} keep both stored and send only the Dakota
                    // warning.
                    List<WarningInfo> toRemove = new List<WarningInfo>();
                    // The stored warnings are read again in full here, because the whole list,
                    // including non-backup warnings, is written back below.
                    storedWarnings = WarningInfo.ReadStoredWarnings();
                    foreach (WarningInfo _warning in storedWarnings.Where(x => x.warning.StartsWith("backup_"))) {
                        if (_warning.IsIncluded(warnings) == false) toRemove.Add(_warning);
                        else warnings.RemoveAll(x => x.name == _warning.name && x.module == _warning.module && x.key == _warning.key && x.warning == _warning.warning);
                    }
                    foreach (WarningInfo _warning in toRemove) {
                        Logger.InfoFormat("Removing warning: {0}: {1} signaled at {2}", _warning.name, _warning.warning, _warning.ts);
                        storedWarnings.Remove(_warning);
                    }
                    if (warnings.Count > 0) storedWarnings.AddRange(warnings);
                    // The warnings are saved before they are sent. If SendWarnings then throws,
                    // the next run finds them stored, removes them from its new list and does not
                    // post them again.
                    WarningInfo.SaveStoredWarnings(storedWarnings);
                    // Exceptions from SendWarnings are not caught here. They leave Execute after
                    // the finally has released the semaphore.
                    if(warnings.Count > 0) await SendWarnings(backend, target, organisation, warnings);
                }
                finally {
                    Startup.ExclusiveExecution.Release();
                }
            }
        }

        /// <summary>
        /// Takes the state file path as state, adds the new items to the shared list and writes the
        /// whole list back. Both steps are skipped when items is empty. Persist and send errors are
        /// only logged, so a failed send never becomes a warning.
        /// </summary>
        private async Task CommitBackup(string backend, string target, string organisation, string state, JArray uploadedItems, JArray items)
        {
            try {
                if (items.Count > 0)
                {
                    foreach (var item in items) uploadedItems.Add(item);
                    System.IO.File.WriteAllText(state, JsonConvert.SerializeObject(uploadedItems));
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("Could not persist backup state: {0}", ex.Message);
            }

            try {
                if (items.Count > 0) await SendBackupInfo(backend, target, organisation, items);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("Could not send backup infos: {0}", ex.Message);
            }
        }

        private async Task SendBackupInfo(string backend, string target, string organisation, JArray items)
        {
            string url = string.Format("{0}/segubox/v1/api/data{1}?__collection=backup", backend, Uri.EscapeUriString(target));

            StoredCredentials creds = Persistence.ReadCredentials("backend");
            // Each item is tagged with the organisation and the customer and system ids from the
            // backend credentials before it is serialized.
            foreach (JToken item in items) {
                item["org"] = organisation;
                item["customerId"] = creds.CustomerId;
                item["systemId"] = creds.SystemId;
            }
            string payload = JsonConvert.SerializeObject(items);
            using (HttpClient client = HttpClientFactory.CreateClient()) {
                // Returns without sending when no username, password or refresh token is stored.
                // The check happens after the client is created, and the using block disposes it.
                if (string.IsNullOrEmpty(creds.Username) && string.IsNullOrEmpty(creds.Password) && string.IsNullOrEmpty(creds.RefreshToken)) {
                    Logger.Warn("No authentication information configured");
                    return;
                }
                // Runs at most twice. The first 401 clears the bearer token so Authenticate
                // fetches a new one; a second 401 throws UnauthorizedException.
                for (bool retry = true; ; ) {
                    string _token = creds.BearerToken;
                    creds = await HttpClientFactory.Authenticate(client, backend, creds);
                    // A token that Authenticate refreshed or obtained is stored, so later calls
                    // reuse it.
                    if (creds.BearerToken != _token) Persistence.StoreCredentials("backend", creds);

                    var req = new HttpRequestMessage {
                        RequestUri = new Uri(url),
                        Method = HttpMethod.Post,
                        Content = new StringContent(payload, Encoding.UTF8, "application/json")
                    };
                    req.Headers.Add("authorization", "bearer " + creds.BearerToken);

                    Logger.InfoFormat("Sending {0} backup info(s) to {1}", items.Count, url);
                    var response = await client.SendAsync(req);
                
                    // Only a success status ends the loop. A 404 throws NotFoundException, and any
                    // other status throws ApplicationException carrying the response body.
                    if (response.IsSuccessStatusCode) {
                        string res = await response.Content.ReadAsStringAsync();
                        Logger.Debug(res);
                        break;
                    }
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                        if (!retry) {
                            throw new UnauthorizedException();
                        }
                        creds.BearerToken = null;
                        creds.BearerTokenExpires = null;
                        retry = false;
                        continue;
                    }

                    if (response.StatusCode == System.Net.HttpStatusCode.NotFound) {
                        throw new NotFoundException();
                    }

                    string res2 = await response.Content.ReadAsStringAsync();
                    throw new ApplicationException(res2);
                }
            }
        }

        /// <summary>
        /// Same request and retry pattern as SendBackupInfo, posting the warnings list to the
        /// warnings collection.
        /// </summary>
        private async Task SendWarnings(string backend, string target, string organisation, List<WarningInfo> warnings)
        {
            string url = string.Format("{0}/segubox/v1/api/data{1}?__collection=warnings", backend, Uri.EscapeUriString(target));

            StoredCredentials creds = Persistence.ReadCredentials("backend");
            // The payload is serialized once and reused if the 401 retry runs.
            string payload = JsonConvert.SerializeObject(warnings);
            using (HttpClient client = HttpClientFactory.CreateClient()) {
                if (string.IsNullOrEmpty(creds.Username) && string.IsNullOrEmpty(creds.Password) && string.IsNullOrEmpty(creds.RefreshToken)) {
                    Logger.Warn("No authentication information configured");
                    return;
                }
                for (bool retry = true; ; ) {
                    string _token = creds.BearerToken;
                    creds = await HttpClientFactory.Authenticate(client, backend, creds);
                    if (creds.BearerToken != _token) Persistence.StoreCredentials("backend", creds);

                    var req = new HttpRequestMessage {
                        RequestUri = new Uri(url),
                        Method = HttpMethod.Post,
                        Content = new StringContent(payload, Encoding.UTF8, "application/json")
                    };
                    req.Headers.Add("authorization", "bearer " + creds.BearerToken);

                    Logger.InfoFormat("Sending {0} warnings to {1}", warnings.Count, url);
                    var response = await client.SendAsync(req);

                    if (response.IsSuccessStatusCode) {
                        string res = await response.Content.ReadAsStringAsync();
                        Logger.Debug(res);
                        break;
                    }
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                        if (!retry) {
                            throw new UnauthorizedException();
                        }
                        creds.BearerToken = null;
                        creds.BearerTokenExpires = null;
                        retry = false;
                        continue;
                    }

                    if (response.StatusCode == System.Net.HttpStatusCode.NotFound) {
                        throw new NotFoundException();
                    }

                    string res2 = await response.Content.ReadAsStringAsync();
                    throw new ApplicationException(res2);
                }
            }
        }

        /// <summary>
        /// Logs in to timeCard 10 with the stored timecard credentials and reads its settings. It
        /// returns up to two pairs: "Database" with BackupPath and "FileAttachment" with
        /// FileAttachmentPath. A missing key leaves its pair out, so the list can be empty; Execute
        /// then uploads nothing and raises no timeCard warning.
        /// </summary>
        private static async Task<IEnumerable<KeyValuePair<string, string>>> GetTimecardBackupDirs()
        {
            var backupDirs = new List<KeyValuePair<string, string>>();
            // Uses the default proxy, falling back to the system proxy. A parseable HTTP_PROXY
            // variable overrides both; a malformed one is logged and ignored.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            if (proxy == null) proxy = WebRequest.GetSystemWebProxy();
            string addr = System.Environment.GetEnvironmentVariable("HTTP_PROXY");
            if (!string.IsNullOrWhiteSpace(addr)) {
                try {
                    Uri _addr = new Uri(addr);
                    proxy = new WebProxy(_addr);
                }
                catch (Exception ex) {
                    Logger.ErrorFormat("Malformed proxy address '{0}': {1}", addr, ex.Message);
                }
            }
            // Cookies are kept so the session set by the login request is sent with the later
            // settings and logout requests on this same client.
            HttpClientHandler handler = new HttpClientHandler { UseCookies = true };
            handler.Proxy = proxy;
            bool disableCertValidation = Startup.GetSetting("disable-certificate-validation", "AppSettings") == "true";
            // Certificate checks are turned off only when the setting is exactly "true"; any other
            // value keeps normal validation.
            if (disableCertValidation) handler.ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => true;
            using (HttpClient client = new HttpClient(handler)) {
                client.Timeout = TimeSpan.FromSeconds(60);
                client.DefaultRequestHeaders.Add("User-Agent", Startup.GetSetting("timecard-user-agent", "AppSettings"));
                StoredCredentials creds = Persistence.ReadCredentials("timecard");
                // Throws when the username is empty, or when both password and URL are empty. The
                // exception surfaces in Execute as a timeCard backup_failed warning.
                if (string.IsNullOrEmpty(creds.Username) || (string.IsNullOrEmpty(creds.Password) && string.IsNullOrEmpty(creds.Url))) {
                    Logger.Warn("No authentication information configured for timeCard 10");
                    throw new ApplicationException("No authentication information configured for timeCard 10");
                }

                string url = string.Format("{0}/Home/Login", creds.Url);
                var req = new HttpRequestMessage {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Post,
                    Content = new StringContent(string.Format("Username={0}&Password={1}", Uri.EscapeDataString(creds.Username), Uri.EscapeDataString(creds.Password ?? "")), Encoding.UTF8, "application/x-www-form-urlencoded")
                };
                Logger.DebugFormat("Login to timeCard 10: {0}", url);
                var response = await client.SendAsync(req);

                if (!response.IsSuccessStatusCode) {
                    Logger.WarnFormat("Login to timecard 10 \"{0}\" failed", url);
                    throw new ApplicationException("Login failed");
                }
                // The finally makes sure logout is requested once login has succeeded, even when
                // reading the settings fails.
                try {
                    url = string.Format("{0}/SettingsDatabase/GetSettings", creds.Url);
                    req = new HttpRequestMessage {
                        RequestUri = new Uri(url),
                        Method = HttpMethod.Get
                    };
                    Logger.DebugFormat("Loading database settings from timeCard 10: {0}", url);
                    response = await client.SendAsync(req);

                    if (!response.IsSuccessStatusCode) {
                        Logger.WarnFormat("Loading database settings from timecard 10 \"{0}\" failed", url);
                        throw new ApplicationException("Loading database settings failed");
                    }
                    string msg = await response.Content.ReadAsStringAsync();
                    JObject res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings {
                        DateParseHandling = DateParseHandling.None
                    });
                    var dbVal = res["BackupPath"];
                    if (dbVal != null) backupDirs.Add(new KeyValuePair<string, string>("Database", dbVal.Value<string>()));

                    url = string.Format("{0}/Settings/GetSettings", creds.Url);
                    req = new HttpRequestMessage {
                        RequestUri = new Uri(url),
                        Method = HttpMethod.Get
                    };
                    Logger.DebugFormat("Loading settings from timeCard 10: {0}", url);
                    response = await client.SendAsync(req);

                    if (!response.IsSuccessStatusCode) {
                        Logger.WarnFormat("Loading settings from timecard 10 \"{0}\" failed", url);
                        throw new ApplicationException("Loading settings failed");
                    }
                    msg = await response.Content.ReadAsStringAsync();
                    res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings {
                        DateParseHandling = DateParseHandling.None
                    });
                    var attPath = res["FileAttachmentPath"];
                    if (attPath != null) backupDirs.Add(new KeyValuePair<string, string>("FileAttachment", attPath.Value<string>()));
                }
                finally {
                    // A failed logout response is only logged and does not change the result.
                    url = string.Format("{0}/Home/Logout", creds.Url);
                    req = new HttpRequestMessage {
                        RequestUri = new Uri(url),
                        Method = HttpMethod.Get
                    };
                    Logger.DebugFormat("Logout from timeCard 10: {0}", url);
                    response = await client.SendAsync(req);

                    if (!response.IsSuccessStatusCode) {
                        Logger.WarnFormat("Logout from timecard 10 \"{0}\" failed", url);
                    }
                }
            }
            return backupDirs;
        }

        /// <summary>
        /// Uploads every file under dir that is not in uploadedItems and commits them together as
        /// one job. It returns the committed items tagged with folder and "ts", or an empty array
        /// when dir is missing or nothing was new.
        /// </summary>
        public static async Task<JArray> UploadDir(string backend, string target, string organisation, string root, string module, string dir, JArray uploadedItems)
        {
            JArray newItems = new JArray();
            if(!Directory.Exists(dir)) return newItems;

            StoredCredentials creds = Persistence.ReadCredentials("backend");


            // The remote subfolder is "/{root}/{module}/{customerId}/{systemId}". For example,
            // module "timeCard 10/Database", customer "C" and system "S" give "/Backup/timeCard
            // 10/Database/C/S".
            string subfolder = string.Format("/{0}/{1}/{2}/{3}", root, module, creds.CustomerId, creds.SystemId);
            using (Connector connector = new Connector(backend, target, subfolder))
            {
                // A new job id for each call groups this folder's uploads for the single
                // CommitAsync below.
                string job = Guid.NewGuid().ToString();
                List<UploadItem> items = new List<UploadItem>();
                // With target "/t/" the folder becomes "/t/Backup/timeCard 10/Database/C/S".
                // UploadDirRec compares this plus the relative folder with each stored item's
                // "folder".
                string folder = target.TrimEnd('/') + subfolder.TrimEnd('/');

                await UploadDirRec(connector, job, folder, "/", new DirectoryInfo(dir), items, uploadedItems);
                if (items.Count > 0) {
                    var committedItems = await connector.CommitAsync(job, true, items);

                    // When the counts match, committed item n is paired with uploaded item n and
                    // gets that item's own path appended to the folder. Otherwise each item gets
                    // only the base folder.
                    if (committedItems.Count == items.Count) {
                        for (int n = 0; n < items.Count; n++) {
                            var item = committedItems[n];
                            item["folder"] = folder + items[n].path;
                            item["ts"] = DateTime.UtcNow.ToString("o");
                            newItems.Add(item);
                        }
                    }
                    else {
                        Logger.Warn("Committed items length != sent items length!");
                        foreach(var item in committedItems) {
                            item["folder"] = folder;
                            item["ts"] = DateTime.UtcNow.ToString("o");
                            newItems.Add(item);
                        }
                    }
                }
                return newItems;
            }
        }

        /// <summary>
        /// Walks dir depth-first, uploading files before subfolders. A file is skipped only when a
        /// stored item has the same name, the same size and a folder equal to folder + reldir, so a
        /// file whose content changes but whose length does not counts as already uploaded.
        /// </summary>
        private static async Task UploadDirRec(Connector connector, string job, string folder, string reldir, DirectoryInfo dir, List<UploadItem> items, JArray uploadedItems)
        {
            foreach(var file in dir.GetFiles()) {
                var _item = uploadedItems.FirstOrDefault(x => x["name"].Value<string>() == file.Name && x["size"].Value<long>() == file.Length && (folder + reldir) == x["folder"].Value<string>());
                if(_item == null) {
                    var item = await connector.UploadAsync(job, file.FullName, reldir);
                    items.Add(item);
                }
            }
            foreach(var subdir in dir.GetDirectories()) {
                // Builds the relative path with forward slashes. Root "/" and subfolder "db" give
                // "/db", and a nested "x" under it gives "/db/x".
                await UploadDirRec(connector, job, folder, Path.Combine(reldir, subdir.Name).Replace('\\', '/'), subdir, items, uploadedItems);
            }
        }

        /// <summary>
        /// Copies a folder tree, overwriting existing files. The extensions must be lowercase with
        /// a leading dot, such as ".bak", and a null or empty list copies all extensions. maxAge is
        /// in seconds; zero or less turns the age filter off.
        /// </summary>
        public static void Copy(string sourceDirectory, string targetDirectory, IEnumerable<string> extensions = null, int maxAge = -1)
        {
            DirectoryInfo diSource = new DirectoryInfo(sourceDirectory);
            DirectoryInfo diTarget = new DirectoryInfo(targetDirectory);

            CopyAll(diSource, diTarget, extensions, maxAge);
        }

        private static void CopyAll(DirectoryInfo source, DirectoryInfo target, IEnumerable<string> extensions, int maxAge)
        {
            // The target folder is created even if no file qualifies, and each source subfolder is
            // created in the target even when it ends up empty.
            Directory.CreateDirectory(target.FullName);

            // Copy each file into the new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                bool copy = extensions == null || extensions.Count() == 0 || extensions.Contains(fi.Extension.ToLower());
                // A file qualifies only if it was written within the last maxAge seconds. With
                // maxAge 3600, a file written two hours ago gives last write + 1 hour, which is
                // earlier than now, so it is skipped.
                if (copy && maxAge > 0) copy = File.GetLastWriteTimeUtc(fi.FullName).AddSeconds(maxAge) > DateTime.UtcNow;
                if (copy)
                    fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
            }

            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                DirectoryInfo nextTargetSubDir =
                    target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAll(diSourceSubDir, nextTargetSubDir, extensions, maxAge);
            }
        }
    }
}

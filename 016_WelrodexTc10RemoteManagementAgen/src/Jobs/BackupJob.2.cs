/*
 * Backs up local data folders to a backend in one run and raises warnings about them. Execute
 * holds a shared semaphore for the whole run and loads a JSON state file of items uploaded in
 * earlier runs. For the Exchange Sync, timeCard 10 and Dakota folders it calls UploadDir, which
 * recursively uploads files not yet in that state and commits them through a Connector. It then
 * calls CheckBackupSizeChanged and CommitBackup, which extends the state, rewrites the file and
 * posts the items. Finally it reconciles this run's warnings with the stored ones, saves them and
 * sends only the new ones. Copy is a standalone recursive copy helper with extension and age
 * filters.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quartz;
using System.Net.Http;
using System.Collections.Generic;
using System.IO;
using System;
using Welrodex.Tc10RemoteManagementAgent.Info;
using System.Diagnostics;
using System.Net;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using System.Linq;

namespace Welrodex.Tc10RemoteManagementAgent.Jobs {
	/// <summary>
	/// Quartz will not run two instances of this job class at once; the semaphore in Execute
	/// additionally serialises it against anything else waiting on Startup.ExclusiveExecution.
	/// </summary>
	[DisallowConcurrentExecution]
	public class BackupJob: IJob {

		public static readonly ILog Logger = LogManager.GetLogger(typeof(BackupJob));

		public async System.Threading.Tasks.Task Execute(IJobExecutionContext context) {
			try {
				// Waits at most 3000 ms. If the slot is refused or the wait throws, the method
				// returns before the outer try, so the finally never releases a slot that was
				// never taken.
				var granted = await Startup.ExclusiveExecution.WaitAsync(3000);
				if (!granted) {
					Logger.Warn("Another job is currently running");
					return;
				}
			} catch (Exception) {
				Logger.Warn("Another job is currently running");
				return;
			}
			try {
				var backend = context.MergedJobDataMap.GetString("backend");
				var target = context.MergedJobDataMap.GetString("target");
				var organisation = context.MergedJobDataMap.GetString("organisation");

				var uploadedItems = new JArray();
				// Holds a JSON array of every committed item from earlier runs; each item's
				// folder, name, size and ts fields drive deduplication in UploadDirRec and the
				// comparison in CheckBackupSizeChanged.
				var fn = Environment.ExpandEnvironmentVariables(@"%ProgramData%\Welrodex\Remote Management Agent für timeCard 10\backup.state");
				try {
					var backupFn = fn + ".bak";
					if (File.Exists(backupFn))
						File.Delete(backupFn);
					if (File.Exists(fn)) {
						// Load the items uploaded in previous runs
						var cnt = File.ReadAllText(fn);
						// DateParseHandling.None keeps ts as the original "o" strings, so ordering
						// them as strings stays chronological. A JSON null falls back to an empty
						// array, and so does any read or parse error, which makes every file count
						// as new and be uploaded again.
						uploadedItems = JsonConvert.DeserializeObject<JArray>(cnt, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) ?? new JArray();
					}
				} catch (Exception) {
					// Just ignore errors..
				}

				Logger.Info("Startup backup upload");

				// Upload Exchange Sync and timeCard 10 data
				var warnings = new List<WarningInfo>();
				var storedWarnings = WarningInfo.ReadStoredWarnings().Where(x => x.warning.StartsWith("backup_")).ToList();

				// Exchange Sync

				string module = "";
				try {
					// Backup local upload
					string dir = null;
					// module is set before the work so the catch can name the module that failed.
					module = "Exchange Sync für timeCard 10";
					try {
						// An ApplicationException leaves dir null, so Exchange Sync is skipped
						// silently with no warning of any kind.
						dir = ExchangeSyncInfo.GetBackupDir();
					} catch (ApplicationException) {
						// Ignore
					}
					if (dir != null) {
						var items = await UploadDir(backend, target, organisation, "Backup", module, dir, uploadedItems);
						// The size check runs before CommitBackup, so uploadedItems still holds
						// only earlier items; after the commit the newest match would be the new
						// item itself, giving a ratio of 1.
						CheckBackupSizeChanged(organisation, module, items, uploadedItems, warnings);
						await CommitBackup(backend, target, organisation, fn, uploadedItems, items);

						// Create no backup warning if there have been no items uploaded
						if (items.Count == 0) {
							// A count of zero means nothing new was uploaded, either because the
							// folder has no non-empty files or because every file already matches
							// the state.
							var warning = new WarningInfo {
								org = organisation,
								systemId = Persistence.SystemId,
								customerId = Persistence.CustomerId,
								name = module,
								warning = "backup_not_possible",
								ts = DateTime.UtcNow.ToString("o"),
							};
							warnings.Add(warning);
						}
					}
				} catch (Exception ex) {
					Logger.ErrorFormat("Backup of Exchange Sync failed: {0}", ex.Message);
					var warning = new WarningInfo {
						org = organisation,
						systemId = Persistence.SystemId,
						customerId = Persistence.CustomerId,
						name = module,
						warning = "backup_failed",
						ts = DateTime.UtcNow.ToString("o"),
					};
					warnings.Add(warning);
				}

				// timeCard 10
				module = "timeCard 10";
				try {
					// Each pair is ("Database" or "FileAttachment", path). If fetching them
					// throws, the whole timeCard loop is abandoned and a single backup_failed
					// warning without a module is recorded.
					var dirs = await GetTimecardBackupDirs();
					foreach (var dir in dirs) {
						var items = await UploadDir(backend, target, organisation, "Backup", module + "/" + dir.Key, dir.Value, uploadedItems);
						// Attachment folders are exempt from both the size check and the no-upload
						// warning, so an unchanged attachment folder raises nothing.
						if ((dir.Key != "FileAttachment"))
							CheckBackupSizeChanged(organisation, module+"/"+dir.Key, items, uploadedItems, warnings);
						await CommitBackup(backend, target, organisation, fn, uploadedItems, items);

						// Create no backup warning if there have been no items uploaded
						if ((items.Count == 0) && (dir.Key != "FileAttachment")) {
							var warning = new WarningInfo {
								org = organisation,
								systemId = Persistence.SystemId,
								customerId = Persistence.CustomerId,
								name = module,
								module = dir.Key,
								warning = "backup_not_possible",
								ts = DateTime.UtcNow.ToString("o"),
							};
							warnings.Add(warning);
						}
					}
				} catch (Exception ex) {
					Logger.ErrorFormat("Backup of timeCard 10 failed: {0}", ex.Message);
					Logger.Error(ex.StackTrace);
					var warning = new WarningInfo {
						org = organisation,
						systemId = Persistence.SystemId,
						customerId = Persistence.CustomerId,
						name = module,
						warning = "backup_failed",
						ts = DateTime.UtcNow.ToString("o"),
					};
					warnings.Add(warning);
				}

				// Dakota
				if (DakotaInfo.IsDakotaInstalled()) {
					module = "Dakota";
					try {
						// If this folder is missing, Dakota produces no upload and no warning;
						// unlike the other modules, it never raises backup_not_possible.
						var dir = Environment.ExpandEnvironmentVariables(@"%ProgramData%\ITSG\dakota_s");
						if (Directory.Exists(dir)) {
							var items = await UploadDir(backend, target, organisation, "Backup", module, dir, uploadedItems);
							CheckBackupSizeChanged(organisation, module, items, uploadedItems, warnings);
							await CommitBackup(backend, target, organisation, fn, uploadedItems, items);
						}
					} catch (Exception ex) {
						Logger.ErrorFormat("Backup of Dakota failed: {0}", ex.Message);
						var warning = new WarningInfo {
							org = organisation,
							systemId = Persistence.SystemId,
							customerId = Persistence.CustomerId,
							name = module,
							warning = "backup_failed",
							ts = DateTime.UtcNow.ToString("o"),
						};
						warnings.Add(warning);
					}
				}

				// Collect warnings to remove
				var toRemove = new List<WarningInfo>();
				// Re-reads the store. A stored backup_ warning that IsIncluded does not find in
				// this run's list is dropped as resolved; a matching one is removed from warnings,
				// so only new ones are sent. Example: stored [X failed] with this run [X failed, Y
				// not_possible] keeps X stored and sends only Y. Warnings of other kinds pass
				// through untouched.
				storedWarnings = WarningInfo.ReadStoredWarnings();
				foreach (var _warning in storedWarnings.Where(x => x.warning.StartsWith("backup_"))) {
					if (!_warning.IsIncluded(warnings))
						toRemove.Add(_warning);
					else
						warnings.RemoveAll(x => x.name == _warning.name && x.module == _warning.module && x.key == _warning.key && x.warning == _warning.warning);
				}
				foreach (var _warning in toRemove) {
					Logger.InfoFormat("Removing warning: {0}: {1} signaled at {2}", _warning.name, _warning.warning, _warning.ts);
					storedWarnings.Remove(_warning);
				}

				// Store new warnings
				if (warnings.Count > 0)
					storedWarnings.AddRange(warnings);
				// The store is rewritten on every run, even when nothing changed.
				WarningInfo.SaveStoredWarnings(storedWarnings);

				// Send new warnings
				if (warnings.Count > 0)
					await SendWarnings(backend, target, organisation, warnings);
			} finally {
				// Reached only after the semaphore was granted, so each successful wait is
				// released exactly once.
				Startup.ExclusiveExecution.Release();
			}
		}

		/// <summary>
		/// Grows the uploadedItems array shared by all modules and rewrites the whole state after
		/// each module, so earlier modules' progress survives a later failure. The state is written
		/// before the backend is told; if the post then fails, those files still count as uploaded
		/// next run. Both failures are only logged and never become backup_failed warnings.
		/// </summary>
		private async System.Threading.Tasks.Task CommitBackup(string backend, string target, string organisation, string state, JArray uploadedItems, JArray items) {
			try {
				if (items.Count > 0) {
					foreach (var item in items)
						uploadedItems.Add(item);
					File.WriteAllText(state, JsonConvert.SerializeObject(uploadedItems));
				}
			} catch (Exception ex) {
				Logger.ErrorFormat("Could not persist backup state: {0}", ex.Message);
			}
			try {
				if (items.Count > 0)
					await SendBackupInfo(backend, target, organisation, items);
			} catch (Exception ex) {
				Logger.ErrorFormat("Could not send backup infos: {0}", ex.Message);
			}
		}
		private async System.Threading.Tasks.Task SendBackupInfo(string backend, string target, string organisation, JArray items) {
			string url = String.Format("{0}/gartetor/v1/api/data{1}?__collection=backup", backend, Uri.EscapeUriString(target));
			var creds = Persistence.ReadCredentials("backend");

			foreach (var item in items) {
				// Stamps each item with the organisation and the backend customer and system IDs
				// just before posting.
				item["org"] = organisation;
				item["customerId"] = creds.CustomerId;
				item["systemId"] = creds.SystemId;
			}

			var payload = JsonConvert.SerializeObject(items);
			using (HttpClient client = HttpClientFactory.CreateClient(60)) {
				bool retry = true;
				// When no username, password or refresh token is stored, the method logs a warning
				// and returns without sending or throwing.
				if (string.IsNullOrEmpty(creds.Username) && string.IsNullOrEmpty(creds.Password) && string.IsNullOrEmpty(creds.RefreshToken)) {
					Logger.Warn("No authentication information configured");
				} else
					while (true) {
						// Authenticate
						var _token = creds.BearerToken;
						creds = await HttpClientFactory.Authenticate(client, backend, creds);
						// Credentials are persisted only when Authenticate changed the token.
						if (creds.BearerToken != _token)
							Persistence.StoreCredentials("backend", creds);

						HttpRequestMessage req = new HttpRequestMessage {
							RequestUri = new Uri(url),
							Method = HttpMethod.Post,
							Content = new StringContent(payload, System.Text.Encoding.UTF8, "application/json"),
						};
						req.Headers.Add("authorization", "bearer " + creds.BearerToken);

						Logger.InfoFormat("Sending {0} backup info(s) to {1}", items.Count, url);
						HttpResponseMessage response = await client.SendAsync(req);

						if (response.IsSuccessStatusCode) {
							// Parse response
							string res = await response.Content.ReadAsStringAsync();
							Logger.Debug(res);

							break;
						} else if (response.StatusCode == HttpStatusCode.Unauthorized) {
							if (retry) {
								// Retry
								creds.BearerToken = null;
								creds.BearerTokenExpires = null;
								retry = false;
							} else {
								throw new UnauthorizedException();
							}
						} else if (response.StatusCode == HttpStatusCode.NotFound) {
							throw new NotFoundException();
						} else {
							var res = await response.Content.ReadAsStringAsync();
							throw new ApplicationException(res);
						}
					}
			}
		}

		private void CheckBackupSizeChanged(string organisation, string module, JArray items, JArray uploadedItems, List<WarningInfo> warnings) {
			// Check if upload is significantly smaller than last upload
			if ((uploadedItems.Count > 0) && (items.Count > 0)) {
				// Picks the newest earlier item whose folder contains the module string (a
				// substring match), then the newest new item in exactly that folder, so only one
				// file's size is compared.
				var lastUpload = uploadedItems.Where(x => x["folder"].Value<string>().Contains(module)).OrderByDescending(x => x["ts"].Value<string>()).FirstOrDefault();
				if (lastUpload != null) {
					var cb = items.Where(x => x["folder"].Value<string>() == lastUpload["folder"].Value<string>()).OrderByDescending(x => x["ts"].Value<string>()).FirstOrDefault();
					if (cb != null) {
						var ratio = cb["size"].Value<double>() / lastUpload["size"].Value<double>();
						// Example: 300 MB before and 150 MB now gives 0.5, which warns; 250 MB
						// gives about 0.83, which does not.
						if (ratio < 0.66) {
							// "timeCard 10/Database" splits into name "timeCard 10" and module
							// "Database"; a module without a slash leaves warning.module unset.
							var parts = module.Split('/');
							var warning = new WarningInfo {
								org = organisation,
								systemId = Persistence.SystemId,
								customerId = Persistence.CustomerId,
								name = parts[0],
								warning = "backup_size_changed",
								ts = DateTime.UtcNow.ToString("o"),
							};
							if (parts.Length > 1)
								warning.module = parts[1];
							warnings.Add(warning);
						}
					}
				}
			}
		}

		/// <summary>
		/// Follows the same authentication and retry rules as SendBackupInfo, but posts the
		/// serialised WarningInfo list to the warnings collection.
		/// </summary>
		private async System.Threading.Tasks.Task SendWarnings(string backend, string target, string organisation, List<WarningInfo> warnings) {
			string url = String.Format("{0}/gartetor/v1/api/data{1}?__collection=warnings", backend, Uri.EscapeUriString(target));
			var creds = Persistence.ReadCredentials("backend");

			var payload = JsonConvert.SerializeObject(warnings);
			using (HttpClient client = HttpClientFactory.CreateClient(60)) {
				bool retry = true;
				if (string.IsNullOrEmpty(creds.Username) && string.IsNullOrEmpty(creds.Password) && string.IsNullOrEmpty(creds.RefreshToken)) {
					Logger.Warn("No authentication information configured");
				} else
					while (true) {
						// Authenticate
						var _token = creds.BearerToken;
						creds = await HttpClientFactory.Authenticate(client, backend, creds);
						if (creds.BearerToken != _token)
							Persistence.StoreCredentials("backend", creds);

						HttpRequestMessage req = new HttpRequestMessage {
							RequestUri = new Uri(url),
							Method = HttpMethod.Post,
							Content = new StringContent(payload, System.Text.Encoding.UTF8, "application/json"),
						};
						req.Headers.Add("authorization", "bearer " + creds.BearerToken);

						Logger.InfoFormat("Sending {0} warnings to {1}", warnings.Count, url);
						HttpResponseMessage response = await client.SendAsync(req);

						if (response.IsSuccessStatusCode) {
							// Parse response
							string res = await response.Content.ReadAsStringAsync();
							Logger.Debug(res);

							break;
						} else if (response.StatusCode == HttpStatusCode.Unauthorized) {
							if (retry) {
								// Retry
								creds.BearerToken = null;
								creds.BearerTokenExpires = null;
								retry = false;
							} else {
								throw new UnauthorizedException();
							}
						} else if (response.StatusCode == HttpStatusCode.NotFound) {
							throw new NotFoundException();
						} else {
							var res = await response.Content.ReadAsStringAsync();
							throw new ApplicationException(res);
						}
					}
			}
		}

		private static async System.Threading.Tasks.Task<IEnumerable<KeyValuePair<string, string>>> GetTimecardBackupDirs() {
			var backupDirs = new List<KeyValuePair<string, string>>();

			// Starts from the default proxy, falling back to the system proxy; a parseable
			// HTTP_PROXY overrides both, while a malformed one is logged and ignored.
			System.Net.IWebProxy proxy = WebRequest.DefaultWebProxy;
			if (proxy == null)
				proxy = WebRequest.GetSystemWebProxy();
			string addr = Environment.GetEnvironmentVariable("HTTP_PROXY");
			if (!string.IsNullOrWhiteSpace(addr)) {
				try {
					var _addr = new Uri(addr);
					proxy = new WebProxy(_addr);
				} catch (Exception ex) {
					Logger.ErrorFormat("Malformed proxy address '{0}': {1}", addr, ex.Message);
				}
			}

			// Cookies are kept so the session set by the login request is carried on the settings
			// and logout requests made with the same client.
			var handler = new HttpClientHandler { UseCookies = true, Proxy = proxy };
			var disableCertValidation = Startup.GetSetting("disable-certificate-validation", "AppSettings") == "true";
			if (disableCertValidation)
				handler.ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => true;
			using (var client = new HttpClient(handler)) {
				client.Timeout = TimeSpan.FromSeconds(60);
				client.DefaultRequestHeaders.Add("User-Agent", Startup.GetSetting("timecard-user-agent", "AppSettings"));

				var creds = Persistence.ReadCredentials("timecard");
				// Missing credentials throw, and Execute turns that into a backup_failed warning
				// for timeCard 10.
				if (string.IsNullOrEmpty(creds.Username) || (string.IsNullOrEmpty(creds.Password) && string.IsNullOrEmpty(creds.Url))) {
					Logger.Warn("No authentication information configured for timeCard 10");
					throw new ApplicationException("No authentication information configured for timeCard 10");
				}

				// Login
				var url = string.Format("{0}/Home/Login", creds.Url);
				var req = new HttpRequestMessage {
					RequestUri = new Uri(url),
					Method = HttpMethod.Post,
					Content = new StringContent(string.Format("Username={0}&Password={1}", Uri.EscapeDataString(creds.Username), Uri.EscapeDataString(creds.Password)), System.Text.Encoding.UTF8, "application/x-www-form-urlencoded"),
				};
				Logger.DebugFormat("Login to timeCard 10: {0}", url);
				HttpResponseMessage response = await client.SendAsync(req);
				if (!response.IsSuccessStatusCode) {
					Logger.WarnFormat("Login to timecard 10 \"{0}\" failed", url);
					throw new ApplicationException("Login failed");
				}

				// Once the login succeeds, the finally always attempts a logout, even when loading
				// the settings throws; a failed logout is only logged.
				try {
					// Get database settings
					url = string.Format("{0}/SettingsDatabase/GetSettings", creds.Url);
					req = new HttpRequestMessage {
						RequestUri = new Uri(url),
						Method = HttpMethod.Get,
					};
					Logger.DebugFormat("Loading database settings from timeCard 10: {0}", url);
					response = await client.SendAsync(req);
					if (!response.IsSuccessStatusCode) {
						Logger.WarnFormat("Loading database settings from timecard 10 \"{0}\" failed", url);
						throw new ApplicationException("Loading database settings failed");
					}

					// Parse response
					var msg = await response.Content.ReadAsStringAsync();
					var res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

					// A missing key simply leaves that folder out. If both are missing the list is
					// empty, and Execute then uploads nothing and raises no warning for timeCard
					// 10.
					var dbVal = res["BackupPath"];
					if (dbVal != null)
						backupDirs.Add(new KeyValuePair<string, string>("Database", dbVal.Value<string>()));

					// Get attachment path					
					url = string.Format("{0}/Settings/GetSettings", creds.Url);
					req = new HttpRequestMessage {
						RequestUri = new Uri(url),
						Method = HttpMethod.Get,
					};
					Logger.DebugFormat("Loading settings from timeCard 10: {0}", url);
					response = await client.SendAsync(req);
					if (!response.IsSuccessStatusCode) {
						Logger.WarnFormat("Loading settings from timecard 10 \"{0}\" failed", url);
						throw new ApplicationException("Loading settings failed");
					}

					// Parse response
					msg = await response.Content.ReadAsStringAsync();
					res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

					var attPath = res["FileAttachmentPath"];
					if (attPath != null)
						backupDirs.Add(new KeyValuePair<string, string>("FileAttachment", attPath.Value<string>()));
				} finally {
					// Logout
					url = string.Format("{0}/Home/Logout", creds.Url);
					req = new HttpRequestMessage {
						RequestUri = new Uri(url),
						Method = HttpMethod.Get,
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
		/// Returns the committed items, each with folder and ts set, or an empty array when dir
		/// does not exist or nothing new was found. Files go under
		/// /root/module/customerId/systemId; the GUID job id groups every upload of this call into
		/// one commit.
		/// </summary>
		public static async System.Threading.Tasks.Task<JArray> UploadDir(string backend, string target, string organisation, string root, string module, string dir, JArray uploadedItems) {
			var newItems = new JArray();
			if (!Directory.Exists(dir)) {
				return newItems;
			}

			var creds = Persistence.ReadCredentials("backend");
			string subfolder = String.Format("/{0}/{1}/{2}/{3}", root, module, creds.CustomerId, creds.SystemId);
			using (Connector connector = new Connector(backend, target, subfolder, 600)) {
				string job = Guid.NewGuid().ToString();
				List<UploadItem> items = new List<UploadItem>();

				// Example: target "/t/" and subfolder "/Backup/Dakota/C/S" give
				// "/t/Backup/Dakota/C/S"; file paths relative to dir are appended to this.
				var folder = target.TrimEnd(new char[] { '/' }) + subfolder.TrimEnd(new char[] { '/' });

				// Uploade all files
				await UploadDirRec(connector, job, folder, "/", new DirectoryInfo(dir), items, uploadedItems);

				// Commit upload
				if (items.Count>0) {
					var committedItems = await connector.CommitAsync(job, true, items);
					// When the counts match, committed item n is paired with sent item n, and its
					// folder becomes folder plus that file's relative directory, e.g. "…/S/" or
					// "…/S/sub", which is the key UploadDirRec matches on.
					if (committedItems.Count == items.Count) {
						for (int n = 0; n < items.Count; n++) {
							var item = committedItems[n];
							item["folder"] = folder + items[n].path;
							item["ts"] = DateTime.UtcNow.ToString("o");
							newItems.Add(item);
						}
					} else {
						// With a count mismatch, folder lacks the relative directory, so these
						// items never match in UploadDirRec and the files are uploaded again on a
						// later run.
						Logger.Warn("Committed items length != sent items length!");
						foreach (var item in committedItems) {
							item["folder"] = folder;
							item["ts"] = DateTime.UtcNow.ToString("o");
							newItems.Add(item);
						}
					}
				}
				return newItems;
			}
		}

		private static async System.Threading.Tasks.Task UploadDirRec(Connector connector, string job, string folder, string reldir, DirectoryInfo dir, List<UploadItem> items, JArray uploadedItems) {
			foreach (FileInfo file in dir.GetFiles()) {
				// A file counts as already uploaded only if its name, its size and folder plus
				// reldir all match a state item; a changed size forces a new upload, and empty
				// files are never uploaded.
				var _item = uploadedItems.FirstOrDefault(x => x["name"].Value<string>() == file.Name && x["size"].Value<long>() == file.Length && folder + reldir == x["folder"].Value<string>());
				if ((_item == null) && (file.Length>0)) {
					var item = await connector.UploadAsync(job, file.FullName, reldir);
					if (item != null)
						items.Add(item.Value);
				}
			}
			foreach (DirectoryInfo subdir in dir.GetDirectories()) {
				// Path.Combine("/", "sub") gives "/sub". Replacing backslashes turns nested
				// results such as "/sub\inner" into "/sub/inner", matching the stored folder
				// format.
				await UploadDirRec(connector, job, folder, Path.Combine(reldir, subdir.Name).Replace('\\', '/'), subdir, items, uploadedItems);
			}
		}

		/// <summary>
		/// maxAge is in seconds, and zero or a negative value disables the age filter. extensions
		/// is compared with the lower-cased extension including its dot (e.g. ".bak"), and null or
		/// empty allows every file.
		/// </summary>
		public static void Copy(string sourceDirectory, string targetDirectory, IEnumerable<string> extensions = null, int maxAge = -1) {
			DirectoryInfo diSource = new DirectoryInfo(sourceDirectory);
			DirectoryInfo diTarget = new DirectoryInfo(targetDirectory);

			CopyAll(diSource, diTarget, extensions, maxAge);
		}

		private static void CopyAll(DirectoryInfo source, DirectoryInfo target, IEnumerable<string> extensions, int maxAge) {
			// Every target directory is created, even when none of its files pass the filters.
			Directory.CreateDirectory(target.FullName);

			// Copy each file into the new directory.
			foreach (FileInfo fi in source.GetFiles()) {
				var okay = extensions == null || extensions.Count() == 0 || extensions.Contains(fi.Extension.ToLower());
				if (okay && (maxAge > 0))
					okay = File.GetLastWriteTimeUtc(fi.FullName).AddSeconds(maxAge) > DateTime.UtcNow;
				if (okay)
					fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
			}

			// Copy each subdirectory using recursion.
			foreach (DirectoryInfo diSourceSubDir in source.GetDirectories()) {
				DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
				CopyAll(diSourceSubDir, nextTargetSubDir, extensions, maxAge);
			}
		}
	}
}

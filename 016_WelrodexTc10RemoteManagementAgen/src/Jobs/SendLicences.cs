/*
 * Quartz job that collects license entries from several readers, derives expiry and connectivity
 * warnings, saves the warning list, and posts licenses and new warnings to a backend. Stored
 * warnings carry state between runs: entries are pruned when their condition clears, and new ones
 * are queued only if not already stored. A SHA-256 hash of the license JSON is kept in a state
 * file, so an unchanged license set is not posted again. Both uploads share one HttpClient and one
 * credential object, and each upload may refresh the bearer token once after a 401.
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
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Welrodex.Tc10RemoteManagementAgent.Jobs
{
	/// <summary>
	/// Prevents overlapping runs, which matters because each run reads and rewrites both the stored
	/// warnings and the license state file.
	/// </summary>
	[DisallowConcurrentExecution]
	public class SendLicences : IJob
	{
		public static readonly ILog Logger = LogManager.GetLogger(typeof(SendLicences));
		/// <summary>
		/// Width of the near-expiry window before validTo; a license inside it gets lic_expires_in
		/// unless a replacement key is present.
		/// </summary>
		public static readonly TimeSpan licWarningSpan = TimeSpan.FromDays(60);

		public async Task Execute(IJobExecutionContext context)
		{
			// Values come from the merged job data map, so trigger data overrides job data stored
			// under the same key.
			string backend = context.MergedJobDataMap.GetString("backend");
			string target = context.MergedJobDataMap.GetString("target");
			string organisation = context.MergedJobDataMap.GetString("organisation");
			await Execute(backend, target, organisation);
		}

		/// <summary>
		/// Readers are called in a fixed order and their results concatenated; the timecard result
		/// is also kept on its own because the second pass depends on whether it is empty.
		/// </summary>
		public async Task Execute(string backend, string target, string organisation)
		{
			List<LicenseInfo> allLicences = new List<LicenseInfo>();

			// exchangesync
			IEnumerable<LicenseInfo> licences = ExchangeSyncInfo.ReadLicense(organisation);
			allLicences.AddRange(licences);

			// remotemanagementagent
			licences = RemoteManagementAgentInfo.ReadLicense(organisation);
			allLicences.AddRange(licences);

			// timecard
			IEnumerable<LicenseInfo> tcLicences = await TimecardInfo.ReadLicense(organisation);
			allLicences.AddRange(tcLicences);

			// IIS for 4p
			licences = await IISInfo.ReadLicense(organisation);
			allLicences.AddRange(licences);

			// Dakota
			licences = await DakotaInfo.ReadLicense(organisation);
			allLicences.AddRange(licences);

			// With no licenses at all, the method returns before it touches stored warnings, the
			// state file or the network.
			if (allLicences.Count() == 0)
			{
				Logger.Warn("No licenses to report");
				return;
			}

			// add timestamps
			string ts = DateTime.UtcNow.ToString("o");
			// One timestamp is shared by every entry and replaces whatever each reader set.
			allLicences.ForEach(x => x.ts = ts);

			// license warnings
			List<WarningInfo> warnings = new List<WarningInfo>();

			// only one instance of every warning may be stored
			List<WarningInfo> storedWarnings = WarningInfo.ReadStoredWarnings();
			// Matches are collected first and removed afterwards because storedWarnings cannot
			// change while it is being enumerated.
			List<WarningInfo> toRemove = new List<WarningInfo>();

			foreach (WarningInfo _warning in storedWarnings)
			{
				// A stored "lic_" warning is dropped when an active license with the same name,
				// module and key is now healthy: valid from today or earlier and ending more than
				// 60 days after today. If either date fails to parse, the name/module/key match
				// alone clears the warning.
				if (_warning.warning.StartsWith("lic_") && allLicences.Any(x =>
					{
						bool matches =
							x.name == _warning.name &&
							x.module == _warning.module &&
							x.licKey == _warning.key &&
							x.active;

						if (matches)
						{
							if (DateTime.TryParse(x.validFrom, out DateTime vf) &&
								DateTime.TryParse(x.validTo, out DateTime vt))
							{
								matches = matches && vf.Date <= DateTime.Now.Date && (DateTime.Now.Date + licWarningSpan < vt.Date);
							}
						}

						return matches;
					})
				)
				{
					toRemove.Add(_warning);
				}
			}

			foreach (var _warning in toRemove)
			{
				Logger.InfoFormat("Removing warning: {0}/{1}/{2}: {3} signaled at {4}", _warning.name, _warning.module, _warning.key, _warning.warning, _warning.ts);
				storedWarnings.Remove(_warning);
			}

			bool sendWarnings = false;

			// 1st pass: look for expired and soon to be expired licenses
			foreach (LicenseInfo lic in allLicences.Where(x => x.active))
			{
				if (DateTime.TryParse(lic.validFrom, out DateTime vf) &&
					DateTime.TryParse(lic.validTo, out DateTime vt))
				{
					WarningInfo warning = null;

					if (DateTime.Now.Date < vf.Date)
					{
						warning = new WarningInfo
						{
							org = organisation,
							systemId = Persistence.SystemId,
							customerId = Persistence.CustomerId,
							name = lic.name,
							module = lic.module,
							key = lic.licKey,
							warning = "lic_not_valid_yet",
							ts = DateTime.UtcNow.ToString("o")
						};
					}
					else if (DateTime.Now.Date > vt.Date)
					{
						// have we got a new proper license?
						IEnumerable<LicenseInfo> newLicences = allLicences.Where(x =>
							x.name == lic.name &&
							x.module == lic.module &&
							x.licKey != lic.licKey).Where(x =>
							{
								if (DateTime.TryParse(x.validFrom, out DateTime nowVf) &&
									DateTime.TryParse(x.validTo, out DateTime nowVt))
								{
									// Subtracting one day lets a renewal that starts the day after
									// the old validTo still count as seamless; for example, old
									// end on day 10 and new start on day 11 gives 11-1=10 <= 10,
									// which passes.
									DateTime _nowVf = nowVf.Date - new TimeSpan(1, 0, 0, 0);
									return _nowVf <= vt.Date && (DateTime.Now.Date + licWarningSpan < nowVt.Date);
								}
								return false;
							});
						// The expiry is reported only if no other key for the same name and module
						// passes the renewal test; val is (validTo - now).Days, which is negative
						// here.
						if (newLicences.Count() == 0)
						{
							warning = new WarningInfo
							{
								org = organisation,
								systemId = Persistence.SystemId,
								customerId = Persistence.CustomerId,
								name = lic.name,
								module = lic.module,
								key = lic.licKey,
								warning = "lic_expired",
								val = (vt - DateTime.Now).Days,
								ts = DateTime.UtcNow.ToString("o")
							};
						}
					}
					else if ((DateTime.Now.Date + licWarningSpan) >= vt.Date)
					{
						// have we got a new proper license?
						IEnumerable<LicenseInfo> newLicences = allLicences.Where(x =>
							x.name == lic.name &&
							x.module == lic.module &&
							x.licKey != lic.licKey).Where(x =>
							{
								if (DateTime.TryParse(x.validFrom, out DateTime nowVf) &&
									DateTime.TryParse(x.validTo, out DateTime nowVt))
								{
									DateTime _nowVf = nowVf.Date - new TimeSpan(1, 0, 0, 0);
									return _nowVf <= vt.Date && (DateTime.Now.Date + licWarningSpan < nowVt.Date);
								}
								return false;
							});
						// The near-expiry warning uses the same renewal test; its val is the
						// number of whole days remaining, for example 30 when about 30.4 days are
						// left.
						if (newLicences.Count() == 0)
						{
							warning = new WarningInfo
							{
								org = organisation,
								systemId = Persistence.SystemId,
								customerId = Persistence.CustomerId,
								name = lic.name,
								module = lic.module,
								key = lic.licKey,
								warning = "lic_expires_in",
								val = (vt - DateTime.Now).Days,
								ts = DateTime.UtcNow.ToString("o")
							};
						}
					}

					// A warning for which IsIncluded finds a match in storedWarnings is not
					// queued, so an ongoing condition is not reported again on every run.
					if (warning != null && !warning.IsIncluded(storedWarnings))
					{
						warnings.Add(warning);
					}

					warning = null;
				}
			}

			// 2nd pass: application specific warnings
			string tcName = TimecardInfo.GetTimeCardDisplayName();
			// An empty timecard result is treated as a possible connection problem: a probe load
			// is attempted first, and a repair is tried only if that probe throws.
			if (tcLicences.Count() == 0)
			{
				Logger.Warn("No timeCard licences available. Checking connection ...");
				try
				{
					await TimecardInfo.LoadTimeCardInfo(organisation);
				}
				catch (Exception ex)
				{
					Logger.ErrorFormat("No connection to timeCard: {0}", ex.Message);

					bool tcConnection = false;
					try
					{
						Logger.Debug("Trying to fix connection to timeCard ...");
						tcConnection = await CheckTimeCardConnectionJob.FixTimeCardConnection();
						if (tcConnection)
						{
							Logger.Info("Successfully fixed connection to timeCard");
						}
					}
					catch (Exception ex2)
					{
						Logger.WarnFormat("Could not fix timeCard connection: {0}", ex2.Message);
					}

					// it could be that OPC service is a bit slow in coming up or
					// the connection was NEVER successfully done ...
					// removing and re-adding the warning will address the "3 error
					// limit" in the backend
					if (tcConnection)
					{
						// remove warning, if present
						WarningInfo _warning = storedWarnings.FirstOrDefault(x => x.warning == "check_no_connection" && x.name == tcName);
						// After a successful repair, any stored check_no_connection for this
						// display name is removed, so a later failure queues it again.
						if (_warning != null) storedWarnings.Remove(_warning);
					}
					else
					{
						// add only, if not available
						if (!storedWarnings.Any(x => x.warning == "check_no_connection" && x.name == tcName))
						{
							// When the warning is already stored, nothing new is queued and this
							// branch leaves sendWarnings unchanged.
							WarningInfo warning = new WarningInfo
							{
								org = organisation,
								systemId = Persistence.SystemId,
								customerId = Persistence.CustomerId,
								name = tcName,
								warning = "check_no_connection",
								ts = DateTime.UtcNow.ToString("o")
							};
							warnings.Add(warning);
						}
					}
				}
			}
			else
			{
				// we're good ...
				WarningInfo _warning = storedWarnings.FirstOrDefault(x => x.warning == "check_no_connection" && x.name == tcName);
				// A non-empty timecard list shows that the connection works, so the stored
				// connection warning is cleared.
				if (_warning != null) storedWarnings.Remove(_warning);

				// eAU? company connect?
				if (tcLicences.Any(x => x.name == tcName && (x.module == "eAU" || x.module == "AU") && !string.IsNullOrEmpty(x.licKey) && x.active))
				{
					// This check runs only when an active timecard license with a key exists for
					// the eAU or AU module under the timecard display name.
					bool wrongVersion = false;
					string eAUName = TimecardInfo.GeteAUAgentDisplayName();
					string eAUVersion = TimecardInfo.GeteAUAgentDisplayVersion();
					if (string.IsNullOrEmpty(eAUVersion)) wrongVersion = true;
					else
					{
						// The version must have at least three numeric dot-separated parts, and
						// any extra parts are ignored; 22.3.1 and 21.9.9 are flagged, while 22.3.2
						// and 23.0.0 pass.
						string[] parts = eAUVersion.Split('.');
						if (parts.Length < 3) wrongVersion = true;
						else
						{
							if (Int32.TryParse(parts[0], out int major) &&
								Int32.TryParse(parts[1], out int minor) &&
								Int32.TryParse(parts[2], out int patch))
							{
								Logger.DebugFormat("{0} version: major: {1}, minor: {2}, patch: {3}", eAUName, major, minor, patch);
								if (major < 22) wrongVersion = true;
								else if (major == 22 && minor < 3) wrongVersion = true;
								else if (major == 22 && minor == 3 && patch < 2) wrongVersion = true;
							}
							else wrongVersion = true;
						}
					}

					if (wrongVersion)
					{
						Logger.WarnFormat("Found wrong version of {0} service: {1}. Please update your installation until 31.12.2023!", eAUName, eAUVersion ?? string.Empty);
						// Whole days left until a fixed deadline; once this reaches zero or below,
						// no update warning is added.
						int validTo = (new DateTime(2024, 1, 1) - DateTime.Now).Days;
						// A stored check_must_update whose val is within 7 days of the current
						// count suppresses a new one, so an updated countdown is queued about once
						// a week.
						if (validTo > 0 && !storedWarnings.Any(x => x.warning == "check_must_update" && x.name == eAUName && Math.Abs(x.val - validTo) <= 7))
						{
							Logger.DebugFormat("Adding check_must_update for {0}", eAUName);
							WarningInfo warning = new WarningInfo
							{
								org = organisation,
								systemId = Persistence.SystemId,
								customerId = Persistence.CustomerId,
								name = eAUName,
								warning = "check_must_update",
								val = validTo,
								ts = DateTime.UtcNow.ToString("o")
							};
							warnings.Add(warning);
						}
					}
					else
					{
						// ToArray takes a snapshot of the matches, so removing them from
						// storedWarnings does not disturb the enumeration.
						var toDelete = storedWarnings.Where(x => x.warning == "check_must_update" && x.name == eAUName).ToArray();
						if (toDelete.Length > 0)
						{
							Logger.DebugFormat("Removing {0} check_must_update for {1}", toDelete.Length, eAUName);

							foreach (var x in toDelete) storedWarnings.Remove(x);
						}
					}
				}
			}

			// New warnings join the stored list before it is saved, so the next run finds them
			// already recorded.
			if (warnings.Count > 0)
			{
				sendWarnings = true;
				storedWarnings.AddRange(warnings);
			}

			// write back warnings
			WarningInfo.SaveStoredWarnings(storedWarnings);

			bool sendLicenses = true;

			try
			{
				// The fingerprint is the space-joined JSON of each license rebuilt with new
				// LicenseInfo(x) and ts set to null, so the per-run timestamp does not make every
				// run look changed.
				string lics = string.Join(" ", allLicences.Select(x =>
				{
					return JsonConvert.SerializeObject(new LicenseInfo(x) { ts = null });
				}));

				using (SHA256 sha256 = SHA256.Create())
				{
					string hash = Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(lics)));
					string fn = Environment.ExpandEnvironmentVariables(@"%ProgramData%\Welrodex\Remote Management Agent für timeCard 10\licence.state");
					if (System.IO.File.Exists(fn))
					{
						string lastHash = System.IO.File.ReadAllText(fn);
						// A matching hash suppresses the license upload; a missing file or any
						// read/write exception leaves sendLicenses true, so the licenses are sent.
						if (lastHash.Trim() == hash)
						{
							Logger.Debug("Licences did not change");
							sendLicenses = false;
						}
					}

					// only write the file, if the licences changed
					if (sendLicenses) System.IO.File.WriteAllText(fn, hash);
				}
			}
			catch (Exception ex)
			{
				Logger.ErrorFormat("Could not read/write licence state: {0}", ex.Message);
			}

			// nothing changed? -> nothing to send
			if (!sendLicenses && !sendWarnings) return;

			using (HttpClient client = HttpClientFactory.CreateClient())
			{
				bool retry = true;

				StoredCredentials creds = Persistence.ReadCredentials("backend");
				// Returns without sending anything when username, password and refresh token are
				// all empty.
				if (string.IsNullOrEmpty(creds.Username) && string.IsNullOrEmpty(creds.Password) && string.IsNullOrEmpty(creds.RefreshToken))
				{
					Logger.Warn("No authentication information configured");
					return;
				}

				if (sendLicenses)
				{
					HttpResponseMessage response;
					// The loop runs at most twice: a 401 clears the bearer token and its expiry so
					// Authenticate has to log in again, and a second 401 throws
					// UnauthorizedException; 404 and any other failure throw at once.
					while (true)
					{
						// login, if required
						string _token = creds.BearerToken;
						// Credentials are written back only when Authenticate returned a different
						// bearer token.
						creds = await HttpClientFactory.Authenticate(client, backend, creds);

						// store token
						if (creds.BearerToken != _token) Persistence.StoreCredentials("backend", creds);

						// send licences to server
						string url = $"{backend}/gartetor/v1/api/data{Uri.EscapeUriString(target)}?__collection=licences";
						string payload = JsonConvert.SerializeObject(allLicences);
						HttpRequestMessage req = new HttpRequestMessage
						{
							RequestUri = new Uri(url),
							Method = HttpMethod.Post,
							Content = new StringContent(payload, Encoding.UTF8, "application/json")
						};
						req.Headers.Add("authorization", "bearer " + creds.BearerToken);
						Logger.InfoFormat("Sending {0} licence(s) to {1}", allLicences.Count(), url);
						response = await client.SendAsync(req);
						if (response.IsSuccessStatusCode)
						{
							string res = await response.Content.ReadAsStringAsync();
							Logger.Debug(res);
							break;
						}
						else if (response.StatusCode == HttpStatusCode.Unauthorized)
						{
							if (!retry)
							{
								throw new UnauthorizedException();
							}
							else
							{
								creds.BearerToken = null;
								creds.BearerTokenExpires = null;
								retry = false;
							}
						}
						else
						{
							if (response.StatusCode == HttpStatusCode.NotFound)
								throw new NotFoundException();

							string res = await response.Content.ReadAsStringAsync();
							throw new ApplicationException(res);
						}
					}
				}

				if (sendWarnings)
				{
					// retry is reset so the warnings upload gets its own single 401 retry,
					// starting from the token the license upload may have refreshed.
					retry = true;
					HttpResponseMessage response;
					while (true)
					{
						// login, if required
						string _token = creds.BearerToken;
						creds = await HttpClientFactory.Authenticate(client, backend, creds);

						// store token
						if (creds.BearerToken != _token) Persistence.StoreCredentials("backend", creds);

						// send warnings to server
						string url = $"{backend}/gartetor/v1/api/data{Uri.EscapeUriString(target)}?__collection=warnings";
						// Only warnings created in this run are posted, not the whole stored list.
						string payload = JsonConvert.SerializeObject(warnings);
						HttpRequestMessage req = new HttpRequestMessage
						{
							RequestUri = new Uri(url),
							Method = HttpMethod.Post,
							Content = new StringContent(payload, Encoding.UTF8, "application/json")
						};
						req.Headers.Add("authorization", "bearer " + creds.BearerToken);
						Logger.InfoFormat("Sending {0} warnings(s) to {1}", warnings.Count(), url);
						response = await client.SendAsync(req);
						if (response.IsSuccessStatusCode)
						{
							string res = await response.Content.ReadAsStringAsync();
							Logger.Debug(res);
							break;
						}
						else if (response.StatusCode == HttpStatusCode.Unauthorized)
						{
							if (!retry)
							{
								throw new UnauthorizedException();
							}
							else
							{
								creds.BearerToken = null;
								creds.BearerTokenExpires = null;
								retry = false;
							}
						}
						else
						{
							if (response.StatusCode == HttpStatusCode.NotFound)
								throw new NotFoundException();

							string res = await response.Content.ReadAsStringAsync();
							throw new ApplicationException(res);
						}
					}
				}
			}
		}
	}
}

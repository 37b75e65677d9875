/*
 * Gathers licence records from several info sources, gives them one shared timestamp, and
 * reconciles them against the persisted warning list. Stored warnings whose cause is gone are
 * dropped, and new expiry, token, connection and version warnings are added. The updated list is
 * then saved. Licences are posted to the backend only when their SHA-256 fingerprint (timestamps
 * excluded) differs from the one kept in a state file, and warnings only when this run produced
 * new ones. The Quartz entry point loads job data and the warning-window setting into the static
 * licWarningSpan, then delegates to the string overload that does the work.
 */
using log4net;
using Newtonsoft.Json;
using Quartz;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using Welrodex.Tc10RemoteManagementAgent.Info;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Welrodex.Tc10RemoteManagementAgent.Jobs
{
  /// <summary>
  /// Quartz will not start a second run of this job detail while one is still running, so two runs
  /// cannot update the state file and stored warnings at the same time.
  /// </summary>
  [Quartz.DisallowConcurrentExecution]
  public class SendLicences : IJob
  {
    public static readonly ILog Logger = LogManager.GetLogger(typeof(SendLicences));
    /// <summary>
    /// Static, so it outlives a single run: a valid setting replaces it, an invalid one leaves the
    /// last value in place, and a direct call to the string overload uses whatever value is current
    /// (initially 60 days).
    /// </summary>
    private static TimeSpan licWarningSpan = TimeSpan.FromDays(60);

    public async Task Execute(IJobExecutionContext context)
    {
      var backend = context.MergedJobDataMap.GetString("backend");
      var target = context.MergedJobDataMap.GetString("target");
      var organisation = context.MergedJobDataMap.GetString("organisation");
      var _licWarningDays = Startup.GetSetting("licence-warning-days", "AppSettings", "60");
      try
      {
        // Non-numeric text makes int.Parse throw, which is caught below; numbers outside 10–180
        // inclusive are only logged (e.g. "5" keeps the previous span).
        int licWarningDays = int.Parse(_licWarningDays);
        if (licWarningDays >= 10 && licWarningDays <= 180)
          licWarningSpan = TimeSpan.FromDays(licWarningDays);
        else
          Logger.WarnFormat("Invalid licence-warning-days ({0}): must be between 10 and 180 days", licWarningDays);
      }
      catch (Exception)
      {
        Logger.WarnFormat("Invalid licence-warning-days ({0})", _licWarningDays);
      }

      await Execute(backend, target, organisation);
    }

    public async Task Execute(string backend, string target, string organisation)
    {
      var allLicences = new List<LicenseInfo> { };
      var licences = RemoteManagementAgentInfo.ReadLicense(organisation);
      allLicences.AddRange(licences);

      var tcLicences = await TimecardInfo.ReadLicense(organisation);
      allLicences.AddRange(tcLicences);

      // ExchangeSyncInfo is consulted only when no TimecardInfo licence already has a module
      // containing that module's name, so the same module is not added from both sources.
      if (!tcLicences.Any(x => !string.IsNullOrEmpty(x.module) && x.module.Contains("ExchangeSync")))
      {
        licences = ExchangeSyncInfo.ReadLicense(organisation);
        allLicences.AddRange(licences);
      }

      licences = await IISInfo.ReadLicense(organisation);
      allLicences.AddRange(licences);

      licences = await DakotaInfo.ReadLicense(organisation);
      allLicences.AddRange(licences);

      // With nothing collected, the run ends before any stored warning is changed, the state file
      // is touched or anything is sent.
      if (allLicences.Count() == 0)
      {
        Logger.Warn("No licenses to report");
        return;
      }

      // All records of one run share a single round-trip UTC timestamp, which is cleared again
      // before fingerprinting.
      var ts = DateTime.UtcNow.ToString("o");
      allLicences.ForEach(x => x.ts = ts);

      List<WarningInfo> warnings = new List<WarningInfo> { };
      var storedWarnings = WarningInfo.ReadStoredWarnings();
      //Remove all stored licence warning which have been fixed
      var toRemove = new List<WarningInfo> { };
      // A stored lic_/cert_ warning counts as resolved when an active licence with the same name,
      // module and key has started and ends after today plus the window. With a 60-day window,
      // validTo = today+61 resolves it and today+60 does not. If either date fails to parse, the
      // identity match alone resolves it. Other warning kinds are left alone here.
      foreach (var _warning in storedWarnings)
      {
        if ((_warning.warning.StartsWith("lic_") || _warning.warning.StartsWith("cert_")) &&
          allLicences.Any(x =>
          {
            var res = x.name == _warning.name && x.module == _warning.module && x.licKey == _warning.key && x.active;
            if (res)
            {
              DateTime valid_from;
              DateTime valid_to;
              if (DateTime.TryParse(x.validFrom, out valid_from) && DateTime.TryParse(x.validTo, out valid_to))
              {
                res = res && valid_from.Date <= DateTime.Now.Date && DateTime.Now.Date + licWarningSpan < valid_to.Date;
              }
            }
            return res;
          }))
        { 
          toRemove.Add(_warning);
        }
      }
      foreach (var _warning in toRemove)
      {
        Logger.InfoFormat("Removing warning: {0}/{1}/{2}: {3} signaled at {4}", _warning.name, _warning.module, _warning.key, _warning.warning, _warning.ts);
        storedWarnings.Remove(_warning);
      }

      var sendWarnings = false;
      // Only active licences whose validFrom and validTo both parse can raise expiry warnings; the
      // others are skipped silently.
      foreach (var lic in allLicences.Where(x => x.active))
      {
        DateTime valid_from;
        DateTime valid_to;
        if (DateTime.TryParse(lic.validFrom, out valid_from) && DateTime.TryParse(lic.validTo, out valid_to))
        {
          WarningInfo warning = null;
          // Names starting with "iis" or "dakota" (case-insensitive) are treated as certificates
          // and get the cert_ prefix; all other names get lic_.
          var prefix = !string.IsNullOrEmpty(lic.name) && (lic.name.ToLower().StartsWith("iis") || lic.name.ToLower().StartsWith("dakota")) ? "cert_" : "lic_";

          if (DateTime.Now.Date > valid_to.Date)
          {
            // fetch new licences for the same component with overlap between timespan
            var newLicences = allLicences.Where(x => x.name == lic.name && x.module == lic.module && (x.licKey != lic.licKey || ((x.validFrom != lic.validFrom) && (x.validTo != lic.validTo))))
              .Where(x =>
              {
                // A candidate replacement has the same name and module, and a different key or
                // both dates different. It must be contiguous with this licence and end beyond
                // today plus the window.
                DateTime new_valid_from;
                DateTime new_valid_to;
                if (DateTime.TryParse(x.validFrom, out new_valid_from) && DateTime.TryParse(x.validTo, out new_valid_to))
                {
                  // One day is subtracted so a successor starting the day after this licence ends
                  // still counts. For an end on day E, a start on E+1 gives E ≤ E and passes,
                  // while a start on E+2 fails.
                  DateTime newLicStart = new_valid_from.Date - new TimeSpan(1, 0, 0, 0);
                  return (newLicStart <= valid_to.Date && DateTime.Now.Date + licWarningSpan < new_valid_to.Date);
                }
                return false;
              });
            // Without a replacement the expired warning's val is negative. It uses the full
            // DateTime difference, and TimeSpan.Days truncates toward zero, so an end 2.5 days ago
            // gives -2.
            if (newLicences.Count() == 0)
              warning = new WarningInfo
              {
                org = organisation,
                systemId = Persistence.SystemId,
                customerId = Persistence.CustomerId,
                name = lic.name,
                module = lic.module,
                key = lic.licKey,
                warning = prefix + "expired",
                val = (valid_to - DateTime.Now).Days,
                ts = DateTime.UtcNow.ToString("o")
              };
          }
          else if (DateTime.Now.Date + licWarningSpan >= valid_to.Date)
          {
            // fetch new licences for the same component with overlap between timespan
            var newLicences = allLicences.Where(x => x.name == lic.name && x.module == lic.module && (x.licensed <= 0 || x.licensed == lic.licensed) && (x.licKey != lic.licKey || ((x.validFrom != lic.validFrom) && (x.validTo != lic.validTo))))
              .Where(x =>
                {
                  // Unlike the expired branch, a candidate here must also have a licensed count of
                  // zero or less, or the same count as this licence. A renewal with a different
                  // count therefore does not suppress the warning.
                  DateTime new_valid_from;
                  DateTime new_valid_to;
                  if (DateTime.TryParse(x.validFrom, out new_valid_from) && DateTime.TryParse(x.validTo, out new_valid_to))
                  {
                    DateTime newLicStart = new_valid_from.Date - new TimeSpan(1, 0, 0, 0);
                    return (newLicStart <= valid_to.Date && DateTime.Now.Date + licWarningSpan < new_valid_to.Date);
                  }
                  return false;
                });
            // val is whole days remaining, truncated. With validTo at midnight 30 days ahead and
            // the current time at noon, the difference is 29.5 days, giving 29.
            if (newLicences.Count() == 0)
              warning = new WarningInfo
              {
                org = organisation,
                systemId = Persistence.SystemId,
                customerId = Persistence.CustomerId,
                name = lic.name,
                module = lic.module,
                key = lic.licKey,
                warning = prefix + "expires_in",
                val = (valid_to - DateTime.Now).Days,
                ts = DateTime.UtcNow.ToString("o")
              };
          }
          // Only warnings that IsIncluded does not find in the stored list are queued, so an
          // unchanged condition is not re-sent each run.
          if (warning != null && !warning.IsIncluded(storedWarnings))
            warnings.Add(warning);
          warning = null;
        }
      }
      // Token warnings apply to TimecardInfo licences only, and DateTime.Parse throws on an
      // unparseable date, ending the run before warnings are saved.
      var now = DateTime.Now;
      foreach (var lic in tcLicences)
      {
        if (!string.IsNullOrEmpty(lic.tokenValidTo) && !string.IsNullOrEmpty(lic.validTo))
        {
          var tokenValidTo = DateTime.Parse(lic.tokenValidTo);
          var validTo = DateTime.Parse(lic.validTo);
          var tokenValidDays = (tokenValidTo - now).Days;
          // The warning fires when the token ends in under 15 days while the licence itself
          // outlives both the token and 15 days. A token at 10 days with the licence at 90 gives
          // val 10; with the licence at 12 days no token warning is raised.
          if (tokenValidDays < 15 && (validTo - now).Days > tokenValidDays && (validTo - now).Days > 15)
          {
            var warning = new WarningInfo
            {
              org = organisation,
              systemId = Persistence.SystemId,
              customerId = Persistence.CustomerId,
              name = lic.name,
              module = lic.module,
              key = lic.licKey,
              warning = "lic_token_expires_in",
              val = tokenValidDays,
              ts = DateTime.UtcNow.ToString("o")
            };
            if (!warning.IsIncluded(storedWarnings))
              warnings.Add(warning);
          }
        }
      }

      string tcName = TimecardInfo.GetTimeCardDisplayName();
      // An empty TimecardInfo result is treated as a possible connection problem. The info is
      // loaded once more, and only a failure leads to a repair attempt and the no-connection
      // warning.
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
          var tcConnection = false;
          try 
          {
            Logger.Debug("Trying to fix connection to timeCard ...");
            tcConnection = await CheckTimeCardConnectionJob.FixTimeCardConnection();
            if (tcConnection)
              Logger.Info("Successfully fixed connection to timeCard");
          }
          catch (Exception ex1) 
          {
            Logger.WarnFormat("Could not fix timeCard connection: {0}", ex1.Message);
          }

          // A successful repair clears the stored no-connection warning. Otherwise one is added
          // only if none is stored for this display name, so at most one exists per name.
          if (tcConnection)
          {
            var _warning = storedWarnings.FirstOrDefault(x => x.warning == "check_no_connection" && x.name == tcName);
            if (_warning != null)
              storedWarnings.Remove(_warning);
          } 
          else if (!storedWarnings.Any(x => x.warning == "check_no_connection" && x.name == tcName))
          {
            var warning = new WarningInfo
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
      else
      {
        // Licences were returned, so the connection is working and any stored no-connection
        // warning for this name is cleared.
        var _warning = storedWarnings.FirstOrDefault(x => x.warning == "check_no_connection" && x.name == tcName);
        if (_warning != null)
          storedWarnings.Remove(_warning);
        // make sure storedWarnings don't contain outdated warnings about eAU version
        // compare version and post warning if necessary
        if (tcLicences.Any(x => x.name == tcName && (x.module == "eAU" || x.module == "AU") && !string.IsNullOrEmpty(x.licKey) && x.active))
        {
          // The version check runs only when an active licence under the display name has module
          // eAU or AU and a non-empty key.
          var wrongVersion = false;
          var eAUName = TimecardInfo.GeteAUAgentDisplayName();
          var eAUVersion = TimecardInfo.GeteAUAgentDisplayVersion();
          if (string.IsNullOrEmpty(eAUVersion))
            wrongVersion = true;
          else
          {
            // The version needs at least three dot-separated numeric parts and must be at least
            // 22.3.2. "22.3.1", "22.4" and an empty value fail, while "22.4.0" and "23.0.0" pass.
            var parts = eAUVersion.Split('.');
            if (parts.Length < 3)
              wrongVersion = true;
            else
            {
              if (int.TryParse(parts[0], out var major) && int.TryParse(parts[1], out var minor) && int.TryParse(parts[2], out var patch))
              {
                Logger.DebugFormat("{0} version: major: {1}, minor: {2}, patch: {3}", eAUName, major, minor, patch);
                if (major < 22)
                  wrongVersion = true;
                else if (major == 22 && minor < 3)
                  wrongVersion = true;
                else if (major == 22 && minor == 3 && patch < 2)
                  wrongVersion = true;
              }
              else
                wrongVersion = true;
            }
          }
          if (wrongVersion)
          {
            Logger.WarnFormat("Found wrong version of {0} service: {1}. Please update your installation until 31.12.2023!", eAUName, eAUVersion ?? string.Empty);
            // val counts the days left until a fixed cutoff; once it reaches zero or below, no
            // update warning is added.
            var val = (new DateTime(2024, 1, 1) - DateTime.Now).Days;
            if (val > 0)
            {
              // Stored update warnings for the same name suppress a new one while their val is
              // within 7 days of today's. A stored 30 against a current 22 differs by 8, so
              // another warning is added next to the old one, about once a week.
              if (!storedWarnings.Any(x => x.warning == "check_must_update" && x.name == eAUName && Math.Abs(x.val - val) <= 7))
              {
                Logger.DebugFormat("Adding check_must_update for {0}", eAUName);
                var warning = new WarningInfo
                {
                  org = organisation,
                  systemId = Persistence.SystemId,
                  customerId = Persistence.CustomerId,
                  name = eAUName,
                  warning = "check_must_update",
                  val = val,
                  ts = DateTime.UtcNow.ToString("o")
                };
                warnings.Add(warning);
              }
            }
          }
          else
          {
            // A version that passes removes every stored update warning for that name.
            var toDelete = storedWarnings.Where(x => x.warning == "check_must_update" && x.name == eAUName).ToArray();
            if (toDelete.Length > 0)
            {
              Logger.DebugFormat("Removing {0} check_must_update for {1}", toDelete.Length, eAUName);
              foreach (var x in toDelete)
                storedWarnings.Remove(x);
            }
          }
        }
      }

      // The stored list is saved on every run that gets this far, including runs that only removed
      // warnings. Only the new warnings are appended, and only they are posted later.
      if (warnings.Count > 0)
      {
        sendWarnings = true;
        storedWarnings.AddRange(warnings);
      }
      WarningInfo.SaveStoredWarnings(storedWarnings);

      bool sendLicenses = true;
      try
      {
        // Each licence is copied with ts set to null before JSON serialization, so unchanged data
        // hashes the same on every run. The order of the list still affects the hash.
        var lics = string.Join(" ",
          allLicences.Select(x =>
          {
            var tmpLic = new LicenseInfo(x);
            tmpLic.ts = null; //We have to modify the timestamp so we don't get false alerts in the next compare
            return JsonConvert.SerializeObject(tmpLic);
          })
        );
        using (SHA256 sha256 = SHA256.Create())
        {
          var hash = Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(lics)));
          var fn = Environment.ExpandEnvironmentVariables(@"%ProgramData%\Welrodex\Remote Management Agent für timeCard 10" + "\\" + "licence.state");

          if (File.Exists(fn))
          {
            // Surrounding whitespace in the file is ignored, and an equal hash means only the
            // licence upload is skipped.
            var lastHash = File.ReadAllText(fn);
            if (lastHash.Trim() == hash)
            {
              Logger.Debug("Licences did not change");
              sendLicenses = false;
            }
          }
          if (sendLicenses)
            File.WriteAllText(fn, hash);
        }
      }
      catch (Exception ex)
      {
        // Any error reading or writing the state file leaves sendLicenses true, so the licences
        // are posted anyway.
        Logger.ErrorFormat("Could not read/write licence state: {0}", ex.Message);
      }

      if (!sendLicenses && !sendWarnings)
        return;

      using (var client = HttpClientFactory.CreateClient(60))
      {
        var retry = true;
        var creds = Persistence.ReadCredentials("backend");
        // When username, password and refresh token are all empty, nothing is sent, although the
        // warnings were already saved above.
        if (string.IsNullOrEmpty(creds.Username) && string.IsNullOrEmpty(creds.Password) && string.IsNullOrEmpty(creds.RefreshToken))
        {
          Logger.Warn("No authentication information configured");
        }
        else
        {
          if (sendLicenses)
          {
            // Authenticate may return a new bearer token, which is persisted whenever it differs
            // from the previous one. A first 401 clears the token and its expiry and loops once
            // more; a second 401 throws UnauthorizedException. A 404 throws NotFoundException, and
            // any other failure throws ApplicationException carrying the response body.
            while (true)
            {
              var _token = creds.BearerToken;
              creds = await HttpClientFactory.Authenticate(client, backend, creds);
              if (creds.BearerToken != _token)
                Persistence.StoreCredentials("backend", creds);

              // The escaped target becomes the data path, and the query parameter picks the
              // licences collection.
              var url = $"{backend}/segubox/v1/api/data{Uri.EscapeUriString(target)}?__collection=licences";
              var payload = JsonConvert.SerializeObject(allLicences);
              var req = new HttpRequestMessage
              {
                RequestUri = new Uri(url),
                Method = HttpMethod.Post,
                Content = new StringContent(payload, Encoding.UTF8, "application/json"),
              };
              req.Headers.Add("authorization", "bearer " + creds.BearerToken);

              Logger.InfoFormat("Sending {0} licence(s) to {1}", allLicences.Count(), url);
              var response = await client.SendAsync(req);
              if (response.IsSuccessStatusCode)
              {
                string res = await response.Content.ReadAsStringAsync();
                Logger.Debug(res);
                break;
              }
              else if (response.StatusCode == HttpStatusCode.Unauthorized)
              {
                if (!retry)
                  throw new UnauthorizedException();
                creds.BearerToken = null;
                creds.BearerTokenExpires = null;
                retry = false;
              }
              else if (response.StatusCode == HttpStatusCode.NotFound)
                throw new NotFoundException();
              else
              {
                string res = await response.Content.ReadAsStringAsync();
                throw new ApplicationException(res);
              }
            }
          }
          // The warning upload has its own single 401 retry and reuses the credentials left by the
          // licence upload. It is not reached when the licence upload has thrown.
          if (sendWarnings)
          {
            retry = true;
            while (true)
            {
              var _token = creds.BearerToken;
              creds = await HttpClientFactory.Authenticate(client, backend, creds);
              if (creds.BearerToken != _token)
                Persistence.StoreCredentials("backend", creds);

              var url = $"{backend}/segubox/v1/api/data{Uri.EscapeUriString(target)}?__collection=warnings";
              // Only warnings created in this run are posted, not the whole stored list.
              var payload = JsonConvert.SerializeObject(warnings);
              var req = new HttpRequestMessage
              {
                RequestUri = new Uri(url),
                Method = HttpMethod.Post,
                Content = new StringContent(payload, Encoding.UTF8, "application/json"),
              };
              req.Headers.Add("authorization", "bearer " + creds.BearerToken);

              Logger.InfoFormat("Sending {0} warnings(s) to {1}", warnings.Count(), url);
              var response = await client.SendAsync(req);
              if (response.IsSuccessStatusCode)
              {
                string res = await response.Content.ReadAsStringAsync();
                Logger.Debug(res);
                break;
              }
              else if (response.StatusCode == HttpStatusCode.Unauthorized)
              {
                if (!retry)
                  throw new UnauthorizedException();
                creds.BearerToken = null;
                creds.BearerTokenExpires = null;
                retry = false;
              }
              else if (response.StatusCode == HttpStatusCode.NotFound)
                throw new NotFoundException();
              else
              {
                string res = await response.Content.ReadAsStringAsync();
                throw new ApplicationException(res);
              }
            }
          }
        }
      }
    }
  }
}

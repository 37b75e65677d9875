/*
 * Connects this agent to a local timeCard 10 installation: it reads registry, service and
 * file-version data for status reports, talks to the timeCard web application over HTTP for
 * licences, licence activation and terminal updates, and installs setups or hotfixes downloaded
 * from a URL. The HTTP operations share one pattern on a cookie-keeping client from CreateClient:
 * log in with the stored "timecard" credentials, make the calls, then log out in a finally block
 * once login has succeeded. LoadTimeCardInfo stores the licence list plus a summary in the
 * credentials' Data, and GetStatus later reads that to report free and total licences per module.
 * UpdateFromUrl runs a signed silent installer, records its progress in a JSON state file, and
 * afterwards cleans up and re-inserts the Reportgenerator Classic menu entry using the port read
 * before installation. Static state shared across calls is the cached devices update version and
 * the list of recent terminal update requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Threading.Tasks;
using Microsoft.Win32;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using Welrodex.Tc10RemoteManagementAgent.Info;

namespace Welrodex.Tc10RemoteManagementAgent.Info
{
  /// <summary>
  /// Has only static members, so the cached update version and the terminal update history are
  /// shared by every caller in the process.
  /// </summary>
  public class TimecardInfo
  {
    public static readonly log4net.ILog Logger = LogManager.GetLogger(typeof(TimecardInfo));

    /// <summary>
    /// Service names passed to ServiceHelper.GetServiceStatus by GetStatus; W3SVC is the IIS World
    /// Wide Web Publishing service, and its status is reported as the timeCard entry.
    /// </summary>
    public static readonly String TcServiceName        = "W3SVC";
    public static readonly String TcAgentServiceName   = "timeCard 10 Agent";
    public static readonly String TceAUAgentServiceName = "timeCard eAU Agent";

    /// <summary>
    /// Registry keys read through Helpers.GetRegistryValue: the timeCard key supplies Version and
    /// WorkingPath, the uninstall key supplies DisplayName and UninstallString, and the two service
    /// keys supply DisplayName and ImagePath.
    /// </summary>
    public static readonly String regPathTimeCard      = @"SOFTWARE\DALTAVIK SCT\timeCard";
    static readonly String regPathInstaller            = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\timeCard 10";
    static readonly String regPathAgentService         = @"SYSTEM\CurrentControlSet\Services\timeCard 10 Agent";
    static readonly String regPatheAUAgentService      = @"SYSTEM\CurrentControlSet\Services\timeCard eAU Agent";

    /// <summary>
    /// PatchRGC and GetRGCPort only touch the web menu when this directory exists.
    /// </summary>
    static readonly string rgcDir = @"c:\ReportgeneratorClassic";
    /// <summary>
    /// Cache for GetDevicesUpateVersion; it is set only after a version is found, so a null result
    /// is looked up again on the next call.
    /// </summary>
    static string devicesUpdateVersion = null;

    /// <summary>
    /// Maps the suffix of a summary key such as "FreeLicAc" to the TypeName used in the licence
    /// list; "eAU" and "AU" both map to "AU", and GetStatus uses an unmapped suffix unchanged.
    /// </summary>
    static readonly IDictionary<string, string> licenceNamesMap = new Dictionary<string, string>
    {
      { "Timerecording", "Timerecording" },
      { "Ac",            "Accesscontrol" },
      { "TA",            "TerminalApp" },
      { "eAU",           "AU" },
      { "AU",            "AU" },
      { "ExchSync",      "ExchangeSync" },
    };

    /// <summary>
    /// Wraps LoadTimeCardInfo so that a failed login, missing credentials or a failed request is
    /// logged as a warning and yields an empty licence list instead of an exception.
    /// </summary>
    public static async Task<IEnumerable<LicenseInfo>> ReadLicense(string organisation)
    {
      try
      {
        return await LoadTimeCardInfo(organisation);
      }
      catch (Exception ex)
      {
        Logger.WarnFormat("Could not load timeCard 10 licences: {0}", ex.Message);
      }
      return new LicenseInfo[] { };
    }

    /// <summary>
    /// Builds one status entry each for the web service, the timeCard agent and the eAU agent, then
    /// one entry per "FreeLic" key in the licence data that LoadTimeCardInfo last stored in the
    /// "timecard" credentials.
    /// </summary>
    public static IEnumerable<StatusInfo> GetStatus(string organisation, string product)
    {
      var res = new List<StatusInfo>();

      // Service entries carry -1 for free and total because they have no licence counts; all three
      // use the installation date taken from the uninstall key.
      var tcstat = new StatusInfo
      {
        meta = new StatusInfoMetadata
        {
          systemId   = Persistence.SystemId,
          customerId = Persistence.CustomerId,
          org        = organisation,
          product    = product,
          name       = GetTimeCardDisplayName(),
          version    = GetTimeCardDisplayVersion(),
          installed  = GetInstallationDate()
        },
        free   = -1,
        total  = -1,
        status = ServiceHelper.GetServiceStatus(TcServiceName),
        ts     = DateTime.UtcNow.ToString("o"),
      };
      res.Add(tcstat);

      var agentstat = new StatusInfo
      {
        meta = new StatusInfoMetadata
        {
          systemId   = Persistence.SystemId,
          customerId = Persistence.CustomerId,
          org        = organisation,
          product    = product,
          name       = GetAgentDisplayName(),
          version    = GetAgentDisplayVersion(),
          installed  = GetInstallationDate()
        },
        free   = -1,
        total  = -1,
        status = ServiceHelper.GetServiceStatus(TcAgentServiceName),
        ts     = DateTime.UtcNow.ToString("o"),
      };
      res.Add(agentstat);

      var eaustat = new StatusInfo
      {
        meta = new StatusInfoMetadata
        {
          systemId   = Persistence.SystemId,
          customerId = Persistence.CustomerId,
          org        = organisation,
          product    = product,
          name       = GeteAUAgentDisplayName(),
          version    = GeteAUAgentDisplayVersion(),
          installed  = GetInstallationDate()
        },
        free   = -1,
        total  = -1,
        status = ServiceHelper.GetServiceStatus(TceAUAgentServiceName),
        ts     = DateTime.UtcNow.ToString("o"),
      };
      res.Add(eaustat);

      // Any failure reading the credentials is swallowed, so the three service entries are still
      // returned.
      try
      {
        var creds = Persistence.ReadCredentials("timecard");
        if (!String.IsNullOrEmpty(creds.Data))
        {
          try
          {
            // DateParseHandling.None keeps dates as the strings the server sent, so ActivationDate
            // reaches the installed field unchanged.
            var info = JsonConvert.DeserializeObject<JObject>(creds.Data, new JsonSerializerSettings() { DateParseHandling = DateParseHandling.None });

            var summary = info;
            // Data written by LoadTimeCardInfo has the GetLicById result under "summary"; without
            // that key the counters are looked up on the top-level object itself.
            if (info.ContainsKey("summary")) summary = info["summary"].Value<JObject>();

            foreach (var freeLic in summary.Properties())
            {
              if (freeLic.Name.StartsWith("FreeLic"))
              {
                String fullLicenceName;
                // For "FreeLicAc" the suffix is "Ac", mapped to "Accesscontrol"; the total is then
                // read from "SumLicAc", using the unmapped suffix.
                var    typename = freeLic.Name.Substring("FreeLic".Length);

                if (!licenceNamesMap.TryGetValue(typename, out fullLicenceName)) fullLicenceName = typename;

                // Takes the first entry in "data" whose TypeName matches and whose Active flag is
                // true; a missing "data" array throws, is logged as a warning and stops adding
                // licence entries.
                var lic = info["data"].Value<JArray>().Children<JObject>()
                    .FirstOrDefault(x => x.Value<String>("TypeName") == fullLicenceName && x.Value<Boolean>("Active"));

                // The installed date comes from the matching active licence, or from the summary's
                // ActivationDate when none matched.
                var licenceStat = new StatusInfo
                {
                  meta = new StatusInfoMetadata
                  {
                    systemId   = Persistence.SystemId,
                    customerId = Persistence.CustomerId,
                    org        = organisation,
                    product    = product,
                    name       = "timeCard 10 Lizenz " + fullLicenceName,
                    installed  = (lic != null ? lic.Value<String>("ActivationDate") : summary.Value<String>("ActivationDate"))
                  },
                  free   = freeLic.Value.Value<Int32>(),
                  total  = summary.Value<Int32>("SumLic" + typename),
                  ts     = DateTime.UtcNow.ToString("o"),
                };
                
                res.Add(licenceStat);
              }
            }
          }
          catch (Exception ex)
          { Logger.WarnFormat("Could not read licence status: {0}", ex.Message); }
        }
      }
      catch (Exception)
      {
      }

      return res;
    }

    /// <summary>
    /// Creates the client used for every timeCard web call; UseCookies keeps the session cookie
    /// returned by /Home/Login, so each operation must send all its requests through the same
    /// client instance.
    /// </summary>
    public static HttpClient CreateClient()
    {
      // Proxy choice: the default web proxy, else the system proxy, overridden by HTTP_PROXY when
      // that parses as a URI; a malformed value is logged and the earlier proxy stays.
      IWebProxy proxy = WebRequest.DefaultWebProxy;

      if (proxy == null)
        proxy = WebRequest.GetSystemWebProxy();

      var proxystringenv = Environment.GetEnvironmentVariable("HTTP_PROXY");
      if (!String.IsNullOrWhiteSpace(proxystringenv))
      {
        try
        {
          var pri = new Uri(proxystringenv);
          proxy = new WebProxy(pri);
        }
        catch (Exception ex)
        {
          Logger.ErrorFormat("Malformed proxy address '{0}': {1}", proxystringenv, ex.Message);
        }
      }

      var httpClientHandler = new HttpClientHandler
      {
        UseCookies = true,
        Proxy      = proxy
      };

      bool disableCertificateValidation = Startup.GetSetting("disable-certificate-validation", "AppSettings", null) == "true";

      if (disableCertificateValidation)

        httpClientHandler.ServerCertificateCustomValidationCallback =
          (HttpRequestMessage sender, System.Security.Cryptography.X509Certificates.X509Certificate2 cert,
            System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors) =>
          {
            return true;
          };

      var client = new HttpClient(httpClientHandler);
      // 60 seconds per request; the download methods use HttpClientFactory with their own timeouts
      // instead.
      client.Timeout = TimeSpan.FromSeconds(60);

      // The User-Agent header is taken from the "timecard-user-agent" app setting.
      client.DefaultRequestHeaders.Add("User-Agent", Startup.GetSetting("timecard-user-agent" , "AppSettings", null));

      return client;
    }

    /// <summary>
    /// Verifies that the stored credentials can log in by doing a login followed by a logout;
    /// UpdateFromUrl calls it before downloading anything.
    /// </summary>
    public static async Task CheckTimecardConnection()
    {
      using (var client = CreateClient())
      {
        var creds = Persistence.ReadCredentials("timecard");
        // Throws when the username is empty, or when both password and URL are empty; the same
        // check opens every method that logs in.
        if (String.IsNullOrEmpty(creds.Username) ||
            (String.IsNullOrEmpty(creds.Password) && String.IsNullOrEmpty(creds.Url)))
        {
          Logger.Warn("No authentication information configured for timeCard 10");
          throw new ApplicationException("No authentication information configured for timeCard 10");
        }

        // The stored Url is the base and "/Home/Login" is appended directly, so a trailing slash
        // in the stored value produces a double slash.
        var url = String.Format("{0}/Home/Login", creds.Url);

        var req = new HttpRequestMessage()
        {
          RequestUri = new Uri(url),
          Method = HttpMethod.Post,
          Content = new StringContent(
            String.Format("Username={0}&Password={1}",
              Uri.EscapeDataString(creds.Username),
              Uri.EscapeDataString(creds.Password)),
            System.Text.Encoding.UTF8,
            "application/x-www-form-urlencoded")
        };

        Logger.DebugFormat("Login to timeCard 10: {0}", url);

        var response = await client.SendAsync(req);

        // A failed login throws at once; no logout is attempted because no session exists.
        if (!response.IsSuccessStatusCode)
        {
          Logger.WarnFormat("Login to timecard 10 \"{0}\" failed", url);
          throw new ApplicationException("Login failed");
        }

        // A failed logout is only logged, since the check already succeeded at login.
        url = String.Format("{0}/Home/Logout", creds.Url);

        req = new HttpRequestMessage()
        {
          RequestUri = new Uri(url),
          Method = HttpMethod.Get
        };

        Logger.DebugFormat("Logout from timeCard 10: {0}", url);

        response = await client.SendAsync(req);
        if (!response.IsSuccessStatusCode)
        {
          Logger.WarnFormat("Logout from timecard 10 \"{0}\" failed", url);
        }
      }
    }

    /// <summary>
    /// Logs in, posts the licence key and activation date to /License/AddLicense, returns the
    /// parsed JSON reply, and logs out in the finally block whether activation succeeded or threw.
    /// </summary>
    public static async Task<JObject> ActivateLicence(string licenceCode, string activationDate)
    {
      using (var client = CreateClient())
      {
        var creds = Persistence.ReadCredentials("timecard");
        if (String.IsNullOrEmpty(creds.Username) ||
            (String.IsNullOrEmpty(creds.Password) && String.IsNullOrEmpty(creds.Url)))
        {
          Logger.Warn("No authentication information configured for timeCard 10");
          throw new ApplicationException("No authentication information configured for timeCard 10");
        }

        var url = String.Format("{0}/Home/Login", creds.Url);

        var req = new HttpRequestMessage()
        {
          RequestUri = new Uri(url),
          Method = HttpMethod.Post,
          Content = new StringContent(
            String.Format("Username={0}&Password={1}", 
              Uri.EscapeDataString(creds.Username),
              Uri.EscapeDataString(creds.Password)),
            System.Text.Encoding.UTF8, 
            "application/x-www-form-urlencoded")
        };

        Logger.DebugFormat("Login to timeCard 10: {0}", url);

        var response = await client.SendAsync(req);

        if (!response.IsSuccessStatusCode)
        {
          Logger.WarnFormat("Login to timecard 10 \"{0}\" failed", url);
          throw new ApplicationException("Login failed");
        }

        try
        {
          url = String.Format("{0}/License/AddLicense", creds.Url);

          req = new HttpRequestMessage()
          {
            RequestUri = new Uri(url),
            Method = HttpMethod.Post,
            Content = new StringContent(JsonConvert.SerializeObject(new
            {
              LicenseKey = licenceCode.Replace("-", ""),
              ActivationDate = DateTime.Parse(activationDate, System.Globalization.CultureInfo.GetCultureInfo("de-DE").DateTimeFormat).ToString("o")
            }), System.Text.Encoding.UTF8, "application/json")
          };

          Logger.InfoFormat("ActivateLicence for timeCard 10: {0}", url);

          response = await client.SendAsync(req);

          if (!response.IsSuccessStatusCode)
          {
            Logger.WarnFormat("ActivateLicence für timecard 10 \"{0}\" failed", url);
            throw new ApplicationException("ActivateLicence failed");
          }

          string msg = await response.Content.ReadAsStringAsync();
          // The reply body is returned as a JObject with dates left as strings; a body that is not
          // a JSON object makes the conversion throw after the logout has run.
          JObject res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings() { DateParseHandling = DateParseHandling.None });
          Logger.InfoFormat("ActivateLicence result: {0}", msg);

          return res;
        }
        finally
        {
          url = String.Format("{0}/Home/Logout", creds.Url);

          req = new HttpRequestMessage()
          {
            RequestUri = new Uri(url),
            Method = HttpMethod.Get
          };

          Logger.DebugFormat("Logout from timeCard 10: {0}", url);

          response = await client.SendAsync(req);
          if (!response.IsSuccessStatusCode)
          {
            Logger.WarnFormat("Logout from timecard 10 \"{0}\" failed", url);
          }
        }
      }
    }

    /// <summary>
    /// Pairs of terminal id and UTC time of the last update request started through
    /// UpdateTerminals; entries are only ever added.
    /// </summary>
    static List<KeyValuePair<int, DateTime>> terminalUpdates = new List<KeyValuePair<int, DateTime>>();
    /// <summary>
    /// Starts a forced update for the given terminal ids, skipping any id that had an update
    /// requested within the last hour, and throws "Update in progress" when none remain.
    /// </summary>
    public static async Task<JObject> UpdateTerminals(int[] ids)
    {
      // Sorted newest first, so First below finds the latest request for an id.
      var updatedIds = terminalUpdates
        .OrderByDescending(x => x.Value)
        .ToArray();

      ids = ids.Where(id =>
      {
        try
        {
          // First throws when the id has no entry; the catch then lets the id through. Example: an
          // id requested 30 minutes ago is dropped, one requested 90 minutes ago is kept.
          var upd = updatedIds.First(x => x.Key == id);
          return upd.Value + TimeSpan.FromHours(1) < DateTime.UtcNow;
        }
        catch (Exception) { }
        return true;
      }).ToArray();

      // Also thrown when the caller passes an empty array.
      if (ids.Length == 0) throw new ApplicationException("Update in progress");

      using (var client = CreateClient())
      {
        var creds = Persistence.ReadCredentials("timecard");
        if (String.IsNullOrEmpty(creds.Username) ||
            (String.IsNullOrEmpty(creds.Password) && String.IsNullOrEmpty(creds.Url)))
        {
          Logger.Warn("No authentication information configured for timeCard 10");
          throw new ApplicationException("No authentication information configured for timeCard 10");
        }

        var url = String.Format("{0}/Home/Login", creds.Url);

        var req = new HttpRequestMessage()
        {
          RequestUri = new Uri(url),
          Method = HttpMethod.Post,
          Content = new StringContent(
            String.Format("Username={0}&Password={1}", 
              Uri.EscapeDataString(creds.Username),
              Uri.EscapeDataString(creds.Password)),
            System.Text.Encoding.UTF8, 
            "application/x-www-form-urlencoded")
        };

        Logger.DebugFormat("Login to timeCard 10: {0}", url);

        var response = await client.SendAsync(req);

        if (!response.IsSuccessStatusCode)
        {
          Logger.WarnFormat("Login to timecard 10 \"{0}\" failed", url);
          throw new ApplicationException("Login failed");
        }

        try
        {
          url = String.Format("{0}/Terminal3Update/UpdateDevices", creds.Url);

          req = new HttpRequestMessage()
          {
            RequestUri = new Uri(url),
            Method = HttpMethod.Post,
            Content = new StringContent(JsonConvert.SerializeObject(new
            {
              ids = ids,
              forceUpdate = true
            }), System.Text.Encoding.UTF8, "application/json")
          };

          Logger.InfoFormat("Starting update of terminals: {0}", String.Join(",", ids));

          response = await client.SendAsync(req);

          if (!response.IsSuccessStatusCode)
          {
            Logger.WarnFormat("Starting update of terminals \"{0}\" failed", url);
            throw new ApplicationException("Starting update of terminals failed");
          }

          string msg = await response.Content.ReadAsStringAsync();
          JObject res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings() { DateParseHandling = DateParseHandling.None });
          Logger.InfoFormat("Update of terminals result: {0}", msg);

          // Ids are recorded only after the server accepted the request, so a failed start can be
          // retried at once.
          foreach (var id in ids)
            terminalUpdates.Add(new KeyValuePair<int, DateTime>(id, DateTime.UtcNow));

          return res;
        }
        finally
        {
          url = String.Format("{0}/Home/Logout", creds.Url);

          req = new HttpRequestMessage()
          {
            RequestUri = new Uri(url),
            Method = HttpMethod.Get
          };

          Logger.DebugFormat("Logout from timeCard 10: {0}", url);

          response = await client.SendAsync(req);
          if (!response.IsSuccessStatusCode)
          {
            Logger.WarnFormat("Logout from timecard 10 \"{0}\" failed", url);
          }
        }
      }
    }

    /// <summary>
    /// Logs in, fetches the licence list, stores it with the details of the last licence into the
    /// "timecard" credentials for GetStatus, refreshes the stored device list with update flags,
    /// and logs out in the finally block.
    /// </summary>
    public static async Task<IEnumerable<LicenseInfo>> LoadTimeCardInfo(string organisation)
    {
      using (var client = CreateClient())
      {
        var creds = Persistence.ReadCredentials("timecard");
        if (String.IsNullOrEmpty(creds.Username) ||
            (String.IsNullOrEmpty(creds.Password) && String.IsNullOrEmpty(creds.Url)))
        {
          Logger.Warn("No authentication information configured for timeCard 10");
          throw new ApplicationException("No authentication information configured for timeCard 10");
        }

        var url = String.Format("{0}/Home/Login", creds.Url);

        var req = new HttpRequestMessage()
        {
          RequestUri = new Uri(url),
          Method = HttpMethod.Post,
          Content = new StringContent(
            String.Format("Username={0}&Password={1}", 
              Uri.EscapeDataString(creds.Username),
              Uri.EscapeDataString(creds.Password)),
            System.Text.Encoding.UTF8, 
            "application/x-www-form-urlencoded")
        };

        Logger.DebugFormat("Login to timeCard 10: {0}", url);

        var response = await client.SendAsync(req);

        if (!response.IsSuccessStatusCode)
        {
          Logger.WarnFormat("Login to timecard 10 \"{0}\" failed", url);
          throw new ApplicationException("Login failed");
        }

        try
        {

          url = String.Format("{0}/License/GetLicenses", creds.Url);

          req = new HttpRequestMessage()
          {
            RequestUri = new Uri(url),
            Method = HttpMethod.Get
          };

          Logger.DebugFormat("GetLicenses from timeCard 10: {0}", url);

          response = await client.SendAsync(req);
          if (!response.IsSuccessStatusCode)
          {
            Logger.WarnFormat("GetLicenses from timecard 10 \"{0}\" failed", url);
            throw new ApplicationException("GetLicenses failed");
          }

          string msg = await response.Content.ReadAsStringAsync();
          JObject res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings() { DateParseHandling = DateParseHandling.None });

          // Select is lazy: the LicenseInfo objects, including their registry reads and
          // timestamps, are built again each time the returned sequence is enumerated.
          IEnumerable<LicenseInfo> lics = 
            res["data"].Select(x =>
              {
                // Each licence item must carry ActivationDate, LicenseExpirationDate, Count,
                // TokenExpirationDate, TypeName, LicKey and Active; the values are read as strings
                // or integers without date parsing.
                string validFrom = x["ActivationDate"].Value<String>(),
                        validTo = x["LicenseExpirationDate"].Value<String>();
                var l =  new LicenseInfo
                {
                  systemId   = Persistence.SystemId,
                  customerId = Persistence.CustomerId,
                  name       = TimecardInfo.GetTimeCardDisplayName(),
                  org        = organisation,
                  licensed   = x["Count"].Value<Int32>(),
                  validFrom  = validFrom,
                  validTo    = validTo,
                  tokenValidTo = x["TokenExpirationDate"].Value<String>(),
                  module      = x["TypeName"].Value<String>(),
                  licKey      = x["LicKey"].Value<String>(),
                  active      = TimecardInfo.ConvertActive(x["Active"], validFrom, validTo),
                  activeValue = TimecardInfo.ConvertActiveValue(x["Active"], validFrom, validTo),
                  ts = DateTime.UtcNow.ToString("o"),
                };

                return l;
              });

          // Count() enumerates the lazy sequence once; with at least one licence, details are
          // requested for the Id of the last item in "data".
          if (lics.Count() > 0)
          {
            url = String.Format("{0}/License/GetLicById?LicenseId={1}",
              creds.Url, res["data"].Last()["Id"]);

            req = new HttpRequestMessage()
            {
              RequestUri = new Uri(url),
              Method = HttpMethod.Get
            };

            Logger.DebugFormat("Get licence details from timeCard 10: {0}", url);

            response = await client.SendAsync(req);
            if (!response.IsSuccessStatusCode)
            {
              Logger.WarnFormat("Get licence details from timecard 10 \"{0}\" failed", url);
            }
            else
            { 
              msg = await response.Content.ReadAsStringAsync();
              JObject detailres = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings() { DateParseHandling = DateParseHandling.None });
              // The details are stored under "summary" next to "data" and the whole object is
              // written to the credentials' Data; this happens only when the details request
              // succeeded, otherwise the previously stored data stays.
              res["summary"] = detailres;
              creds.Data = JsonConvert.SerializeObject(res);
              Persistence.StoreCredentials("timecard", creds);
            }
          }

          // load devices for update
          List<DeviceInfo> devices = new List<DeviceInfo>();
          // Device loading is best-effort: any failure here is logged and the licences are still
          // returned.
          try
          {
            url = String.Format("{0}/Device/GetDevices", creds.Url);

            req = new HttpRequestMessage()
            {
              RequestUri = new Uri(url),
              Method = HttpMethod.Get
            };

            Logger.DebugFormat("GetDevices from timeCard 10: {0}", url);

            response = await client.SendAsync(req);
            if (!response.IsSuccessStatusCode)
            {
              Logger.WarnFormat("GetDevices from timeCard \"{0}\" failed", url);
              throw new ApplicationException("GetDevices failed");
            }

            msg = await response.Content.ReadAsStringAsync();
            // The installed terminal update version from the local appx.zip is passed along with
            // the device JSON.
            devices = DeviceInfo.DeserializeFromTimeCard(msg, organisation, GetDevicesUpateVersion());
          }
          catch (Exception ex)
          {
            Logger.ErrorFormat("Loading devices from timeCard failed: {0}", ex.Message);
          }

          try
          {
            url = String.Format("{0}/Terminal3Update/GetDevices", creds.Url);

            req = new HttpRequestMessage()
            {
              RequestUri = new Uri(url),
              Method = HttpMethod.Get
            };

            Logger.DebugFormat("GetDevices for update from timeCard 10: {0}", url);

            response = await client.SendAsync(req);
            if (!response.IsSuccessStatusCode)
            {
              Logger.WarnFormat("GetDevices for update from timeCard \"{0}\" failed", url);
              throw new ApplicationException("GetDevices for update failed");
            }

            msg = await response.Content.ReadAsStringAsync();
            JObject _res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings() { DateParseHandling = DateParseHandling.None });
            // A device is marked updateable when its id appears in the update endpoint's list and
            // its status is "aktiv"; the inner break stops at the first match.
            JToken _devices = _res["data"];
            foreach (var _device in _devices)
            {
              var id = _device["Id"].Value<int>();
              foreach (var device in devices)
              {
                if (device.meta.deviceId == id &&
                  device.status == "aktiv")
                {
                  device.updateable = true;
                  break;
                }
              }
            }

            // The device list is saved only when both device requests succeeded, since any
            // exception above skips this line.
            DeviceInfo.SaveStoredDevices(devices);
          }
          catch (Exception ex)
          {
            Logger.ErrorFormat("Loading devices for update from timeCard failed: {0}", ex.Message);
          }

          return lics;
        }
        finally
        {
          url = String.Format("{0}/Home/Logout", creds.Url);

          req = new HttpRequestMessage()
          {
            RequestUri = new Uri(url),
            Method = HttpMethod.Get
          };

          Logger.DebugFormat("Logout from timeCard 10: {0}", url);

          response = await client.SendAsync(req);
          if (!response.IsSuccessStatusCode)
          {
            Logger.WarnFormat("Logout from timecard 10 \"{0}\" failed", url);
          }
        }
      }
    }

    /// <summary>
    /// Derives the installation folder from the agent service's ImagePath by trimming spaces and
    /// quotes and going up two levels; for "C:\TC\Agent\agent.exe" the result is "C:\TC". Returns
    /// null when the value is missing.
    /// </summary>
    public static string GetTimeCardInstallationDir()
    {
      var res = Helpers.GetRegistryValue(regPathAgentService, "ImagePath", null) as String;
      if (res == null) return null;

      res = res.Trim(new Char[] { ' ', '"' });
      var dir = Path.GetDirectoryName(Path.GetDirectoryName(res));

      return dir;
    }

    /// <summary>
    /// Falls back to "timeCard" when the uninstall key has no DisplayName.
    /// </summary>
    public static string GetTimeCardDisplayName()
    {
      return Helpers.GetRegistryValue(regPathInstaller, "DisplayName", "timeCard") as String;
    }

    /// <summary>
    /// When the timeCard key has no Version, the agent executable's version is used instead, which
    /// can also be null.
    /// </summary>
    public static string GetTimeCardDisplayVersion()
    {
      var res = Helpers.GetRegistryValue(regPathTimeCard, "Version", null) as String;
      return String.IsNullOrEmpty(res) ? GetAgentDisplayVersion() : res;
    }

    public static string GetTimeCardWorkingDir()
    {
      return Helpers.GetRegistryValue(regPathTimeCard, "WorkingPath", null) as String;
    }

    public static string GetAgentDisplayName()
    {
      return Helpers.GetRegistryValue(regPathAgentService, "DisplayName", "timeCard Agent") as String;
    }

    /// <summary>
    /// Reads the version resource of the agent executable named by ImagePath, preferring
    /// ProductVersion over FileVersion; returns null when the path is missing or the file does not
    /// exist.
    /// </summary>
    public static string GetAgentDisplayVersion()
    {
      var res = Helpers.GetRegistryValue(regPathAgentService, "ImagePath", null) as String;
      if (res == null) return null;

      res = res.Trim(new Char[] { ' ', '"' });
      if (!File.Exists(res)) return null;

      var fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(res);
      var res2 = fvi.ProductVersion;

      if (String.IsNullOrEmpty(res2)) res2 = fvi.FileVersion;

      return res2;
    }

    /// <summary>
    /// Same lookups as the agent methods, against the eAU agent service key, with "timeCard AU
    /// Agent" as the default name.
    /// </summary>
    public static string GeteAUAgentDisplayName()
    {
      return Helpers.GetRegistryValue(regPatheAUAgentService, "DisplayName", "timeCard AU Agent") as String;
    }

    public static string GeteAUAgentDisplayVersion()
    {
      var res = Helpers.GetRegistryValue(regPatheAUAgentService, "ImagePath", null) as String;
      if (res == null) return null;

      res = res.Trim(new Char[] { ' ', '"' });
      if (!File.Exists(res)) return null;

      var fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(res);
      var res2 = fvi.ProductVersion;

      if (String.IsNullOrEmpty(res2)) res2 = fvi.FileVersion;

      return res2;
    }

    /// <summary>
    /// Uses the last write time of the folder containing the uninstaller as the installation date;
    /// the first ten characters of the ISO 8601 "o" form are the yyyy-MM-dd part. Returns null
    /// without an UninstallString.
    /// </summary>
    static string GetInstallationDate()
    {
      String res = null;
      var uninstallString = Helpers.GetRegistryValue(regPathInstaller, "UninstallString", null) as String;
      if (!String.IsNullOrEmpty(uninstallString))
      {
        uninstallString = uninstallString.Trim(new Char[] { ' ', '"' });
        res = File.GetLastWriteTimeUtc(Path.GetDirectoryName(uninstallString)).ToString("o").Substring(0, 10);
      }

      return res;
    }

    public static string GetDevicesUpateVersion()
    {
      if (devicesUpdateVersion != null) return devicesUpdateVersion;

      try
      {
        // A null installation folder makes Path.Combine throw, which the catch below turns into a
        // null result.
        var appxZip = Path.Combine(GetTimeCardInstallationDir(), "Terminal", "appx.zip");

        if (!File.Exists(appxZip)) return null;

        using (var archive = ZipFile.Open(appxZip, ZipArchiveMode.Read))
        {
          foreach (var entry in archive.Entries)
          {
            if (Path.GetExtension(entry.Name) == ".appxbundle")
            {
              var fn = Path.GetFileNameWithoutExtension(entry.Name);
              var start = fn.IndexOf('_');
              // When there is no first underscore, start is -1 and the second search begins at
              // index 0, so the check below also needs start.
              var end = fn.IndexOf('_', start + 1);
              if (start != -1 && end != -1)
              {
                devicesUpdateVersion = fn.Substring(start + 1, end - start - 1);
                return devicesUpdateVersion;
              }
            }
          }
        }
      }
      catch (Exception)
      {
      }

      return null;
    }

    /// <summary>
    /// An integer Active is true only when it is 0; any other token is read as a boolean.
    /// </summary>
    static Boolean ConvertActive(JToken val, string validFrom, string validTo)
    {
      if (val.Type == JTokenType.Integer)
      {
        var vali = val.Value<Int32>();
        return vali == 0;
      }

      return val.Value<Boolean>();
    }

    /// <summary>
    /// An integer Active is returned as is; otherwise, when both dates parse, 2 means expired, 1
    /// not yet valid and 0 current, compared on the local date; without parseable dates true gives
    /// 0 and false gives 2.
    /// </summary>
    static Int32 ConvertActiveValue(JToken val, string validFrom, string validTo)
    {
      if (val.Type == JTokenType.Integer) return val.Value<Int32>();

      DateTime vf, vt;

      if (DateTime.TryParse(validFrom, out vf) &&
          DateTime.TryParse(validTo, out vt))
      {
        var today = DateTime.Now.Date;

        if (vt.Date < today) return 2;
        if (vf.Date > today) return 1;
        return 0;
      }

      return val.Value<Boolean>() ? 0 : 2;
    }

    /// <summary>
    /// Installs a timeCard setup from a URL: checks SQL service, free space and web login,
    /// downloads and extracts the zip, verifies the Authenticode signature of SilentInstaller.exe,
    /// runs it for up to 15 minutes and returns its exit code, which GetUpdateExitInfo translates.
    /// </summary>
    public static async Task<int> UpdateFromUrl(string url)
    {
      string sqlServiceName = SQLServerInfo.ServiceName;

      Logger.InfoFormat("timeCard SQL server service name: {0}", sqlServiceName);

      // Requires the named instance MSSQL$SQLTIMECARD, and it must be running.
      if (sqlServiceName != @"MSSQL$SQLTIMECARD" || 
        ServiceHelper.GetServiceStatus(sqlServiceName) != "running")
        throw new ApplicationException("Invalid sql server installation");

      // check installation dir and disk space requirements
      var instdir = GetTimeCardInstallationDir();
      Logger.InfoFormat("timeCard installation dir: {0}", instdir);

      var di = new DriveInfo(instdir);
      // 13958643712 bytes is 13 × 1073741824, 13 GiB on the drive of the installation folder; the
      // temp drive needs 6 × 1073741824 bytes.
      if (di.TotalFreeSpace < 13958643712L /*13Gib*/)
        throw new ApplicationException(String.Format("Low free space on {0}", instdir));

      // GetTempFileName creates an empty file; the download overwrites it and it is later renamed
      // with a .zip extension.
      var fn = Path.GetTempFileName();
      di = new DriveInfo(fn);
      if (di.TotalFreeSpace < 6442450944L /*6Gib*/)
        throw new ApplicationException(String.Format("Low free space for temp dir {0}", fn));

      // Runs before the download, so bad credentials fail fast without transferring the setup.
      await CheckTimecardConnection();

      using (var client = HttpClientFactory.CreateClient(60))
      {
        var req = new HttpRequestMessage()
        {
          RequestUri = new Uri(url),
          Method = HttpMethod.Get
        };

        var res = false;

        Logger.InfoFormat("Starting download of timeCard setup from {0}", url);

        // The download gets 600 seconds instead of the factory's 60.
        client.Timeout = TimeSpan.FromSeconds(600);

        using (var response = await client.SendAsync(req))
        {
          if (response.IsSuccessStatusCode)
          {
            using (var stream = new FileStream(fn, FileMode.Create))
            {
              await response.Content.CopyToAsync(stream);
              res = true;
            }
          }
        }

        // A non-success status leaves res false; the temp file is removed before throwing.
        if (!res)
        {
          if (File.Exists(fn)) File.Delete(fn);
          throw new ApplicationException("Download of setup failed");
        }

        File.Move(fn, fn + ".zip");

        fn = fn + ".zip";

        String setupDir = null;

        // The state file holds setupDir and port, and pid once the installer runs, the same values
        // AfterUpdate and WaitForProcess take; the finally block deletes it.
        string updateTimeCardState = Environment.ExpandEnvironmentVariables(@"%ProgramData%\Welrodex\Remote Management Agent für timeCard 10\update-timecard.json");

        // Starts at the GetRGCPort default so the finally block has a port even when a step before
        // GetRGCPort throws.
        var port = 500;
        try
        {
          Logger.InfoFormat("Download finished. Unzipping {0} ...", fn);
          setupDir = Path.Combine(Path.GetDirectoryName(fn), "timeCard-Setup");
          // ExtractToDirectory fails when files already exist, so a leftover folder from an
          // earlier run is removed first.
          if (Directory.Exists(setupDir)) Directory.Delete(setupDir, true);

          ZipFile.ExtractToDirectory(fn, setupDir);
          File.Delete(fn);

          var installer = Path.Combine(setupDir, "SilentInstaller.exe");
          if (!File.Exists(installer)) throw new ApplicationException(String.Format("Silent installer missing in {0}", setupDir));

          // Two checks must both pass before the installer runs: the Authenticode signature must
          // be trusted and the signer must be Daltavik SCT.
          if (!AuthenticodeTools.IsTrusted(installer)) throw new ApplicationException("Invalid silent installer: validation of authenticode signature failed");
          if (!AuthenticodeTools.IsSignedByDaltavikSCT(installer)) throw new ApplicationException("Invalid silent installer: not signed by Daltavik SCT");

          var fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(installer);
          var version = fvi.ProductVersion;
          if (String.IsNullOrEmpty(version)) version = fvi.FileVersion;

          bool hasDontKillRmmSwitch = false;

          if (!String.IsNullOrEmpty(version))
          {
            try
            {
              var parts = version.Split(new Char[] { '.' });
              if (parts.Length > 2)
              {
                if (Int32.Parse(parts[0]) >= 25 && Int32.Parse(parts[1]) >= 2 && Int32.Parse(parts[2]) >= 6) hasDontKillRmmSwitch = true;
                else if (Int32.Parse(parts[0]) >= 25 && Int32.Parse(parts[1]) > 2) hasDontKillRmmSwitch = true;
                else if (Int32.Parse(parts[0]) > 25) hasDontKillRmmSwitch = true;
              }

            }
            catch (Exception ex)
            {
              Logger.WarnFormat("Could not parse installer version info ({0}): {1}", version, ex.Message);
            }
          }

          // The port is read from the current menu before the installer runs, and PatchRGC in the
          // finally block writes the menu entry with that port.
          port = GetRGCPort();

          Logger.InfoFormat("Starting silent installer \"{0}\" (V{1}) ...", installer, version);

          File.WriteAllText(updateTimeCardState,
            JsonConvert.SerializeObject(new
            {
              setupDir = setupDir,
              port = port
            },
            new JsonSerializerSettings() { DateParseHandling = DateParseHandling.None }));

          int exitCode = -1;
          using (System.Diagnostics.Process proc = new System.Diagnostics.Process())
          {
            // The installer targets the existing installation folder; "-no-db-override" and
            // "-ignore-cores-requirement" are passed unchanged on every run.
            var args = String.Format("install -path \"{0}\" -log-level TRACE -ignore-cores-requirement -no-db-override", instdir);

            proc.StartInfo.FileName = installer;
            proc.StartInfo.Arguments = args;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            proc.StartInfo.CreateNoWindow = true;
            // Output and error lines are logged as they arrive once BeginOutputReadLine and
            // BeginErrorReadLine start the asynchronous reads; empty lines are skipped.
            proc.OutputDataReceived += (sender, e) =>
            {
              if (!String.IsNullOrEmpty(e.Data)) Logger.Info(e.Data);
            };
            proc.ErrorDataReceived += (sender, e) =>
            {
              if (!String.IsNullOrEmpty(e.Data)) Logger.Error(e.Data);
            };

            proc.Start();
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();

            // Written again after Start so the state file also records the installer's process id.
            File.WriteAllText(updateTimeCardState,
              JsonConvert.SerializeObject(new
              {
                setupDir = setupDir,
                port = port,
                pid = proc.Id
              },
            new JsonSerializerSettings() { DateParseHandling = DateParseHandling.None }));


            // 900000 ms is 15 minutes; on timeout the installer's process tree is killed, five
            // seconds pass, and an exception replaces the exit code.
            if (proc.WaitForExit(900000))
            {
              exitCode = proc.ExitCode;

              Logger.InfoFormat("Silent installer finished. exit code: {0}", exitCode);
            }
            else
            {
              Logger.Info("Silent installer is still running. Canceling process....");
              KillProcessAndChildren(proc.Id);
              try { System.Threading.Thread.Sleep(5000); }
              catch (Exception) { }
              throw new ApplicationException("Could not finish silent installer. Process was destroyed. Please check installation");
            }
          }
          return exitCode;
        }
        finally
        {
          // Runs on success and on every failure after the download: removes the zip and state
          // file, copies installer logs, deletes the setup folder and patches the menu.
          if (File.Exists(fn)) File.Delete(fn);
          if (File.Exists(updateTimeCardState)) File.Delete(updateTimeCardState);

          Cleanup(setupDir);
          PatchRGC(port);
        }
      }
    }


    /// <summary>
    /// Installs a hotfix zip: downloads it, finds a Hotfix_*.cmd script, checks its version against
    /// the installed timeCard version and runs it with "/silent" for up to 60 seconds, returning
    /// the script's exit code.
    /// </summary>
    public static async Task<int> HotfixFromUrl(string url)
    {
      var instdir = GetTimeCardInstallationDir();
      Logger.InfoFormat("timeCard installation dir: {0}", instdir);

      var fn = Path.GetTempFileName();
      var di = new DriveInfo(fn);
      // 1073741824 bytes is 1 GiB on the temp drive; unlike UpdateFromUrl, no SQL, disk space or
      // login check is made for the installation folder.
      if (di.TotalFreeSpace < 1073741824L /*1Gib*/)
        throw new ApplicationException(String.Format("Low free space for temp dir {0}", fn));

      using (var client = HttpClientFactory.CreateClient(60))
      {
        var req = new HttpRequestMessage()
        {
          RequestUri = new Uri(url),
          Method = HttpMethod.Get
        };

        var res = false;

        Logger.InfoFormat("Starting download of timeCard hotfix from {0}", url);

        client.Timeout = TimeSpan.FromSeconds(120);

        using (var response = await client.SendAsync(req))
        {
          if (response.IsSuccessStatusCode)
          {
            using (var stream = new FileStream(fn, FileMode.Create))
            {
              await response.Content.CopyToAsync(stream);
              res = true;
            }
          }
        }

        if (!res)
        {
          if (File.Exists(fn)) File.Delete(fn);
          throw new ApplicationException("Download of hotfix failed");
        }

        File.Move(fn, fn + ".zip");

        fn = fn + ".zip";

        String setupDir = null;

        try
        {
          Logger.InfoFormat("Download finished. Unzipping {0} ...", fn);
          setupDir = Path.Combine(Path.GetDirectoryName(fn), "timeCard-Hotfix");
          if (Directory.Exists(setupDir)) Directory.Delete(setupDir, true);

          ZipFile.ExtractToDirectory(fn, setupDir);
          File.Delete(fn);

          // Takes the first .cmd file whose name starts with "Hotfix_"; the text after the prefix
          // is the hotfix version.
          var hotfixCmd = Directory.GetFiles(setupDir, "*.cmd")
            .FirstOrDefault(x => Path.GetFileName(x).StartsWith("Hotfix_"));

          if (String.IsNullOrEmpty(hotfixCmd)) throw new ApplicationException(String.Format("Hotfix script missing in {0}", setupDir));
          
          var tcVersion = GetTimeCardDisplayVersion().Split(new Char[] { '.' });
          var hotfixVersion = Path.GetFileNameWithoutExtension(hotfixCmd).Substring("Hotfix_".Length).Split(new Char[] { '.' });

          if (tcVersion.Length != 4 || hotfixVersion.Length != 4)
            throw new ApplicationException(String.Format("Invalid version: timeCard: {0}, hotfix: {1}", String.Join(".", tcVersion), String.Join(".", hotfixVersion)));

          if (!(Int32.Parse(tcVersion[0]) == Int32.Parse(hotfixVersion[0]) &&
                Int32.Parse(tcVersion[1]) == Int32.Parse(hotfixVersion[1]) &&
                Int32.Parse(tcVersion[2]) == Int32.Parse(hotfixVersion[2])))
            throw new ApplicationException(String.Format("Wrong timeCard version for this hotfix: timeCard: {0}, hotfix: {1}", String.Join(".", tcVersion), String.Join(".", hotfixVersion)));

          if (!(Int32.Parse(tcVersion[3]) < Int32.Parse(hotfixVersion[3])))
            throw new ApplicationException(String.Format("Wrong timeCard patch version for this hotfix: timeCard: {0}, hotfix: {1}", String.Join(".", tcVersion), String.Join(".", hotfixVersion)));

          Logger.InfoFormat("Starting hotfix \"{0}\" (V{1}) ...", hotfixCmd, String.Join(".", hotfixVersion));

          int exitCode = -1;
          using (System.Diagnostics.Process proc = new System.Diagnostics.Process())
          {
            proc.StartInfo.FileName = hotfixCmd;
            proc.StartInfo.Arguments = "/silent";
            proc.StartInfo.WorkingDirectory = setupDir;
            // With UseShellExecute the script runs through the shell, which is why redirection is
            // turned off.
            proc.StartInfo.UseShellExecute = true;
            proc.StartInfo.RedirectStandardOutput = false;
            proc.StartInfo.RedirectStandardError = false;
            proc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            proc.StartInfo.CreateNoWindow = true;
            proc.OutputDataReceived += (sender, e) =>
            {
              if (!String.IsNullOrEmpty(e.Data)) Logger.Info(e.Data);
            };
            proc.ErrorDataReceived += (sender, e) =>
            {
              if (!String.IsNullOrEmpty(e.Data)) Logger.Error(e.Data);
            };

            proc.Start();

            if (proc.WaitForExit(60000))
            {
              exitCode = proc.ExitCode;

              Logger.InfoFormat("Hotfix finished. exit code: {0}", exitCode);
            }
            else
            {
              Logger.Info("Hotfix is still running. Canceling process....");
              KillProcessAndChildren(proc.Id);
              try { System.Threading.Thread.Sleep(5000); }
              catch (Exception) { }
              throw new ApplicationException("Could not finish hotfix. Process was destroyed. Please check installation");
            }
          }
          return exitCode;
        }
        finally
        {
          if (File.Exists(fn)) File.Delete(fn);

          try
          {
            // The folder is deleted only when its path contains "timeCard-Hotfix", and failures
            // are only logged so the exit code or original exception still reaches the caller.
            if (Directory.Exists(setupDir) && setupDir.Contains("timeCard-Hotfix")) Directory.Delete(setupDir, true);

          }
          catch (Exception ex)
          {
            Logger.WarnFormat("Could not cleanup hotfix directory \"{0}\": {1}", setupDir, ex.Message);
          }
        }
      }
    }

    /// <summary>
    /// Copies Installer*.txt logs from the setup folder into the timeCard working folder, then
    /// deletes the setup folder; does nothing for a null or missing folder.
    /// </summary>
    static void Cleanup(string setupDir)
    {
      if (setupDir != null && Directory.Exists(setupDir))
      {
        // WorkingPath may contain environment variables such as %ProgramData%, which are expanded
        // here.
        var wrkdir = Environment.ExpandEnvironmentVariables(TimecardInfo.GetTimeCardWorkingDir());
        Logger.InfoFormat("timeCard working dir: \"{0}\"", wrkdir);

        try
        {
          if (Directory.Exists(wrkdir))
          {
            var logs = Directory.GetFiles(setupDir, "Installer*.txt");
            // GetFiles returns full paths, so Path.Combine yields the same path; existing logs in
            // the working folder are overwritten.
            foreach (var lf in logs)
              File.Copy(Path.Combine(setupDir, lf), Path.Combine(wrkdir, Path.GetFileName(lf)), true);
          }
        }
        catch (Exception ex)
        {
          Logger.WarnFormat("Could not copy installer log from \"{0}\": {1}", setupDir, ex.Message);
        }

        try
        {
          // Deletes only paths containing "timeCard-Setup", so a folder passed in from elsewhere,
          // such as via AfterUpdate, is never removed unless it has that name.
          if (setupDir.Contains("timeCard-Setup")) Directory.Delete(setupDir, true);
        }
        catch (Exception ex)
        {
          Logger.WarnFormat("Could not cleanup installer directory \"{0}\": {1}", setupDir, ex.Message);
        }
      }
    }

    static void PatchRGC(int port)
    {
      // RGC
      try
      {
        if (!Directory.Exists(rgcDir))
        {
          Logger.InfoFormat("RGC is not available in \"{0}\"", rgcDir);
          return;
        }

        var installDir = GetTimeCardInstallationDir();

        var menuFn = Path.Combine(installDir, @"WebTerminal\Views\Shared\_Menu.cshtml");
        if (!File.Exists(menuFn))
        {
          Logger.WarnFormat("Menu HTML file not found: \"{0}\"", menuFn);
          return;
        }

        var lines = File.ReadAllLines(menuFn, System.Text.Encoding.UTF8);

        // The Razor markup builds the links from the request's host at page time; with port 500
        // the first link ends in ":500/index.php".
        var add =
          "        <li class=\"nav-item dropdown\">" + Environment.NewLine +
          "            <a class=\"nav-link dropdown-toggle\" href=\"#\" role=\"button\" data-toggle=\"dropdown\">Reportgenerator Classic</a>" + Environment.NewLine +
          "            <div class=\"dropdown-menu\">" + Environment.NewLine +
          "                <a class=\"dropdown-rsct\" href=@(\"https://\" + @Request.Url.Host + \":" + port + "/index.php\")>Reportgenerator Classic</a>" + Environment.NewLine +
          "                <a class=\"dropdown-rsct\" href=@(\"https://\" + @Request.Url.Host + \":" + port + "/Einstellungen.php\")>Reportgenerator Classic Einstellungen</a>" + Environment.NewLine +
          "            </div>" + Environment.NewLine +
          "        </li>";

        // Written as the first line of a patched file; a file starting with it is left alone, so
        // repeated calls patch only once.
        var marker = "<!--RGC modifiziert-->";

        if (lines.Length > 0 && lines[0] == marker)
        {
          Logger.InfoFormat("Not patching menu file {0}: RGC already configured", menuFn);
          return;
        }

        bool found = false;
        bool found2 = false;
        int idx = 0;
        // idx counts lines up to and including the first "</li>" after "@General.Extras"; when no
        // such pair is found, idx ends equal to the line count.
        foreach (var line in lines)
        {
          idx++;
          if (!found && line.Contains("@General.Extras"))
          {
            found = true;
          }
          else if (found && !found2 && line.Contains("</li>"))
          {
            found2 = true;
            break;
          }
        }

        bool contains = false;
        // Looks at seven lines starting with that "</li>" line for an existing Reportgenerator
        // Classic entry; the check is skipped when the anchor pair was not found or is on the last
        // line.
        if ((found && found2) && idx < lines.Length)
        {
          var existing = String.Join("\n", lines.Skip(idx - 1).Take(7));
          if (existing.Contains("Reportgenerator Classic")) contains = true;
        }

        if (!contains)
        {
          Logger.InfoFormat("Patching \"{0}\"", menuFn);

          string[] nl = { add };
          string[] ml = { marker };
          // Result: marker, the lines through the anchor "</li>", the new block, then the rest;
          // without an anchor the block ends up after the last line.
          lines = ml.Concat(lines.Take(idx)).Concat(nl).Concat(lines.Skip(idx)).ToArray();

          // The previous file is kept as _Menu.cshtml.bak before the new lines are written.
          File.Copy(menuFn, menuFn + ".bak", true);
          File.Delete(menuFn);

          File.WriteAllLines(menuFn, lines);
        }
        else
        {
          Logger.WarnFormat("RGC menu already in \"{0}\"", menuFn);
        }
      }
      catch (Exception ex)
      {
        Logger.ErrorFormat("Patching RGC failed: {0}", ex.Message);
        Logger.Error(ex.StackTrace);
      }
    }

    /// <summary>
    /// Reads the port of an existing Reportgenerator Classic menu entry, using the same anchor
    /// search as PatchRGC; returns 500 when the folder, menu file, anchor or entry is missing or
    /// reading fails.
    /// </summary>
    static int GetRGCPort()
    {
      var port = 500;
      // RGC
      try
      {
        if (!Directory.Exists(rgcDir))
        {
          Logger.InfoFormat("RGC is not available in \"{0}\"", rgcDir);
          return port;
        }

        var installDir = GetTimeCardInstallationDir();

        var menuFn = Path.Combine(installDir, @"WebTerminal\Views\Shared\_Menu.cshtml");
        if (!File.Exists(menuFn))
        {
          Logger.WarnFormat("Menu HTML file not found: \"{0}\"", menuFn);
          return port;
        }

        var lines = File.ReadAllLines(menuFn, System.Text.Encoding.UTF8);

        bool found = false;
        bool found2 = false;
        int idx = 0;
        foreach (var line in lines)
        {
          idx++;
          if (!found && line.Contains("@General.Extras"))
          {
            found = true;
          }
          else if (found && !found2 && line.Contains("</li>"))
          {
            found2 = true;
            break;
          }
        }

        if ((found && found2) && idx < lines.Length)
        {
          var existing = String.Join("\n", lines.Skip(idx - 1).Take(7));
          if (existing.Contains("Reportgenerator Classic")) {
            // Takes the digits between a colon and "/index.php"; ":8443/index.php" gives 8443.
            var mt = System.Text.RegularExpressions.Regex.Match(existing, "\\:(\\d+)\\/index.php");
            if (mt.Success && mt.Groups.Count > 1) port = Int32.Parse(mt.Groups[1].Value);
          }
        }
      }
      catch (Exception ex)
      {
        Logger.WarnFormat("Could not find RGC port: {0}", ex.Message);
      }

      return port;
    }

    /// <summary>
    /// Finishes an update from the saved setup folder and port: copies logs, deletes the folder and
    /// patches the menu, but only when the folder still exists.
    /// </summary>
    public static void AfterUpdate(string setupDir, int port)
    {
      if (Directory.Exists(setupDir))
      {
        Logger.InfoFormat("Cleanup with setup dir \"{0}\"", setupDir);
        Cleanup(setupDir);
        PatchRGC(port);
      }
    }

    #region update stuff
    /// <summary>
    /// Translates a silent installer exit code from 0 to 12 into a name; any other value, such as
    /// the -1 UpdateFromUrl starts with, gives "Unknown".
    /// </summary>
    public static String GetUpdateExitInfo(int exitCode)
    {
      String res = "Unknown";

      switch (exitCode)
      {
        case 0:
          res = "Success";
          break;
        case 1:
          res = "InvalidArguments";
          break;
        case 2:
          res = "InternalError";
          break;
        case 3:
          res = "RequiresAdminPrivileges";
          break;
        case 4:
          res = "UserCancelled";
          break;
        case 5:
          res = "DotNetVersionMismatch";
          break;
        case 6:
          res = "NetworkDriveNotSupported";
          break;
        case 7:
          res = "NotEnoughCores";
          break;
        case 8:
          res = "NotEnoughDiskSpace";
          break;
        case 9:
          res = "WindowsVersionNotSupported";
          break;
        case 10:
          res = "TwoMonthError";
          break;
        case 11:
          res = "TCProcessesNotKilled";
          break;
        case 12:
          res = "InvalidInstallPath";
          break;
      }

      return res;
    }

    /// <summary>
    /// Kills a process tree depth first: WMI lists the children of pid, each child's tree is killed
    /// first, then the process itself; a failed kill is logged and does not stop the rest.
    /// </summary>
    static void KillProcessAndChildren(int pid)
    {
      // Pid 0 is the system idle process, which also ends recursion for processes that report
      // parent 0.
      if (pid == 0) return;

      // Cannot close 'system idle process'.
      ManagementObjectSearcher searcher = new ManagementObjectSearcher
          ("Select * From Win32_Process Where ParentProcessID=" + pid);
      ManagementObjectCollection moc = searcher.Get();
      foreach (ManagementObject mo in moc)
      {
        KillProcessAndChildren(Convert.ToInt32(mo["ProcessID"]));
      }
      try
      {
        System.Diagnostics.Process proc = System.Diagnostics.Process.GetProcessById(pid);
        proc.Kill();
      }
      catch (Exception ex)
      {
        Logger.WarnFormat("Could not terminate process {0}: {1}", pid, ex.Message);
      }
    }

    /// <summary>
    /// Kills the whole tree of every running process with the given name.
    /// </summary>
    static void KillProcessAndChildren(string name)
    {
      var pcs = System.Diagnostics.Process.GetProcessesByName(name);
      foreach (var pc in pcs)
        KillProcessAndChildren(pc.Id);
    }

    /// <summary>
    /// Waits up to 120 seconds for the given process, logging a warning when it is already gone or
    /// still running, and always sleeps five seconds afterwards unless pid is 0.
    /// </summary>
    public static void WaitForProcess(Int32 pid)
    {
      if (pid == 0) return;

      try
      {
        // GetProcessById throws for a process that no longer exists; the catch logs that and the
        // method still sleeps before returning.
        System.Diagnostics.Process proc = System.Diagnostics.Process.GetProcessById(pid);
        if (proc != null && !proc.HasExited)
        {
          proc.WaitForExit(120000);
          if (!proc.HasExited) throw new Exception("Installer is still running");
        }
      }
      catch (Exception ex)
      {
        Logger.WarnFormat("Wait for process {0} failed: {1}", pid, ex.Message);
      }
      System.Threading.Thread.Sleep(5000);
    }
    #endregion
  }
}

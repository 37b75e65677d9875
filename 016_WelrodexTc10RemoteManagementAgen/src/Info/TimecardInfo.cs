/*
 * Gathers licence, status and device data from a locally installed time-recording web application
 * and its two Windows agent services, and can start licence activation and terminal updates on
 * that server. Each server operation builds a client with CreateClient, reads the credentials
 * stored under "timecard", logs in with a form post, sends its requests over the cookie session,
 * and always tries to log out in a finally block. LoadTimeCardInfo writes the fetched licence list
 * and a summary back into the credentials' Data. GetStatus later parses that stored Data without
 * contacting the server to report free and total licence counts. Registry keys and service
 * controllers supply names, versions, install dates and service state, and static fields cache the
 * terminal package version and the last update time of each terminal.
 */
namespace Welrodex.Tc10RemoteManagementAgent.Info
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Net;
  using System.Net.Http;
  using System.Security.Cryptography.X509Certificates;
  using System.ServiceProcess;
  using System.Text;
  using System.Threading.Tasks;
  using System.Diagnostics;
  using log4net;
  using Microsoft.Win32;
  using Newtonsoft.Json;
  using Newtonsoft.Json.Linq;
  using Credentials;
  using System.IO.Compression;

  public class TimecardInfo
  {
    public static readonly ILog Logger = LogManager.GetLogger(typeof(TimecardInfo));

    /// <summary>
    /// Service name passed to ServiceController in GetStatus to report the main agent's state.
    /// </summary>
    public static readonly string TcAgentServiceName = "timeCard 10 Agent";

    public static readonly string TceAUAgentServiceName = "timeCard eAU Agent";

    public static readonly string regPathTimeCard = @"SOFTWARE\REINER SCT\timeCard";


    /// <summary>
    /// Uninstall key that GetTimeCardDisplayName reads for the product name and GetInstallationDate
    /// reads for the uninstaller path.
    /// </summary>
    private static readonly string regPathInstaller = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\timeCard 10";

    /// <summary>
    /// Service keys whose ImagePath gives the agent executables, used for version lookup and, for
    /// the main agent, to locate the installation directory.
    /// </summary>
    private static readonly string regPathAgentService = @"SYSTEM\CurrentControlSet\Services\timeCard 10 Agent";
    private static readonly string regPatheAUAgentService = @"SYSTEM\CurrentControlSet\Services\timeCard eAU Agent";


    /// <summary>
    /// Cache for GetDevicesUpateVersion. It is set only when a version is found, so a null result
    /// is worked out again on the next call.
    /// </summary>
    private static string devicesUpdateVersion = null;

    /// <summary>
    /// Maps the suffix that follows "FreeLic" in the stored summary to the TypeName used in the
    /// licence "data" array. A suffix that is not listed is used unchanged, e.g. "FreeLicAc" gives
    /// "Ac" and then "Accesscontrol", while "FreeLicXyz" stays "Xyz".
    /// </summary>
    private static readonly IDictionary<string, string> licenceNamesMap = new Dictionary<string, string>()
    {
            {"Timerecording", "Timerecording"},
            {"Ac", "Accesscontrol"},
            {"TA", "TerminalApp"},
            {"eAU", "AU"},
            {"AU", "AU"},
            {"ExchSync", "ExchangeSync"},
    };

    /// <summary>
    /// Wrapper around LoadTimeCardInfo for callers that must not fail. Missing credentials, a
    /// failed login, HTTP errors and parse errors are all logged as a warning and give an empty
    /// array.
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
      return new LicenseInfo[0];
    }

    /// <summary>
    /// Pairs of terminal id and UTC time, added by UpdateTerminals after each successful update
    /// request. The code here only adds to it, and UpdateTerminals reads the newest entry for each
    /// id to throttle repeats.
    /// </summary>
    private static List<KeyValuePair<int, DateTime>> terminalUpdates = new List<KeyValuePair<int, DateTime>>();

    /// <summary>
    /// Returns one entry for each agent service, followed by one entry for each "FreeLic*" counter
    /// in the stored licence data. Service entries use -1 for free and total to mean "no count".
    /// Licence parsing errors are logged and errors reading credentials are ignored; in both cases
    /// the entries already added are still returned.
    /// </summary>
    public static IEnumerable<StatusInfo> GetStatus(string organisation, string product)
    {
      var list = new List<StatusInfo>();

      {
        var item = new StatusInfo
                     {
                       meta =
                         new StatusInfoMetadata
                           {
                             systemId = Persistence.SystemId,
                             customerId = Persistence.CustomerId,
                             org = organisation,
                             product = product,
                             name = GetAgentDisplayName(),
                             version = GetAgentDisplayVersion(),
                             installed = GetInstallationDate()
                           },
                       free = -1,
                       total = -1,
                       status = GetServiceStatus(TcAgentServiceName),
                       ts = DateTime.UtcNow.ToString("o"),
                     };
        list.Add(item);
      }

      {
        // Both service entries use the same installation date, because GetInstallationDate reads
        // only the main product's uninstall key.
        var item = new StatusInfo
        {
          meta =
            new StatusInfoMetadata
            {
              systemId = Persistence.SystemId,
              customerId = Persistence.CustomerId,
              org = organisation,
              product = product,
              name = GeteAUAgentDisplayName(),
              version = GeteAUAgentDisplayVersion(),
              installed = GetInstallationDate()
            },
          free = -1,
          total = -1,
          status = GetServiceStatus(TceAUAgentServiceName),
          ts = DateTime.UtcNow.ToString("o"),
        };
        list.Add(item);
      }

      try
      {
        // Data holds the JSON that LoadTimeCardInfo last stored. If it is empty, because no
        // licence load has succeeded yet, only the two service entries are returned.
        var creds = Persistence.ReadCredentials("timecard");
        if (!string.IsNullOrEmpty(creds.Data))
        {
          try
          {
            // DateParseHandling.None keeps date values as the raw strings from the server, so they
            // go into "installed" unchanged.
            var data = JsonConvert.DeserializeObject<JObject>(creds.Data, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            JObject data2 = data;
            if (data.ContainsKey("summary")) data2 = data["summary"].Value<JObject>();
            foreach (var f in data2.Properties())
            {
              if (f.Name.StartsWith("FreeLic"))
              {
                string licenceName;
                // Worked example: property "FreeLicAc" gives civ "Ac" and licenceName
                // "Accesscontrol". Free comes from the property value and total from "SumLicAc".
                var civ = f.Name.Substring("FreeLic".Length);
                if (!licenceNamesMap.TryGetValue(civ, out licenceName)) licenceName = civ;
                // Takes the first active licence of that type from the list to get its activation
                // date. If there is none, "installed" falls back to the ActivationDate of the
                // summary object.
                var licData = ((JArray) data["data"]).Children<JObject>().FirstOrDefault(x => x["TypeName"].Value<string>() == licenceName && x["Active"].Value<bool>());
                var item = new StatusInfo
                             {
                               meta =
                                 new StatusInfoMetadata
                                   {
                                     systemId = Persistence.SystemId,
                                     customerId = Persistence.CustomerId,
                                     org = organisation,
                                     product = product,
                                     name = "timeCard 10 Lizenz " + licenceName,
                                     installed = licData != null ? licData["ActivationDate"].Value<string>() : data2["ActivationDate"].Value<string>()
                                   },
                               free = f.Value.Value<int>(),
                               total = data2["SumLic" + civ].Value<int>(),
                               ts = DateTime.UtcNow.ToString("o"),
                             };
                list.Add(item);
              }
            }
          }
          catch (Exception ex)
          {
            Logger.WarnFormat("Could not read licence status: {0}", ex.Message);
          }
        }
      }
      catch (Exception)
      {
      }

      return list;
    }

    /// <summary>
    /// Picks a proxy in this order: the default web proxy, then the system proxy, then an
    /// HTTP_PROXY environment value if it parses as a URI. A malformed value is logged and the
    /// earlier proxy is kept. Cookies are enabled so that the login session cookie is sent with
    /// every later request on the same client, which the login/request/logout sequences rely on.
    /// </summary>
    public static HttpClient CreateClient()
    {
      IWebProxy proxy = WebRequest.DefaultWebProxy;
      if (proxy == null) proxy = WebRequest.GetSystemWebProxy();
      var httpProxy = Environment.GetEnvironmentVariable("HTTP_PROXY");
      if (!string.IsNullOrWhiteSpace(httpProxy))
      {
        try
        {
          var proxyUri = new Uri(httpProxy);
          proxy = new WebProxy(proxyUri);
        }
        catch (Exception ex)
        {
          Logger.ErrorFormat("Malformed proxy address '{0}': {1}", httpProxy, ex.Message);
        }
      }

      var handler = new HttpClientHandler { UseCookies = true };
      handler.Proxy = proxy;
      bool dcv = Startup.GetSetting("disable-certificate-validation", "AppSettings", null) == "true";
      if (dcv) handler.ServerCertificateCustomValidationCallback = (HttpRequestMessage sender, X509Certificate2 cert, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) => { return true; };
      var client = new HttpClient(handler);
      // Each request on this client, including login and logout, is abandoned after 60 seconds
      // with a cancellation exception.
      client.Timeout = TimeSpan.FromSeconds(60);
      client.DefaultRequestHeaders.Add("User-Agent", Startup.GetSetting("timecard-user-agent", "AppSettings", null));
      return client;
    }

    /// <summary>
    /// Logs in, posts a licence key and activation date to the licence endpoint, and returns the
    /// parsed JSON reply. Example: key "ABCD-EFGH" is sent as "ABCDEFGH", and the date string is
    /// parsed with DateTime.Parse and resent in round-trip "o" format. An unparseable date throws
    /// inside the try, so logout still runs.
    /// </summary>
    public static async Task<JObject> ActivateLicence(string licenceCode, string activationDate)
    {
      using (var client = CreateClient())
      {
        var creds = Persistence.ReadCredentials("timecard");
        if (string.IsNullOrEmpty(creds.Username) || string.IsNullOrEmpty(creds.Password) && string.IsNullOrEmpty(creds.Url))
        {
          Logger.Warn("No authentication information configured for timeCard 10");
          throw new ApplicationException("No authentication information configured for timeCard 10");
        }

        string url = string.Format("{0}/Home/Login", creds.Url);
        // Form body with username and password URL-escaped; a null password is sent as an empty
        // value.
        var req = new HttpRequestMessage() { RequestUri = new Uri(url), Method = HttpMethod.Post, Content = new StringContent(string.Format("Username={0}&Password={1}", Uri.EscapeDataString(creds.Username), Uri.EscapeDataString(creds.Password ?? "")), Encoding.UTF8, "application/x-www-form-urlencoded") };
        Logger.DebugFormat("Login to timeCard 10: {0}", url);
        var response = await client.SendAsync(req);
        // A failed login throws before the try block, so no logout request is sent in that case.
        if (!response.IsSuccessStatusCode)
        {
          Logger.WarnFormat("Login to timecard 10 \"{0}\" failed", url);
          throw new ApplicationException("Login failed");
        }

        try
        {
          url = string.Format("{0}/License/AddLicense", creds.Url);
          req = new HttpRequestMessage() { RequestUri = new Uri(url), Method = HttpMethod.Post, Content = new StringContent(JsonConvert.SerializeObject(new { LicKey = licenceCode.Replace("-", ""), ActDate = DateTime.Parse(activationDate).ToString("o") }), Encoding.UTF8, "application/json") };
          Logger.InfoFormat("ActivateLicence for timeCard 10: {0}", url);
          response = await client.SendAsync(req);
          if (!response.IsSuccessStatusCode)
          {
            Logger.WarnFormat("ActivateLicence für timecard 10 \"{0}\" failed", url);
            throw new ApplicationException("ActivateLicence failed");
          }

          // The reply must be a JSON object; other JSON makes DeserializeObject<JObject> throw,
          // and that exception still passes through the logout in finally.
          string msg = await response.Content.ReadAsStringAsync();
          JObject res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
          Logger.InfoFormat("ActivateLicence result: {0}", msg);
          return res;
        }
        finally
        {
          // Logout runs whether the middle request succeeded or threw. A non-success status is
          // only logged, but an exception from SendAsync here replaces any exception thrown
          // earlier.
          url = string.Format("{0}/Home/Logout", creds.Url);
          req = new HttpRequestMessage() { RequestUri = new Uri(url), Method = HttpMethod.Get };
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
    /// Throttles repeats: an id is kept only if this process has not recorded an update for it in
    /// the last hour. updatedIds is sorted newest first, so First returns the latest entry for an
    /// id. An unknown id makes First throw, which is caught and keeps the id. Example: id 5
    /// recorded at 10:00 UTC is dropped on a call at 10:30 and kept at 11:05.
    /// </summary>
    public static async Task<JObject> UpdateTerminals(int[] ids)
    {
      var updatedIds = terminalUpdates.OrderByDescending(x => x.Value).ToArray();
      var _ids = ids.Where(id =>
      {
        try
        {
          var ver = updatedIds.First(x => x.Key == id);
          return ver.Value + TimeSpan.FromHours(1) < DateTime.UtcNow;
        }
        catch (Exception)
        {
          return true;
        }
      });
      // Runs the lazy filter once, so the join, the request and the recording loop all see the
      // same set of ids.
      ids = _ids.ToArray();
      // Fires both when the caller passes no ids and when every id was filtered out by the
      // one-hour rule.
      if (ids.Length == 0) throw new ApplicationException("Need terminal ids for update");
      using (var client = CreateClient())
      {
        var creds = Persistence.ReadCredentials("timecard");
        if (string.IsNullOrEmpty(creds.Username) || string.IsNullOrEmpty(creds.Password) && string.IsNullOrEmpty(creds.Url))
        {
          Logger.Warn("No authentication information configured for timeCard 10");
          throw new ApplicationException("No authentication information configured for timeCard 10");
        }

        string url = string.Format("{0}/Home/Login", creds.Url);
        var req = new HttpRequestMessage() { RequestUri = new Uri(url), Method = HttpMethod.Post, Content = new StringContent(string.Format("Username={0}&Password={1}", Uri.EscapeDataString(creds.Username), Uri.EscapeDataString(creds.Password ?? "")), Encoding.UTF8, "application/x-www-form-urlencoded") };
        Logger.DebugFormat("Login to timeCard 10: {0}", url);
        var response = await client.SendAsync(req);
        if (!response.IsSuccessStatusCode)
        {
          Logger.WarnFormat("Login to timecard 10 \"{0}\" failed", url);
          throw new ApplicationException("Login failed");
        }

        try
        {
          // Ids go into the query as a bracketed comma list, e.g. ids {3, 7} give pList=[3,7].
          url = string.Format("{0}/Terminal3Update/UpdateDevices?pList=[{1}]&useCloudUpdate=true", creds.Url, string.Join(",", ids));
          req = new HttpRequestMessage() { RequestUri = new Uri(url), Method = HttpMethod.Post };
          Logger.InfoFormat("Starting update of terminals: {0}", string.Join(",", ids));
          response = await client.SendAsync(req);
          if (!response.IsSuccessStatusCode)
          {
            Logger.WarnFormat("Starting update of terminals \"{0}\" failed", url);
            throw new ApplicationException("Starting update of terminals failed");
          }

          string msg = await response.Content.ReadAsStringAsync();
          JObject res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
          Logger.InfoFormat("Update of terminals result: {0}", msg);
          // Update times are recorded only after a successful response that parsed, so a failed
          // attempt does not block a retry within the hour.
          foreach (var id in ids) terminalUpdates.Add(new KeyValuePair<int, DateTime>(id, DateTime.UtcNow));
          return res;
        }
        finally
        {
          url = string.Format("{0}/Home/Logout", creds.Url);
          req = new HttpRequestMessage() { RequestUri = new Uri(url), Method = HttpMethod.Get };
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
    /// Logs in, fetches the licence list, and maps each "data" entry to a LicenseInfo. If there are
    /// any licences, it also fetches the details of the last one and persists them, then refreshes
    /// the stored device list. The two device steps each catch their own errors, so device failures
    /// never stop licences from being returned. A failed GetLicenses call or missing licence fields
    /// throw after login, and logout still runs.
    /// </summary>
    public static async Task<IEnumerable<LicenseInfo>> LoadTimeCardInfo(string organisation)
    {
      using (var client = CreateClient())
      {
        var creds = Persistence.ReadCredentials("timecard");
        if (string.IsNullOrEmpty(creds.Username) || string.IsNullOrEmpty(creds.Password) && string.IsNullOrEmpty(creds.Url))
        {
          Logger.Warn("No authentication information configured for timeCard 10");
          throw new ApplicationException("No authentication information configured for timeCard 10");
        }

        string url = string.Format("{0}/Home/Login", creds.Url);
        var req = new HttpRequestMessage() { RequestUri = new Uri(url), Method = HttpMethod.Post, Content = new StringContent(string.Format("Username={0}&Password={1}", Uri.EscapeDataString(creds.Username), Uri.EscapeDataString(creds.Password ?? "")), Encoding.UTF8, "application/x-www-form-urlencoded") };
        Logger.DebugFormat("Login to timeCard 10: {0}", url);
        var response = await client.SendAsync(req);
        if (!response.IsSuccessStatusCode)
        {
          Logger.WarnFormat("Login to timecard 10 \"{0}\" failed", url);
          throw new ApplicationException("Login failed");
        }

        try
        {
          url = string.Format("{0}/License/GetLicenses", creds.Url);
          req = new HttpRequestMessage() { RequestUri = new Uri(url), Method = HttpMethod.Get };
          Logger.DebugFormat("GetLicenses from timeCard 10: {0}", url);
          response = await client.SendAsync(req);
          if (!response.IsSuccessStatusCode)
          {
            Logger.WarnFormat("GetLicenses from timecard 10 \"{0}\" failed", url);
            throw new ApplicationException("GetLicenses failed");
          }

          string msg = await response.Content.ReadAsStringAsync();
          JObject res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
          // Select is deferred. Count() below runs it once inside the try, and each later
          // enumeration by a caller builds new LicenseInfo objects with a fresh ts.
          var lics = res["data"].Select(x =>
          {
            var li = new LicenseInfo
                      {
                        systemId = Persistence.SystemId,
                        customerId = Persistence.CustomerId,
                        name = GetTimeCardDisplayName(),
                        org = organisation,
                        licensed = x["Count"].Value<int>(),
                        validFrom = x["ActivationDate"].Value<string>(),
                        validTo = x["LicenseExpirationDate"].Value<string>(),
                        tokenValidTo = x["TokenExpirationDate"].Value<string>(),
                        module = x["TypeName"].Value<string>(),
                        licKey = x["LicKey"].Value<string>(),
                        active = x["Active"].Value<bool>(),
                        ts = DateTime.UtcNow.ToString("o"),
                      };
            return li;
          });
          if (lics.Count() > 0)
          {
            // Details are requested for the last entry in "data", e.g. ids [12, 15] give
            // LicenseId=15. If this request fails, it is only logged and the previously stored
            // Data stays as it was.
            url = string.Format("{0}/License/GetLicById?LicenseId={1}", creds.Url, res["data"].Last()["Id"]);
            req = new HttpRequestMessage() { RequestUri = new Uri(url), Method = HttpMethod.Get };
            Logger.DebugFormat("Get licence details from timeCard 10: {0}", url);
            response = await client.SendAsync(req);
            if (!response.IsSuccessStatusCode)
            {
              Logger.WarnFormat("Get licence details from timecard 10 \"{0}\" failed", url);
            }
            else
            {
              msg = await response.Content.ReadAsStringAsync();
              JObject _res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
              // The details are saved as "summary" next to the full licence list and stored in the
              // credentials' Data. This is the object that GetStatus parses later.
              res["summary"] = _res;
              creds.Data = JsonConvert.SerializeObject(res);
              Persistence.StoreCredentials("timecard", creds);
            }
          }
          List<DeviceInfo> devices = new List<DeviceInfo>();
          try
          {
            url = string.Format("{0}/Device/GetDevices", creds.Url);
            req = new HttpRequestMessage() { RequestUri = new Uri(url), Method = HttpMethod.Get };
            Logger.DebugFormat("GetDevices from timeCard 10: {0}", url);
            response = await client.SendAsync(req);
            if (!response.IsSuccessStatusCode)
            {
              Logger.WarnFormat("GetDevices from timeCard \"{0}\" failed", url);
              throw new ApplicationException("GetDevices failed");
            }
            msg = await response.Content.ReadAsStringAsync();
            // The device parser receives the organisation and the terminal package version from
            // the installed appx.zip, which may be null.
            devices = DeviceInfo.DeserializeFromTimeCard(msg, organisation, GetDevicesUpateVersion());
          }
          catch (Exception ex)
          {
            Logger.ErrorFormat("Loading devices from timeCard failed: {0}", ex.Message);
          }
          try
          {
            // A second endpoint lists the devices that can be updated. Each Id that matches a
            // deviceId from the first list marks that device updateable, and Ids with no match are
            // ignored. The device list is saved only when this request succeeds, even if the first
            // device request failed and the list is empty.
            url = string.Format("{0}/Terminal3Update/GetDevices", creds.Url);
            req = new HttpRequestMessage() { RequestUri = new Uri(url), Method = HttpMethod.Get };
            Logger.DebugFormat("GetDevices for update from timeCard 10: {0}", url);
            response = await client.SendAsync(req);
            if (!response.IsSuccessStatusCode)
            {
              Logger.WarnFormat("GetDevices for update from timeCard \"{0}\" failed", url);
              throw new ApplicationException("GetDevices for update failed");
            }
            msg = await response.Content.ReadAsStringAsync();
            JObject _res = JsonConvert.DeserializeObject<JObject>(msg, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            JToken _devices = _res["data"];
            foreach (var _device in _devices)
            {
              var id = _device["Id"].Value<int>();
              foreach (var device in devices)
              {
                if (device.meta.deviceId == id)
                {
                  device.updateable = true;
                  break;
                }
              }
            }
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
          url = string.Format("{0}/Home/Logout", creds.Url);
          req = new HttpRequestMessage() { RequestUri = new Uri(url), Method = HttpMethod.Get };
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
    /// Returns the folder two levels above the main agent executable, taken from the service
    /// ImagePath with spaces and quotes trimmed. Example: "C:\App\Agent\agent.exe" gives "C:\App".
    /// Returns null when the service key has no ImagePath.
    /// </summary>
    public static string GetTimeCardInstallationDir()
    {
      string path = (string)Helpers.GetRegistryValue(regPathAgentService, "ImagePath", null);
      if (path == null) return null;
      path = path.Trim(new[] { ' ', '"' });
      string dir = Path.GetDirectoryName(Path.GetDirectoryName(path));
      return dir;
    }

    public static string GetTimeCardDisplayName()
    {
      string dn = (string)Helpers.GetRegistryValue(regPathInstaller, "DisplayName", "timeCard");
      return dn;
    }

    public static string GetTimeCardWorkingDir()
    {
      string dn = (string)Helpers.GetRegistryValue(regPathTimeCard, "WorkingPath", null);
      return dn;
    }
    private static string GetAgentDisplayName()
    {
      string dn = (string)Helpers.GetRegistryValue(regPathAgentService, "DisplayName", "timeCard Agent");
      return dn;
    }

    /// <summary>
    /// Takes the executable path from ImagePath and returns null if the value is missing or the
    /// file does not exist. ProductVersion is preferred, and FileVersion is used when
    /// ProductVersion is empty.
    /// </summary>
    private static string GetAgentDisplayVersion()
    {
      string path = (string)Helpers.GetRegistryValue(regPathAgentService, "ImagePath", null);
      if (path == null) return null;
      path = path.Trim(new[] { ' ', '"' });
      if (!File.Exists(path)) return null;
      FileVersionInfo vi = FileVersionInfo.GetVersionInfo(path);
      string version = vi.ProductVersion;
      if (string.IsNullOrEmpty(version)) version = vi.FileVersion;
      return version;
    }

    public static string GeteAUAgentDisplayName()
    {
      string dn = (string)Helpers.GetRegistryValue(regPatheAUAgentService, "DisplayName", "timeCard AU Agent");
      return dn;
    }

    /// <summary>
    /// Same lookup as GetAgentDisplayVersion, but for the eAU agent's service key.
    /// </summary>
    public static string GeteAUAgentDisplayVersion()
    {
      string path = (string)Helpers.GetRegistryValue(regPatheAUAgentService, "ImagePath", null);
      if (path == null) return null;
      path = path.Trim(new[] { ' ', '"' });
      if (!File.Exists(path)) return null;
      FileVersionInfo vi = FileVersionInfo.GetVersionInfo(path);
      string version = vi.ProductVersion;
      if (string.IsNullOrEmpty(version)) version = vi.FileVersion;
      return version;
    }

    /// <summary>
    /// Uses the last-write time (UTC) of the folder containing the uninstaller as the installation
    /// date. The first 10 characters of the "o" format keep only the yyyy-MM-dd part. Returns null
    /// when there is no UninstallString.
    /// </summary>
    private static string GetInstallationDate()
    {
      string instdate = null;
      string instpath = (string)Helpers.GetRegistryValue(regPathInstaller, "UninstallString", null);
      if (!string.IsNullOrEmpty(instpath))
      {
        instpath = instpath.Trim(new[] { ' ', '"' });
        instdate = File.GetLastWriteTimeUtc(Path.GetDirectoryName(instpath)).ToString("o").Substring(0, 10);
      }
      return instdate;
    }

    /// <summary>
    /// Maps the service state to a lowercase word. StartType is checked first, so a disabled
    /// service always reports "disabled" whatever its run state. Pending pause or continue states
    /// give "status changing", and any exception, such as a service that does not exist, gives "not
    /// installed".
    /// </summary>
    private static string GetServiceStatus(string name)
    {
      try
      {
        ServiceController sc = new ServiceController(name);
        if (sc.StartType == ServiceStartMode.Disabled) return "disabled";
        switch (sc.Status)
        {
          case ServiceControllerStatus.Running:
            return "running";
          case ServiceControllerStatus.Stopped:
            return "stopped";
          case ServiceControllerStatus.Paused:
            return "paused";
          case ServiceControllerStatus.StopPending:
            return "stopping";
          case ServiceControllerStatus.StartPending:
            return "starting";
          default:
            return "status changing";
        }
      }
      catch (Exception)
      {
        return "not installed";
      }
    }

    /// <summary>
    /// Reads Terminal\appx.zip under the installation directory and takes the version from the
    /// first .appxbundle entry whose name has at least two underscores. The version is the text
    /// between the first and second underscore, e.g. "Pkg_1.2.3_x64.appxbundle" gives "1.2.3". A
    /// null installation directory makes Path.Combine throw, which is caught and gives null.
    /// </summary>
    public static string GetDevicesUpateVersion()
    {
      if (devicesUpdateVersion != null) return devicesUpdateVersion;
      try
      {
        var path = Path.Combine(GetTimeCardInstallationDir(), "Terminal", "appx.zip");
        if (!File.Exists(path)) return null;
        using (ZipArchive archive = ZipFile.Open(path, ZipArchiveMode.Read))
        {
          foreach (var entry in archive.Entries)
          {
            if (Path.GetExtension(entry.Name) == ".appxbundle")
            {
              var bundleName = Path.GetFileNameWithoutExtension(entry.Name);
              int i1 = bundleName.IndexOf('_');
              int i2 = bundleName.IndexOf('_', i1 + 1);
              if (i1 != -1 && i2 != -1)
              {
                devicesUpdateVersion = bundleName.Substring(i1 + 1, i2 - i1 - 1);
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
  }
}

/*
 * Reads the state of a locally installed Windows sync service and drives its maintenance from the
 * agent. Most operations begin by reading the service's ImagePath from the registry through
 * Helpers.GetRegistryValue and trimming quotes to find the executable. License data comes from XML
 * files located through the `license-file` appSetting of the executable's .config file, and
 * GetStatus combines it with a state file and the service status. UpdateFromUrl and
 * ChangeAuthentication stop the service, run an external program and restart the service only if
 * it was running before. The structs at the end are the records these methods return.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Xml;
using System.IO;
using System.Linq;
using System.IO.Compression;

using Welrodex.Tc10RemoteManagementAgent.Info;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using System.Net.Http;
using System.Threading.Tasks;
using System.ServiceProcess;
using System.Text;

namespace Welrodex.Tc10RemoteManagementAgent.Info {
    /// <summary>
    /// Collects data from Timecard10 ExchangeSync
    /// </summary>
    public class ExchangeSyncInfo {
        #region Public Interface
        /// <summary>
        /// Each LicenseInfo comes from one Module element in any license file found. A failure to
        /// locate the files is logged at debug level and gives an empty list. A failure in a single
        /// file is logged as a warning and only drops that file's entries.
        /// </summary>
        public static IEnumerable<LicenseInfo> ReadLicense(string organisation) {
            List<LicenseInfo> list = new List<LicenseInfo>();

            try {

                // Throws if the service is not installed, the config is missing or malformed, or
                // no file matches, so the outer catch can turn that into an empty result.
                IEnumerable<string> licenseFiles = LoadLicenseFiles();

                foreach(string licenceFile in licenseFiles) {
                    try {

                        IEnumerable<LicenseInfo> licences = ReadLicenceFile(licenceFile, organisation);
                        list.AddRange(licences);
                    }
                    catch(Exception e) {
                        Logger.WarnFormat("Reading ExchangeSync licence file \"{0}\" failed: {1}", 
                            licenceFile, e.Message);
                    }
                }
            }
            catch(Exception e) {
                    Logger.DebugFormat("Reading ExchangeSync licence file failed: {0}", e.Message);
            }
            return list;
        }

        /// <summary>
        /// Always returns a one-element sequence. A value of -1 in total or free means the value
        /// could not be determined.
        /// </summary>
        public static IEnumerable<StatusInfo> GetStatus(string organisation, string product) {
            int total = -1;

            try {
                // With several license files, the first "server" module in LoadLicenseFiles order
                // wins. If there is no such module, First throws and total stays -1.
                total = ReadLicense(organisation).First(x => x.module == "server").licensed;
            }
            catch(Exception) {
            }

            int free = -1;
            try {
                string stateFile = Environment.ExpandEnvironmentVariables(licenceStateFile);
                if(File.Exists(stateFile)) {
                    string file = File.ReadAllText(stateFile);
                    // The number in the state file is subtracted from the licensed total, with -1
                    // as the lower bound. For example, total 10 and a file containing "7" give
                    // free 3, while total -1 and "5" give -1.
                    if(int.TryParse(file, out free))
                        free = Math.Max(-1, total - free);
                }
            }
            catch(Exception) {
            }

            StatusInfo info = new StatusInfo() {
                meta = new StatusInfoMetadata() {
                    systemId = Persistence.SystemId,
                    customerId = Persistence.CustomerId,
                    org = organisation,
                    product = product,
                    name = GetDisplayName(),
                    version = GetDisplayVersion(),
                    installed = GetInstallationDate(),
                },
                free = free,
                total = total,
                status = ServiceHelper.GetServiceStatus(ServiceName),
                ts = DateTime.UtcNow.ToString("o"),
            };

            IEnumerable<StatusInfo> list = new StatusInfo[] { info };
            return list;
        }

        /// <summary>
        /// Uses the same config lookup as LoadLicenseFiles but reads the `backup-dir` key. A
        /// missing or empty setting falls back to a fixed folder under %ProgramData%.
        /// </summary>
        public static string GetBackupDir() {
            string imagePath = (string)Helpers.GetRegistryValue(regPathService, "ImagePath");
            if(String.IsNullOrWhiteSpace(imagePath))
                throw new ApplicationException("ExchangeSync is not installed");

            // The registry ImagePath may be quoted, as in "C:\dir\svc.exe", so the quotes and
            // spaces are trimmed off before it is used as a path.
            imagePath = imagePath.Trim(new char[] { ' ', '"' });
            string configFile = Path.Combine(Path.GetDirectoryName(imagePath), "Welrodex.Tc10ExchangeSync.Server.exe.config");
            if(!File.Exists(configFile))
                throw new ApplicationException("ExchangeSync configuration file not found");

            string backupDir = null;
            XmlDocument doc = new XmlDocument();
            try {
                doc.Load(configFile);
                XmlNodeList appSettings = doc.GetElementsByTagName("appSettings");
                // Both loops stop at the first `appSettings` child whose key matches. An empty
                // value also stops the search, because backupDir becomes "" instead of null, and
                // the default below then applies.
                for(int i = 0; i < appSettings.Count && backupDir == null; i++) {
                    XmlNode appSettingsNode = appSettings[i];
                    for(int k = 0; k < appSettingsNode.ChildNodes.Count && backupDir == null; k++) {
                        XmlNode node = appSettingsNode.ChildNodes[k];
                        if(node.Attributes != null) {
                            XmlAttribute key = node.Attributes["key"];
                            // A matching element without a `value` attribute throws a
                            // NullReferenceException here, which the catch reports as a malformed
                            // configuration.
                            if(key != null && key.Value == "backup-dir") backupDir = node.Attributes["value"].Value;
                        }
                    }
                }
            }
            catch(Exception e) {
                throw new ApplicationException("Malformed ExchangeSync configuration file", e);
            }

            if(String.IsNullOrEmpty(backupDir)) {
                backupDir = @"%ProgramData%\Welrodex\Exchange Sync für timeCard 10\Backup";
            }

            backupDir = Environment.ExpandEnvironmentVariables(backupDir);

            return backupDir;
        }

        /// <summary>
        /// Returns a non-empty list of license file paths, or throws an ApplicationException. The
        /// `license-file` setting is either a full path to one file, or a file name or wildcard
        /// pattern that is searched for recursively.
        /// </summary>
        public static IEnumerable<string> LoadLicenseFiles() {
            string imagePath = (string)Helpers.GetRegistryValue(regPathService, "ImagePath");
            if(String.IsNullOrWhiteSpace(imagePath))
                throw new ApplicationException("ExchangeSync is not installed");

            imagePath = imagePath.Trim(new char[] { ' ', '"' });
            string configFile = Path.Combine(Path.GetDirectoryName(imagePath), "Welrodex.Tc10ExchangeSync.Server.exe.config");
            if(!File.Exists(configFile))
                throw new ApplicationException("ExchangeSync configuration file not found");

            string licenseFilePattern = null;
            XmlDocument doc = new XmlDocument();
            try {
                doc.Load(configFile);
                XmlNodeList appSettings = doc.GetElementsByTagName("appSettings");
                for(int i = 0; i < appSettings.Count && licenseFilePattern == null; i++) {
                    XmlNode appSettingsNode = appSettings[i];
                    for(int k = 0; k < appSettingsNode.ChildNodes.Count && licenseFilePattern == null; k++) {
                        XmlNode node = appSettingsNode.ChildNodes[k];
                        if(node.Attributes != null) {
                            XmlAttribute key = node.Attributes["key"];
                            if(key != null && key.Value == "license-file") licenseFilePattern = node.Attributes["value"].Value;
                        }
                    }
                }
            }
            catch(Exception e) {
                throw new ApplicationException("Malformed ExchangeSync configuration file", e);
            }

            if(String.IsNullOrEmpty(licenseFilePattern))
                throw new ApplicationException("ExchangeSync license file not configured");

            // The setting may hold environment variables, for example %ProgramData%\x\*.xml, which
            // are expanded before the path is split.
            licenseFilePattern = Environment.ExpandEnvironmentVariables(licenseFilePattern);

            string licensePath = Path.GetDirectoryName(licenseFilePattern);
            if(String.IsNullOrEmpty(licensePath)) {
                // A bare file name has no directory, so the search root becomes the parent of the
                // executable's folder. For example, C:\A\B\svc.exe gives the root C:\A.
                licensePath = Path.GetDirectoryName(Path.GetDirectoryName(imagePath));
                if(!Directory.Exists(licensePath))
                    throw new ApplicationException("ExchangeSync license file does not exist");
            }

            List<string> files = new List<string>();
            // A wildcard, or a name without any backslash, is treated as a search pattern over the
            // root and all its subfolders. Only a backslash path without a wildcard is taken as
            // one exact file.
            if(licenseFilePattern.Contains("*") || !licenseFilePattern.Contains(@"\")) {
                // a wildcard is part of the filename
                string[] licFiles = Directory.GetFiles(licensePath, Path.GetFileName(licenseFilePattern), SearchOption.AllDirectories);
                files.AddRange(licFiles);
            }
            else {
                // full filename
                licenseFilePattern = Path.Combine(licensePath, Path.GetFileName(licenseFilePattern));
                if(!File.Exists(licenseFilePattern))
                    throw new ApplicationException("ExchangeSync license file does not exist");

                // A full path is rebuilt from the same directory and file name, so the result is
                // identical to the expanded setting once its existence is checked.
                files.Add(licenseFilePattern);
            }

            // order by directory an date: the oldest files in root directory are first
            files = files.OrderBy(x => Path.GetDirectoryName(x)).ThenBy(x => File.GetCreationTimeUtc(x)).ToList();

            // An empty wildcard search reaches this check after sorting and ends in an exception
            // instead of an empty list.
            if(files.Count == 0)
                throw new ApplicationException("No ExchangeSync license files found");

            return files;
        }

        /// <summary>
        /// Turns one license XML file into one LicenseInfo per Module element. Each entry copies
        /// the shared fields from baseInfo. Any missing attribute, non-numeric `users` value or
        /// missing customer name throws, so the caller loses the whole file.
        /// </summary>
        static IEnumerable<LicenseInfo> ReadLicenceFile(string licenseFile, string organisation) {
            List<LicenseInfo> list = new List<LicenseInfo>();
            LicenseInfo baseInfo = new LicenseInfo() {
                systemId = Persistence.SystemId,
                customerId = Persistence.CustomerId,
                name = GetDisplayName(),
                org = organisation,
                created = new FileInfo(licenseFile).CreationTimeUtc.ToString("o"),
                ts = DateTime.UtcNow.ToString("o")
            };

            XmlDocument doc = new XmlDocument();
            doc.Load(licenseFile);

            // search name
            XmlNodeList nameList = doc.GetElementsByTagName("Name");
            // The customer is the first Name element with non-blank text. Company elements are
            // only checked when no such Name exists.
            for(int i = 0; i < nameList.Count && String.IsNullOrWhiteSpace(baseInfo.customer); i++)
                baseInfo.customer = nameList[i].InnerText;

            // or search company
            if(String.IsNullOrWhiteSpace(baseInfo.customer)) {
                nameList = doc.GetElementsByTagName("Company");
                for(int i = 0; i < nameList.Count && String.IsNullOrWhiteSpace(baseInfo.customer); i++)
                    baseInfo.customer = nameList[i].InnerText;
            }

            // If neither element was found, customer is still null and Trim throws, which the
            // caller logs as a failed file.
            baseInfo.customer = baseInfo.customer.Trim();

            nameList = doc.GetElementsByTagName("Module");
            for(int i = 0; i < nameList.Count; i++) {
                // LicenseInfo is a struct, and the copy constructor gives each module its own copy
                // of the shared fields.
                LicenseInfo info = new LicenseInfo(baseInfo);
                XmlNode node = nameList[i];

                info.module = node.Attributes["name"].Value;
                info.validFrom = node.Attributes["valid-from"].Value;
                info.validTo = node.Attributes["valid-to"].Value;
                // The `users` attribute becomes the licensed count that GetStatus reports as total
                // for the "server" module.
                info.licensed = int.Parse(node.Attributes["users"].Value);
                info.active = true;
                info.activeValue = 0;
                list.Add(info);
            }

            return list;
        }

        public static string GetDisplayName() {
            // Falls back to a fixed product name when the uninstall registry entry or its
            // DisplayName value is missing.
            string displayName = (string)Helpers.GetRegistryValue(regPathInstaller, "DisplayName", "Exchange Sync für timeCard 10");
            return displayName;
        }
        public static string GetDisplayVersion() {
            string displayVersion = (string)Helpers.GetRegistryValue(regPathInstaller, "DisplayVersion");
            return displayVersion;
        }
        /// <summary>
        /// Turns an 8-character registry value into a hyphenated form. For example, "12345678"
        /// becomes "1234-56-78". Any other length, or null, is returned unchanged.
        /// </summary>
        static string GetInstallationDate() {
            string data = (string)Helpers.GetRegistryValue(regPathInstaller, "InstallDate");
            if(data != null && data.Length == 8)
                return string.Format("{0}-{1}-{2}", data.Substring(0, 4), data.Substring(4, 2), data.Substring(6, 2));
            return data;
        }

        /// <summary>
        /// Downloads an installer, checks its Authenticode signature, stops the service and kills
        /// its processes, runs the installer silently, then restarts the service if it had been
        /// running. The result is true only when the installer exits with code 0. Download,
        /// signature, timeout and restart failures throw, and the downloaded file is always
        /// deleted.
        /// </summary>
        public static async Task<bool> UpdateFromUrl(string url) {
            using(HttpClient client = HttpClientFactory.CreateClient(60)) {
                HttpRequestMessage req = new HttpRequestMessage {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Get
                };

                // GetTempFileName creates an empty file, which the download overwrites.
                string setup = Path.GetTempFileName();

                bool res = false;
                Logger.InfoFormat("Starting download of ExchangeSync setup from {0}", url);
                using(var response = await client.SendAsync(req)) {
                    if(response.IsSuccessStatusCode) {
                        using(FileStream stream = new FileStream(setup, FileMode.Create)) {
                            await response.Content.CopyToAsync(stream);
                            res = true;
                        }
                    }
                }

                // A non-success HTTP status leaves res false. The temp file is removed before
                // throwing, because the finally block below only covers the renamed .exe.
                if(!res) {
                    if(File.Exists(setup)) File.Delete(setup);
                    throw new ApplicationException("Download of setup failed");
                }

                // The file is given an .exe extension before it is checked and started.
                File.Move(setup, setup + ".exe");
                setup += ".exe";

                try {
                    // Both signature checks run before the service is touched, so a rejected file
                    // leaves the service running.
                    if(!AuthenticodeTools.IsTrusted(setup))
                        throw new ApplicationException("Invalid update archive: validation of authenticode signature failed");
                    if(!AuthenticodeTools.IsSignedByWelrodex(setup))
                        throw new ApplicationException("Invalid update archive: not signed by Welrodex GmbH");

                    Logger.InfoFormat("Download finished. Stopping service {0} ...", ServiceName);
                    bool needRestart = false;
                    using(ServiceController sc = new ServiceController(ServiceName)) {
                        // A disabled service is rejected before stopping, because it could not be
                        // started again afterwards.
                        if(sc.StartType == ServiceStartMode.Disabled)
                            throw new ApplicationException(string.Format("Could not stop service {0}: service is disabled", ServiceName));

                        if(sc.Status == ServiceControllerStatus.Running) {
                            // A failure to stop within 30 seconds is only logged as a warning.
                            // needRestart is still set, and the process kill below deals with the
                            // running process.
                            try {
                                sc.Stop();
                                sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 30));
                                if(sc.Status != ServiceControllerStatus.Stopped)
                                    throw new ApplicationException(string.Format("Could not stop service {0}", ServiceName));
                            }
                            catch(Exception e) {
                                Logger.Warn(e.Message);
                            }
                            needRestart = true;
                        }
                    }

                    // Kills every process named like the service, together with its child
                    // processes, before installing, whether or not the service had been running.
                    KillProcessAndChildren();
                    try {
                        // The 5-second pause gives the killed processes time to exit before the
                        // installer runs.
                        System.Threading.Thread.Sleep(5000);
                    }
                    catch(Exception) { }

                    Logger.Info("Starting setup ...");
                    using(Process proc = new Process()) {
                        proc.StartInfo.FileName = setup;
                        proc.StartInfo.Arguments = "/verysilent";
                        proc.StartInfo.UseShellExecute = false;
                        proc.StartInfo.RedirectStandardOutput = true;
                        proc.StartInfo.RedirectStandardError = true;
                        proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        proc.StartInfo.CreateNoWindow = true;

                        proc.OutputDataReceived += delegate (Object sender, DataReceivedEventArgs e) {
                            if(!String.IsNullOrEmpty(e.Data))
                                Logger.Info(e.Data);
                        };

                        proc.ErrorDataReceived += delegate (Object sender, DataReceivedEventArgs e) {
                            if(!String.IsNullOrEmpty(e.Data))
                                Logger.Error(e.Data);
                        };
                        proc.Start();

                        // The installer gets 90 seconds. After that it is killed together with its
                        // child processes, and an exception tells the caller to check the service,
                        // which is not restarted.
                        if(proc.WaitForExit(90000)) {
                            int exitCode = proc.ExitCode;
                            res = (exitCode == 0);
                            Logger.InfoFormat("Setup finished. exit code: {0}", exitCode);
                        }
                        else {
                            Logger.Info("Setup is still running. Canceling process....");
                            KillProcessAndChildren(proc.Id);
                            try {
                                System.Threading.Thread.Sleep(5000);
                            }
                            catch(Exception) { }

                            throw new ApplicationException(
                                string.Format("Could not finish setup. Process was destroyed. Please check service {0}", ServiceName));
                        }
                    }

                    if(needRestart) {
                        Logger.InfoFormat("Restarting service {0} ...", ServiceName);
                        using(ServiceController sc = new ServiceController(ServiceName)) {
                            // The service is only started if it is still stopped after setup; if
                            // it is already running again, it is left as it is.
                            if(sc.Status == ServiceControllerStatus.Stopped) {
                                sc.Start();
                                sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 30));
                                if(sc.Status != ServiceControllerStatus.Running)
                                    throw new ApplicationException(string.Format("Could not start service {0}", ServiceName));
                            }
                        }
                    }
                    return res;
                }
                finally {
                    // Runs on success and on any exception after the rename, so the installer
                    // never stays in the temp folder.
                    File.Delete(setup);
                }
            }
        }

        /// <summary>
        /// Sets three command-line settings of the service executable in one run. Each key is
        /// passed as a `--key "value"` pair. An empty value keeps the current value read from the
        /// executable, and a key it does not report causes an ApplicationException.
        /// </summary>
        public static async Task ChangeAuthentication(string key0, string val0, string key1, string val1, string key2, string val2) {
            string mode = ServiceHelper.GetServiceStatus(ServiceName);
            // Other status strings, such as a pending state, are refused so that the stop and
            // restart below work from a known state.
            if(mode != "running" && mode != "stopped" && mode != "disabled")
                throw new ApplicationException(string.Format("Invalid ExchangeSync service status: {0}", mode));

            // The current settings are read while the service is still in its original state,
            // before any stop.
            IDictionary<string, string> settings = await GetSettings();
            try {
                Logger.InfoFormat("Checking key {0}", key0);
                // A missing key makes the dictionary indexer throw a KeyNotFoundException, and its
                // message is passed on in the ApplicationException.
                val0 = string.IsNullOrEmpty(val0) ? settings[key0] : val0;
                Logger.InfoFormat("Checking key {0}", key1);
                val1 = string.IsNullOrEmpty(val1) ? settings[key1] : val1;
                Logger.InfoFormat("Checking key {0}", key2);
                val2 = string.IsNullOrEmpty(val2) ? settings[key2] : val2;
            }
            catch(Exception e) {
                Logger.ErrorFormat("Missing setting: {0}", e.Message);
                throw new ApplicationException(string.Format("ExchangeSync/ChangeAuthentication failed: {0}", e.Message));
            }

            // Values are escaped for Windows argument parsing and wrapped in quotes, which gives
            // for example --user "a b" --pass "x\"y" --mode "z".
            string args = string.Format("--{0} \"{1}\" --{2} \"{3}\" --{4} \"{5}\"", 
                key0, EscapeValForProcess(val0),
                key1, EscapeValForProcess(val1),
                key2, EscapeValForProcess(val2));

            // The service is stopped only if it was running, and the finally block restarts it
            // under the same condition, even when the change fails.
            if(mode == "running")
                ServiceHelper.StopService(ServiceName, true);

            try {
                await ChangeAuthentication(args);
            }
            finally {
                if(mode == "running")
                    ServiceHelper.StartService(ServiceName, false);
            }
        }

        /// <summary>
        /// Escapes a value for use inside double quotes on a Windows command line. Backslashes
        /// directly before a quote are doubled plus one more, backslashes elsewhere stay as they
        /// are, and trailing backslashes are doubled. For example, a\"b becomes a\\\"b and c:\dir\
        /// becomes c:\dir\\.
        /// </summary>
        static string EscapeValForProcess(string val) {
            StringBuilder escaped = new StringBuilder();
            int backslashes = 0;
            foreach(char c in val) {
                if(c == '\\') {
                    // Backslashes are counted and only written once the next character shows
                    // whether they come before a quote.
                    backslashes++;
                    continue;
                }
                if(c == '"')
                    escaped.Append('\\', backslashes * 2 + 1);
                else
                    escaped.Append('\\', backslashes);
                backslashes = 0;
                escaped.Append(c);
            }
            // Trailing backslashes are doubled so they do not escape the closing quote that the
            // caller adds.
            escaped.Append('\\', backslashes * 2);
            return escaped.ToString();
        }

        /// <summary>
        /// Runs the service executable with --show-settings on a worker thread. Each output line of
        /// the form key: value becomes one dictionary entry. The process gets 10 seconds before it
        /// is killed and an exception is thrown.
        /// </summary>
        static async Task<IDictionary<string, string>> GetSettings() {
            return await Task.Run(() => {
                Dictionary<string, string> settings = new Dictionary<string, string>();

                string imagePath = (string)Helpers.GetRegistryValue(regPathService, "ImagePath");
                if(String.IsNullOrWhiteSpace(imagePath))
                    throw new ApplicationException("ExchangeSync is not installed");
                imagePath = imagePath.Trim(new char[] { ' ', '"' });

                using(Process proc = new Process()) {
                    proc.StartInfo.FileName = imagePath;
                    proc.StartInfo.Arguments = "--show-settings";
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.RedirectStandardOutput = true;
                    proc.StartInfo.RedirectStandardError = true;
                    proc.StartInfo.RedirectStandardInput = true;
                    proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    proc.StartInfo.CreateNoWindow = true;

                    StringBuilder stdout = new StringBuilder();
                    proc.OutputDataReceived += delegate (Object sender, DataReceivedEventArgs e) {
                        if(!String.IsNullOrEmpty(e.Data))
                            stdout.Append(e.Data);
                    };

                    proc.ErrorDataReceived += delegate (Object sender, DataReceivedEventArgs e) {
                        if(!String.IsNullOrEmpty(e.Data))
                            Logger.Error(e.Data);
                    };
                    proc.Start();

                    if(proc.WaitForExit(10000)) {
                        int exitCode = proc.ExitCode;
                        Logger.InfoFormat("ExchangeSync/GetSettings finished. exit code: {0}", exitCode);

                        string strOut = stdout.ToString();
                        // If the handler collected nothing, the output is read directly from the
                        // redirected stream after exit.
                        if(String.IsNullOrEmpty(strOut))
                            strOut = proc.StandardOutput.ReadToEnd();

                        // Splitting on '\n' and trimming both parts also removes any '\r' from
                        // Windows line endings.
                        string[] lines = strOut.Split(new char[] { '\n' });

                        foreach(string line in lines) {
                            try {
                                if(!String.IsNullOrEmpty(line) && line.Contains(':')) {
                                    // Only the first colon splits the line, so "server: host:1"
                                    // gives key "server" and value "host:1". A colon at the end of
                                    // the line gives an empty value.
                                    int index = line.IndexOf(':');
                                    // A duplicate key makes Add throw. The catch ignores it, so
                                    // the first value is kept and parsing goes on.
                                    settings.Add(
                                        line.Substring(0, index).Trim(),
                                        index < line.Length - 1 ? line.Substring(index + 1).Trim() : string.Empty);
                                }
                            }
                            catch(Exception) { }
                        }
                    }
                    else {
                        Logger.Info("ExchangeSync/GetSettings is still running. Canceling process....");
                        KillProcessAndChildren(proc.Id);
                        try {
                            System.Threading.Thread.Sleep(5000);
                        }
                        catch(Exception) { }

                        throw new ApplicationException(
                            string.Format("Could not finish process. Process was destroyed. Please check service {0}", ServiceName));
                    }
                }
                return settings;
            });
        }

        /// <summary>
        /// Runs the service executable with the prepared arguments and waits up to 10 seconds. The
        /// exit code is only logged, so a nonzero code does not throw. A timeout kills the process
        /// tree and throws.
        /// </summary>
        static async Task ChangeAuthentication(string args) {
            await Task.Run(() => {
                string imagePath = (string)Helpers.GetRegistryValue(regPathService, "ImagePath");
                if(String.IsNullOrWhiteSpace(imagePath))
                    throw new ApplicationException("ExchangeSync is not installed");
                imagePath = imagePath.Trim(new char[] { ' ', '"' });

                // Only the executable path is logged, not the arguments with the setting values.
                Logger.InfoFormat("\"{0}\" (arguments hidden)", imagePath);

                using(Process proc = new Process()) {
                    proc.StartInfo.FileName = imagePath;
                    proc.StartInfo.Arguments = args;
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.RedirectStandardOutput = true;
                    proc.StartInfo.RedirectStandardError = true;
                    proc.StartInfo.RedirectStandardInput = true;
                    proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    proc.StartInfo.CreateNoWindow = true;

                    proc.OutputDataReceived += delegate (Object sender, DataReceivedEventArgs e) {
                        if(!String.IsNullOrEmpty(e.Data))
                            Logger.Info(e.Data);
                    };

                    proc.ErrorDataReceived += delegate (Object sender, DataReceivedEventArgs e) {
                        if(!String.IsNullOrEmpty(e.Data))
                            Logger.Error(e.Data);
                    };
                    proc.Start();

                    if(proc.WaitForExit(10000)) {
                        int exitCode = proc.ExitCode;
                        Logger.InfoFormat("ExchangeSync/ChangeSettings finished. exit code: {0}", exitCode);
                        return;
                    }
                    else {
                        Logger.Info("ExchangeSync/ChangeSettings is still running. Canceling process....");
                        KillProcessAndChildren(proc.Id);
                        try {
                            System.Threading.Thread.Sleep(5000);
                        }
                        catch(Exception) { }

                        throw new ApplicationException(
                            string.Format("Could not finish process. Process was destroyed. Please check service {0}", ServiceName));
                    }
                }
            });
        }

        /// <summary>
        /// Kills a process after first killing its children recursively, as found through the WMI
        /// Win32_Process ParentProcessID query, so that the deepest descendants go first. Processes
        /// that have already exited or cannot be killed are logged and skipped.
        /// </summary>
        static private void KillProcessAndChildren(int pid) {
            // A pid of 0 stops the recursion, so it never runs a query or kill for 0.
            if(pid == 0)
                return;

            ManagementObjectSearcher mos = new ManagementObjectSearcher("Select * From Win32_Process Where ParentProcessID=" + pid);
            ManagementObjectCollection moc = mos.Get();
            foreach(ManagementObject mo in moc) {
                KillProcessAndChildren(Convert.ToInt32(mo["ProcessID"]));
            }

            try {
                Process proc = Process.GetProcessById(pid);
                proc.Kill();
            }
            catch(Exception e) {
                Logger.WarnFormat("Could not terminate process {0}: {1}", pid, e.Message);
            }
        }

        /// <summary>
        /// Kills, together with their child process trees, every process whose name matches the
        /// service executable. This also covers server processes not started by the service
        /// controller.
        /// </summary>
        static public void KillProcessAndChildren() {
            string proc = "Welrodex.Tc10ExchangeSync.Server";
            Process[] procs = Process.GetProcessesByName(proc);
            foreach(Process p in procs)
                KillProcessAndChildren(p.Id);
        }
        #endregion

    

        #region Public attributes
        /// <summary>
        /// Shared logger for all members of this class.
        /// </summary>
        public static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(ExchangeSyncInfo));
        /// <summary>
        /// Name used both for the service controller and in error messages.
        /// </summary>
        public static readonly string ServiceName = @"Welrodex.Tc10ExchangeSync.Server";
        public static readonly string LogDir = @"%ProgramData%\Welrodex\Exchange Sync für timeCard 10\log";
        /// <summary>
        /// Uninstall registry entry that provides the display name, version and installation date.
        /// </summary>
        public static readonly string regPathInstaller = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6BA04A2B-43EE-4D8C-A38B-6E644BF900D1}_is1";
        /// <summary>
        /// Service registry key whose ImagePath value locates the executable, its .config file and
        /// the default license search root.
        /// </summary>
        public static readonly string regPathService = @"SYSTEM\CurrentControlSet\Services\Welrodex.Tc10ExchangeSync.Server";
        /// <summary>
        /// GetStatus subtracts the number in this file from the licensed total to get the free
        /// count.
        /// </summary>
        public static readonly string licenceStateFile = @"%ProgramData%\Welrodex\Exchange Sync für timeCard 10\license.state";
        #endregion
    }

    public class Helpers {
        /// <summary>
        /// Reads a value under HKLM from the 64-bit registry view, whatever the bitness of the
        /// process. It returns defaultVal when the key or value is missing or null, or when access
        /// is denied. Other exceptions reach the caller.
        /// </summary>
        public static object GetRegistryValue(string key, string name, object defaultVal = null) {
            object value = defaultVal;
            try {
                using (Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64))
                using(Microsoft.Win32.RegistryKey regkey = hklm.OpenSubKey(key, false)) {
                    if(regkey != null) {
                        value = regkey.GetValue(name, value);
                        regkey.Close();
                    }
                    // Covers a stored value that comes back null, so callers get the default
                    // instead.
                    if(value == null) value = defaultVal;
                }
            }
            catch(System.Security.SecurityException) { }
            catch(System.UnauthorizedAccessException) { }
            return value;
        }

        /// <summary>
        /// Writes a value under HKLM in the 64-bit view. It does nothing when the key does not
        /// exist or access is denied, so the caller gets no sign that the write failed.
        /// </summary>
        public static void SetRegistryValue(string key, string name, object val) {
            try {
                using(Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64))
                using(Microsoft.Win32.RegistryKey regkey = hklm.OpenSubKey(key, true)) {
                    if(regkey != null) {
                        regkey.SetValue(name, val);
                        regkey.Close();
                    }
                }
            }
            catch(System.Security.SecurityException) { }
            catch(System.UnauthorizedAccessException) { }
        }
    }

    #region Types
    /// <summary>
    /// Identifying data sent with each StatusInfo. installed holds the text produced by
    /// GetInstallationDate.
    /// </summary>
    public struct StatusInfoMetadata {
        public string name;
        public string org;
        public string product;
        public string customerId;
        public string systemId;
        public string version;
        public string installed;

        /// <summary>
        /// Field-by-field copy of another instance.
        /// </summary>
        public StatusInfoMetadata(StatusInfoMetadata info) {
            this.name = info.name;
            this.org = info.org;
            this.product = info.product;
            this.customerId = info.customerId;
            this.systemId = info.systemId;
            this.version = info.version;
            this.installed = info.installed;
        }
    }

    /// <summary>
    /// Status snapshot built by GetStatus. free and total are -1 when unknown, and ts is an ISO
    /// 8601 UTC time stamp in the round-trip "o" format.
    /// </summary>
    public struct StatusInfo {
        public StatusInfoMetadata meta;
        public int free;
        public int total;
        public string status;
        public string ts;

        /// <summary>
        /// The nested metadata is copied through its own copy constructor.
        /// </summary>
        public StatusInfo(StatusInfo info) {
            this.meta = new StatusInfoMetadata(info.meta);
            this.free = info.free;
            this.total = info.total;
            this.status = info.status;
            this.ts = info.ts;
        }
    }

    /// <summary>
    /// One licensed module from a license file, with the file's creation time in created and the
    /// time of reading in ts, both as "o"-formatted UTC strings.
    /// </summary>
    public struct LicenseInfo {
        public string name;
        public string org;
        public string customer;
        public string customerId;
        public string systemId;
        public string module;
        public bool active;
        /// <summary>
        /// ReadLicenceFile sets active to true and this value to 0 for every entry.
        /// </summary>
        public int activeValue;
        public string licKey;
        public int licensed; // users
        public string validFrom;
        public string validTo;
        public string tokenValidTo;
        public string created;
        public string ts;

        /// <summary>
        /// ReadLicenceFile uses this to start each module entry from the shared base fields.
        /// </summary>
        public LicenseInfo(LicenseInfo info) {
            this.name = info.name;
            this.org = info.org;
            this.customerId = info.customerId;
            this.systemId = info.systemId;
            this.customer = info.customer;
            this.module = info.module;
            this.active = info.active;
            this.activeValue = info.activeValue;
            this.licKey = info.licKey;
            this.licensed = info.licensed;
            this.validFrom = info.validFrom;
            this.validTo = info.validTo;
            this.tokenValidTo = info.tokenValidTo;
            this.created = info.created;
            this.ts = info.ts;
        }
    }

    /// <summary>
    /// Device record with a parameterless constructor and a copy constructor. Being a class, it is
    /// shared by reference unless copied explicitly.
    /// </summary>
    public class DeviceInfoMeta {
        public string org;
        public string customerId;
        public string systemId;
        public int deviceId;
        public int deviceType;
        public string deviceName;
        public string description;
        public string model;
        public string serial;
        public int port;
        public string ip;

        public bool isSetup;
        public bool isUsedForACC;
        public string updateFirmware;

        public DeviceInfoMeta() { }
        /// <summary>
        /// Copies every field of another instance into a new object, so changes to the copy leave
        /// the source unchanged.
        /// </summary>
        public DeviceInfoMeta(DeviceInfoMeta x) {
            this.org = x.org;
            this.customerId = x.customerId;
            this.systemId = x.systemId;
            this.deviceId = x.deviceId;
            this.deviceType = x.deviceType;
            this.deviceName = x.deviceName;
            this.description = x.description;
            this.model = x.model;
            this.serial = x.serial;
            this.port = x.port;
            this.ip = x.ip;
            this.isSetup = x.isSetup;
            this.isUsedForACC = x.isUsedForACC;
            this.updateFirmware = x.updateFirmware;
        }
    }
    #endregion
}

/*
 * Reports the Remote Management Agent's own licenses and status. LoadLicenseFiles takes the
 * service's ImagePath from the registry, reads the "license-file" appSetting from the .exe.config
 * beside the executable, and resolves it to one file or a recursive search. ReadLicense passes
 * each file to ReadLicenceFile, which makes one LicenseInfo per Module element. Failing files are
 * logged and skipped, and any failure to locate files gives a logged warning and an empty result.
 * GetStatus builds one StatusInfo from installer registry values, this assembly's file version and
 * the service state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Xml;

namespace Welrodex.Tc10RemoteManagementAgent.Info
{
	public class RemoteManagementAgentInfo
	{
	    public static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(RemoteManagementAgentInfo));

        public static readonly string ServiceName = @"Welrodex.Tc10RemoteManagementAgent.Server";
	    public static readonly string LogDir = @"%ProgramData%\Welrodex\Remote Management Agent für timeCard 10\log";
        public static readonly string regPathInstaller = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9D412416ßC23Eß471Aß95C7ß6AFB36203D6B}_is1";
        public static readonly string regPathService = @"SYSTEM\CurrentControlSet\Services\Welrodex.Tc10RemoteManagementAgent.Server";

		public static IEnumerable<LicenseInfo> ReadLicense(string organisation)
		{
			var result = new List<LicenseInfo>();

			try
			{
			    // LoadLicenseFiles throws ApplicationException for each setup problem, and the
			    // outer catch turns it into a warning and an empty result.
			    var licenseFiles = LoadLicenseFiles();
			    foreach (var licenseFile in licenseFiles)
			    {
			        try
			        {
			            var licenseInfos = ReadLicenceFile(licenseFile, organisation);
			            result.AddRange(licenseInfos);
			        }
			        catch (Exception exc)
			        {
			            Logger.WarnFormat(@"Reading Remote Management Agent licence file ""{0}"" failed: {1}", licenseFile, exc.Message);
			        }
			    }
			}
			catch (Exception exc)
			{
				Logger.WarnFormat("Reading Remote Managment Agent licence file failed: {0}", exc.Message);
			}
			return result;
		}

		public static IEnumerable<StatusInfo> GetStatus(string organisation, string product)
		{
			// Nothing is caught here, so a failing registry, version or service lookup reaches the
			// caller.
			var statusInfo = new StatusInfo
			{
				meta = new StatusInfoMetadata
				{
					systemId = Credentials.Persistence.SystemId,
                    customerId = Credentials.Persistence.CustomerId,
					org = organisation,
                    product = product,
					name = GetDisplayName(),
				    version = GetDisplayVersion(),
					installed = GetInstallationDate()
				},
				free = -1,
				total = -1,
				status = ServiceHelper.GetServiceStatus(ServiceName),
				ts = DateTime.UtcNow.ToString("o"),
			};
			return new[] { statusInfo };
		}

	    /// <summary>
	    /// Returns at least one existing path, or throws ApplicationException naming the step that
	    /// failed.
	    /// </summary>
	    public static IEnumerable<string> LoadLicenseFiles()
	    {
            #region Read configured license file location from service config

	        var pathToExe = (string)Helpers.GetRegistryValue(regPathService, "ImagePath");
	        if (string.IsNullOrWhiteSpace(pathToExe)) throw new ApplicationException("Remote Management Agent is not installed");
	        // Strips surrounding quotes and spaces so GetDirectoryName sees a plain path, e.g. a
	        // quoted C:\Agent\bin\svc.exe becomes C:\Agent\bin\svc.exe.
	        pathToExe = pathToExe.Trim(' ', '"');
	        var pathToConfig = Path.Combine(Path.GetDirectoryName(pathToExe), "Welrodex.Tc10RemoteManagementAgent.Server.exe.config");
	        if (!File.Exists(pathToConfig)) throw new ApplicationException("Remote Management Agent configuration file not found");

	        string fileSpecForLicenseFile = null; // configuredLicenseFile
            
	        var xdoc = new XmlDocument();
            try
            {
                xdoc.Load(pathToConfig);
                var appSettingsNodes = xdoc.GetElementsByTagName("appSettings");
                // Both loops stop at the first child keyed "license-file", so later duplicates are
                // ignored. Attributes is null for non-element nodes such as comments.
                for (int i = 0; i < appSettingsNodes.Count && fileSpecForLicenseFile == null; i++)
                {
                    var appSettingsNode = appSettingsNodes[i];
                    for (int j = 0; j < appSettingsNode.ChildNodes.Count && fileSpecForLicenseFile == null; j++)
                    {
                        var appSettingNode = appSettingsNode.ChildNodes[j];
                        if (appSettingNode.Attributes != null)
                        {
                            var keyAttribute = appSettingNode.Attributes["key"];
                            if (keyAttribute != null && keyAttribute.Value == "license-file")
                                fileSpecForLicenseFile = appSettingNode.Attributes["value"].Value;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                throw new ApplicationException("Malformed Remote Management Agent configuration file", exc);
            }
	        if (string.IsNullOrEmpty(fileSpecForLicenseFile))
	            throw new ApplicationException("Remote Management Agent license file not configured");

            #endregion

	        #region Resolve configured license file spec (dir, file spec or full path)

	        fileSpecForLicenseFile = Environment.ExpandEnvironmentVariables(fileSpecForLicenseFile);
	        string baseDir = Path.GetDirectoryName(fileSpecForLicenseFile);
	        // dir-only relative to config -> license
	        if (string.IsNullOrEmpty(baseDir))
	        {
	            // A spec without a directory part, such as *.xml, is searched from the parent of
	            // the executable's folder: for C:\Agent\bin\svc.exe that is C:\Agent.
	            baseDir = Path.GetDirectoryName(Path.GetDirectoryName(pathToExe));
	            if (!Directory.Exists(baseDir))
	                throw new ApplicationException("Remote Management Agent license file does not exist");
	        }
	        // explicit search pattern or relative directory -> serach recursive
	        var configuredLicenseFiles = new List<string>();
	        // A backslash without a wildcard names one file. A relative directory then resolves
	        // against the process's current directory.
	        if (!fileSpecForLicenseFile.Contains(@"*") && fileSpecForLicenseFile.Contains(@"\"))
	        {
	            // explicit file (full or relative path)
                fileSpecForLicenseFile = Path.Combine(baseDir, Path.GetFileName(fileSpecForLicenseFile));
	            if (!File.Exists(fileSpecForLicenseFile)) throw new ApplicationException("Remote Management Agent license file does not exist");
                configuredLicenseFiles.Add(fileSpecForLicenseFile);
	        }
	        else
	        {
                // search pattern
	            var foundFiles = Directory.GetFiles(baseDir, Path.GetFileName(fileSpecForLicenseFile), SearchOption.AllDirectories);
                // Anything else, including a bare name like license.xml, is a pattern matched in
                // baseDir and all its subdirectories, so several files can be found.
                configuredLicenseFiles.AddRange(foundFiles);
	        }

	        // Orders by folder, then oldest first within each folder, which fixes the module order
	        // in ReadLicense's result.
	        configuredLicenseFiles = configuredLicenseFiles
	            .OrderBy(x => Path.GetDirectoryName(x))
	            .ThenBy(x => File.GetCreationTimeUtc(x)).ToList();

	        if (configuredLicenseFiles.Count == 0) throw new ApplicationException("No Remote Management Agent license files found");

	        return configuredLicenseFiles;

	        #endregion
	    }

	    /// <summary>
	    /// Each Module needs name, valid-from and valid-to attributes. A missing one throws, and
	    /// ReadLicense then skips the whole file.
	    /// </summary>
	    private static IEnumerable<LicenseInfo> ReadLicenceFile(string licenseFile, string organisation)
	    {
	        var result = new List<LicenseInfo>();
            // Holds the fields shared by every module of this file. created is the file's creation
            // time in UTC, not a value from its contents.
            var cainfo = new LicenseInfo
	        {
	            systemId = Credentials.Persistence.SystemId,
                customerId = Credentials.Persistence.CustomerId,
	            name = GetDisplayName(),
	            org = organisation,
                created = new FileInfo(licenseFile).CreationTimeUtc.ToString("o"),
                ts = DateTime.UtcNow.ToString("o"),
	        };
            var xdoc = new XmlDocument();
	        xdoc.Load(licenseFile);
		    var licenses = xdoc.GetElementsByTagName("Module");
		    for (var i = 0; i < licenses.Count; i++)
		    {
		        var li = new LicenseInfo(cainfo);
		        var license = licenses[i];
		        li.module = license.Attributes["name"].Value;
		        // Validity strings are copied verbatim, without the date parsing DakotaInfo
		        // applies.
		        li.validFrom = license.Attributes["valid-from"].Value;
		        li.validTo = license.Attributes["valid-to"].Value;
		        li.licensed = -1;
		        li.active = true;
		        li.activeValue = 0;
		        result.Add(li);
		    }
		    return result;
		}

		private static string GetDisplayName()
		{
            var key = (string)Helpers.GetRegistryValue(regPathInstaller, "DisplayName", "Remote Management Agent für timeCard 10");
			return key;
		}

        public static string GetDisplayVersion()
        {
            // The version is that of the assembly containing this code, not of the service
            // executable found in the registry.
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            var productVersion = fileVersionInfo.FileVersion;

            return productVersion;
        }

        private static string GetInstallationDate()
		{
			var key = (string)Helpers.GetRegistryValue(regPathInstaller, "InstallDate");
			// An 8-character InstallDate in yyyyMMdd form becomes yyyy-MM-dd. Null or any other
			// length is returned unchanged.
			return key == null || key.Length != 8 ? key : string.Format("{0}-{1}-{2}", key.Substring(0, 4), key.Substring(4, 2), key.Substring(6, 2));
		}
	}
}

/*
 * Collects status and license facts about a locally installed sync service for reporting. The
 * service's registry ImagePath leads to its executable's .config file, whose appSettings name the
 * license file location and the backup folder. License XML files found there become LicenseInfo
 * records. GetStatus combines the "server" module's user count, a number from a state file,
 * installer registry values and the live service state into one StatusInfo. The lookup helpers
 * report missing installs or files as ApplicationException, and the reporting methods catch these
 * and return empty lists or -1 values instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Xml;
using log4net;
using Welrodex.Tc10RemoteManagementAgent.Credentials;


namespace Welrodex.Tc10RemoteManagementAgent.Info
{
	public class ExchangeSyncInfo
	{
		public static readonly ILog Logger = LogManager.GetLogger(typeof(ExchangeSyncInfo));
		public static readonly string ServiceName = "Welrodex.Tc10ExchangeSync.Server";
		public static readonly string LogDir = "%ProgramData%\\Welrodex\\Exchange Sync für timeCard 10\\log";
		/// <summary>
		/// Uninstall key written by the installer; it is read for the display name, version and
		/// install date.
		/// </summary>
		public static readonly string regPathInstaller = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6BA04A2B-43EE-4D8C-A38B-6E644BF900D1}_is1";
		/// <summary>
		/// Service registration key; its ImagePath value locates the executable and, through it,
		/// the config file.
		/// </summary>
		public static readonly string regPathService = @"SYSTEM\CurrentControlSet\Services\Welrodex.Tc10ExchangeSync.Server";
		/// <summary>
		/// Plain-text file holding a single integer, which GetStatus subtracts from the licensed
		/// total.
		/// </summary>
		public static readonly string licenceStateFile = "%ProgramData%\\Welrodex\\Exchange Sync für timeCard 10\\license.state";

		#region read info helpers

		/// <summary>
		/// Returns the licenses from every file LoadLicenseFiles finds, in its folder-then-creation
		/// order. A file that fails to parse is logged as a warning and skipped. If no files can be
		/// located at all, the failure is logged at debug level and the list is empty.
		/// </summary>
		public static IEnumerable<LicenseInfo> ReadLicense(string organisation)
		{
			List<LicenseInfo> licenses = new List<LicenseInfo>();

			try
			{
				IEnumerable<string> licenseFiles = LoadLicenseFiles();
				foreach (string licenceFile in licenseFiles)
				{
					try
					{
						IEnumerable<LicenseInfo> meta = ReadLicenceFile(licenceFile, organisation);
						licenses.AddRange(meta);
					}
					catch (Exception ex)
					{
						Logger.WarnFormat("Reading ExchangeSync licence file \"{0}\" failed: {1}", licenceFile, ex.Message);
					}
				}

			}
			catch (Exception ex)
			{
				Logger.DebugFormat("Reading ExchangeSync licence file failed: {0}", ex.Message);
			}

			return licenses;
		}

		public static IEnumerable<StatusInfo> GetStatus(string organisation, string product)
		{
			// -1 means unknown. It stays when no license is readable or no module is named
			// "server", because First throws and the exception is swallowed.
			int licenseCount = -1;
			try
			{
				licenseCount = ReadLicense(organisation).First(x => x.module == "server").licensed;
			}
			catch (Exception)
			{
			}

			// read from file
			int inUse = -1;
			try
			{
				string path = Environment.ExpandEnvironmentVariables(licenceStateFile);
				if (File.Exists(path))
				{
					string txt = File.ReadAllText(path);
					// free = max(-1, total - number in file). Example: a total of 10 and file text
					// 7 give 3; with the total unknown (-1), the result stays -1. Text that does
					// not parse leaves 0, the TryParse failure value.
					if (int.TryParse(txt, out inUse))
						inUse = Math.Max(-1, licenseCount - inUse);
				}
			}
			catch (Exception)
			{
			}

			var meta = new StatusInfo
			{
				meta = new StatusInfoMetadata
				{
					systemId = Persistence.SystemId,
					customerId = Persistence.CustomerId,
					org = organisation,
					product = product,
					name = GetDisplayName(),
					version = GetDisplayVersion(),
					installed = GetInstallationDate()
				},
				free = inUse,
				total = licenseCount,
				status = GetServiceStatus(),
				ts = DateTime.UtcNow.ToString("o"),
			};
			IEnumerable<StatusInfo> items = new[] { meta };
			return items;
		}


		public static string GetBackupDir()
		{
			string imagePath = (string)Helpers.GetRegistryValue(regPathService, "ImagePath");
			if (string.IsNullOrWhiteSpace(imagePath)) throw new ApplicationException("ExchangeSync is not installed");

			// Trimming removes the quotes that surround an ImagePath containing spaces, so
			// GetDirectoryName sees a plain path.
			imagePath = imagePath.Trim(new[] { ' ', '"' });
			string configPath = Path.Combine(Path.GetDirectoryName(imagePath), "Welrodex.Tc10ExchangeSync.Server.exe.config");
			if (!File.Exists(configPath)) throw new ApplicationException("ExchangeSync configuration file not found");

			// find backup directory in config
			string setting = null;
			var doc = new XmlDocument();
			try
			{
				doc.Load(configPath);
				XmlNodeList appSettings = doc.GetElementsByTagName("appSettings");
				// The loops stop at the first appSettings child whose key attribute is
				// "backup-dir". A matching node without a value attribute throws and is reported
				// as a malformed file.
				for (int i = 0; i < appSettings.Count && setting is null; i++)
				{
					XmlNode settings = appSettings[i];
					for (int j = 0; j < settings.ChildNodes.Count && setting is null; j++)
					{
						XmlNode node = settings.ChildNodes[j];
						if (node.Attributes is null) continue;
						XmlAttribute attr = node.Attributes["key"];
						if (attr is null) continue;
						if (attr.Value == "backup-dir")
							setting = node.Attributes["value"].Value;
					}
				}
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Malformed ExchangeSync configuration file", ex);
			}

			// A missing or empty key falls back to a fixed folder under ProgramData.
			if (String.IsNullOrEmpty(setting))
			{
				setting = "%ProgramData%\\Welrodex\\Exchange Sync für timeCard 10\\Backup";
			}

			return Environment.ExpandEnvironmentVariables(setting);
		}

		/// <summary>
		/// Uses the same config lookup as GetBackupDir, but with the "license-file" key, which is
		/// required here.
		/// </summary>
		public static IEnumerable<string> LoadLicenseFiles()
		{
			string imagePath = (string)Helpers.GetRegistryValue(regPathService, "ImagePath");
			if (string.IsNullOrWhiteSpace(imagePath)) throw new ApplicationException("ExchangeSync is not installed");

			imagePath = imagePath.Trim(new[] { ' ', '"' });
			string configPath = Path.Combine(Path.GetDirectoryName(imagePath), "Welrodex.Tc10ExchangeSync.Server.exe.config");
			if (!File.Exists(configPath)) throw new ApplicationException("ExchangeSync configuration file not found");

			// find license file path in config
			string setting = null;
			var doc = new XmlDocument();
			try
			{
				doc.Load(configPath);
				XmlNodeList appSettings = doc.GetElementsByTagName("appSettings");
				for (int i = 0; i < appSettings.Count && setting is null; i++)
				{
					XmlNode settings = appSettings[i];
					for (int j = 0; j < settings.ChildNodes.Count && setting is null; j++)
					{
						XmlNode node = settings.ChildNodes[j];
						if (node.Attributes is null) continue;
						XmlAttribute attr = node.Attributes["key"];
						if (attr is null) continue;
						if (attr.Value == "license-file")
							setting = node.Attributes["value"].Value;
					}
				}
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Malformed ExchangeSync configuration file", ex);
			}

			if (String.IsNullOrEmpty(setting)) throw new ApplicationException("ExchangeSync license file not configured");

			setting = Environment.ExpandEnvironmentVariables(setting);

			string dir = Path.GetDirectoryName(setting);
			// A bare name or pattern has no directory part, so the search then starts one level
			// above the executable's folder.
			if (string.IsNullOrEmpty(dir))
			{
				dir = Path.GetDirectoryName(Path.GetDirectoryName(imagePath));
				if (!Directory.Exists(dir)) throw new ApplicationException("ExchangeSync license file does not exist");
			}

			var files = new List<string>();
			// A wildcard, or a value without a backslash, is treated as a pattern and matched in
			// all subfolders. Any other value must name one existing file.
			if (setting.Contains("*") || !setting.Contains("\\"))
			{
				string[] tmp = Directory.GetFiles(dir, Path.GetFileName(setting), SearchOption.AllDirectories);
				files.AddRange(tmp);
			}
			else
			{
				setting = Path.Combine(dir, Path.GetFileName(setting));
				if (!File.Exists(setting)) throw new ApplicationException("ExchangeSync license file does not exist");
				files.Add(setting);
			}

			// Sorts by folder path, then by creation time with the oldest first. An empty result
			// is an error rather than an empty list.
			files = files.OrderBy(x => Path.GetDirectoryName(x)).ThenBy(x => File.GetCreationTimeUtc(x)).ToList();
			if (files.Count == 0) throw new ApplicationException("No ExchangeSync license files found");
			return files;
		}

		/// <summary>
		/// Builds one LicenseInfo per Module element, each copied from a template that holds the
		/// shared fields. A missing attribute or a non-integer users count throws, and ReadLicense
		/// then drops the whole file.
		/// </summary>
		private static IEnumerable<LicenseInfo> ReadLicenceFile(string licenseFile, string organisation)
		{
			var licenses = new List<LicenseInfo>();

			var metaTemplate = new LicenseInfo
			{
				systemId = Persistence.SystemId,
				customerId = Persistence.CustomerId,
				name = GetDisplayName(),
				org = organisation,
				created = new FileInfo(licenseFile).CreationTimeUtc.ToString("o"),
				ts = DateTime.UtcNow.ToString("o"),
			};

			var doc = new XmlDocument();
			doc.Load(licenseFile);

			XmlNodeList customers = doc.GetElementsByTagName("Name");
			// Takes the first non-blank Name element; Company elements are tried only if there is
			// none. If both are absent, customer stays null and the Trim below throws.
			for (int i = 0; i < customers.Count && string.IsNullOrWhiteSpace(metaTemplate.customer); i++)
				metaTemplate.customer = customers[i].InnerText;

			if (string.IsNullOrWhiteSpace(metaTemplate.customer))
			{
				customers = doc.GetElementsByTagName("Company");
				for (int i = 0; i < customers.Count && string.IsNullOrWhiteSpace(metaTemplate.customer); i++)
					metaTemplate.customer = customers[i].InnerText;
			}

			metaTemplate.customer = metaTemplate.customer.Trim();

			XmlNodeList licItems = doc.GetElementsByTagName("Module");
			for (int i = 0; i < licItems.Count; i++)
			{
				var meta = new LicenseInfo(metaTemplate);

				XmlNode licItem = licItems[i];
				meta.module = licItem.Attributes["name"].Value;
				meta.validFrom = licItem.Attributes["valid-from"].Value;
				meta.validTo = licItem.Attributes["valid-to"].Value;
				meta.licensed = int.Parse(licItem.Attributes["users"].Value);
				meta.active = true;

				licenses.Add(meta);
			}

			return licenses;
		}

		private static string GetDisplayName()
		{
			string name = (string)Helpers.GetRegistryValue(regPathInstaller, "DisplayName", "Exchange Sync für timeCard 10");
			return name;
		}

		private static string GetDisplayVersion()
		{
			string version = (string)Helpers.GetRegistryValue(regPathInstaller, "DisplayVersion");
			return version;
		}

		private static string GetInstallationDate()
		{
			string installDate = (string)Helpers.GetRegistryValue(regPathInstaller, "InstallDate");
			// Registry dates of the form YYYYMMDD become YYYY-MM-DD. Any other length is returned
			// unchanged, and null passes through.
			if (installDate != null && installDate.Length == 8)
				installDate = string.Format("{0}-{1}-{2}", installDate.Substring(0, 4), installDate.Substring(4, 2), installDate.Substring(6, 2));

			return installDate;
		}

		/// <summary>
		/// A disabled start type takes precedence over the run state. Pending pause or continue
		/// states fall through to "status changing". Any exception, such as a missing service,
		/// reads as "not installed".
		/// </summary>
		private static string GetServiceStatus()
		{
			try
			{
				var sc = new ServiceController(ServiceName);
				if (sc.StartType == ServiceStartMode.Disabled) return "disabled";

				switch (sc.Status)
				{
					case ServiceControllerStatus.Running: return "running";
					case ServiceControllerStatus.Stopped: return "stopped";
					case ServiceControllerStatus.Paused: return "paused";
					case ServiceControllerStatus.StopPending: return "stopping";
					case ServiceControllerStatus.StartPending: return "starting";
				}
				return "status changing";
			}
			catch (Exception)
			{
				return "not installed";
			}
		}

		#endregion
	}
}

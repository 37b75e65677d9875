/*
 * Finds an installation folder through a registry value, picks the active certificate from an INI
 * file there, and builds at most one LicenseInfo from that certificate's INI sections.
 * IsDakotaInstalled and ReadLicense both depend on the same "System" value naming a directory that
 * exists. ReadLicense does the file work on a thread-pool task and logs any exception instead of
 * throwing, so callers get an empty list rather than an error. GetIniSetting is the minimal INI
 * reader used for both files.
 */
using log4net;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Welrodex.Tc10RemoteManagementAgent.Info
{
	public class DakotaInfo
	{
		private static readonly string regPath = @"SOFTWARE\WOW6432Node\ITSG\dakota\dakota.ag";
		public static readonly ILog Logger = LogManager.GetLogger(typeof(TimecardInfo));

		public static bool IsDakotaInstalled()
		{
			string path = (string)Helpers.GetRegistryValue(regPath, "System");
			// True only when the registry value is non-empty and names an existing directory; a
			// missing value gives false.
			return !string.IsNullOrEmpty(path) && Directory.Exists(path);
		}

		public static async Task<IEnumerable<LicenseInfo>> ReadLicense(string organisation)
		{
			return await Task.Run(() =>
			{
				List<LicenseInfo> licences = new List<LicenseInfo>();

				try
				{
					string path = (string)Helpers.GetRegistryValue(regPath, "System");
					if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
					{
						// our own cp-1252
						Encoding encoding = Encoding.GetEncoding(1252);

						// determine "active" certificate
						string[] lines = File.ReadAllLines(Path.Combine(path, "Zertifikat.ini"), encoding);
						string certificateName = GetIniSetting(lines, "ZERTIFIKAT", "SELECTED");
						// SELECTED wins, and STANDARD is read only when SELECTED is missing or
						// empty; the chosen name is then used as a subfolder of the installation
						// directory.
						if (string.IsNullOrEmpty(certificateName)) certificateName = GetIniSetting(lines, "ZERTIFIKAT", "STANDARD");

						if (!string.IsNullOrEmpty(certificateName))
						{
							// read certificate file
							lines = File.ReadAllLines(Path.Combine(path, certificateName, "Zert.ini"), encoding);

							// INFO
							string module = GetIniSetting(lines, "INFO", "BEZEICHNUNG");

							// TCANTRAG
							string created = GetIniSetting(lines, "TCANTRAG", "CREATED");
							string validFrom = GetIniSetting(lines, "TCANTRAG", "VALIDFROM");
							string validUntill = GetIniSetting(lines, "TCANTRAG", "VALIDUNTIL");
							string licKey = GetIniSetting(lines, "TCANTRAG", "SERIENNUMMER");

							// MODUL
							// ... currently not used

							// BEREICH
							// ... currently not used

							if (!string.IsNullOrEmpty(module))
							{
								// An entry is produced only when the INFO block has a description;
								// dates that DateTime.TryParse rejects become null, and dates it
								// accepts are written back in round-trip "o" format.
								LicenseInfo lic = new LicenseInfo
								{
									systemId = Persistence.SystemId,
									customerId = Persistence.CustomerId,
									org = organisation,
									name = "Dakota",
									licKey = licKey,
									module = module,
									active = true,
									validFrom = DateTime.TryParse(validFrom, out DateTime _validFrom) ? _validFrom.ToString("o") : null,
									validTo = DateTime.TryParse(validUntill, out DateTime _validTo) ? _validTo.ToString("o") : null,
									created = DateTime.TryParse(created, out DateTime _created) ? _created.ToString("o") : null,
									ts = DateTime.UtcNow.ToString("o")
								};
								licences.Add(lic);
							}
						}
					}
				}
				catch (Exception ex)
				{
					Logger.WarnFormat("Could not read Dakota certificate: {0}", ex.Message);
				}

				return licences;
			});
		}

		/// <summary>
		/// Returns the trimmed text after the first '=' on the first line of the named [block] that
		/// starts with the key, or null if the block or key is absent. Matching is a prefix test,
		/// with the '=' at or after the key length, so "SERIENNUMMER = ABC123" yields "ABC123".
		/// Scanning stops at the next section header.
		/// </summary>
		private static string GetIniSetting(string[] lines, string block, string setting)
		{
			string ret = null;

			bool inBlock = false;
			foreach (string line in lines)
			{
				if (string.IsNullOrEmpty(line)) continue;

				if (inBlock && line[0] == '[') break;

				if (inBlock)
				{
					if (line.StartsWith(setting) && line.IndexOf("=") >= setting.Length)
					{
						ret = line.Substring(line.IndexOf("=") + 1).Trim();
						break;
					}
				}

				if (line == "[" + block + "]") inBlock = true;
			}

			return ret;
		}
	}
}

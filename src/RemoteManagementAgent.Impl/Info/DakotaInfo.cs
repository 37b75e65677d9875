/*
 * Finds the Dakota directory through the "System" value of a registry key and turns the
 * certificate selected there into license data. IsDakotaInstalled only checks that this directory
 * exists. ReadLicense reads Zertifikat.ini to pick a certificate subfolder, then reads that
 * subfolder's Zert.ini, using GetIniSetting for every key. ReadLicense yields at most one
 * LicenseInfo, and an empty list whenever something is missing or a read fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

// ReSharper disable InconsistentNaming

namespace Welrodex.Tc10RemoteManagementAgent.Info
{
    // ReSharper disable once InconsistentNaming
    public class DakotaInfo
    {
        public static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(TimecardInfo));

        private static readonly string regPath = @"SOFTWARE\WOW6432Node\ITSG\dakota\dakota.ag";
        
        public static bool IsDakotaInstalled()
        {
            var dakotaDir = (string) Helpers.GetRegistryValue(regPath, "System");
            var dakotaInstalled = !string.IsNullOrEmpty(dakotaDir) &&  Directory.Exists(dakotaDir);
            return dakotaInstalled;
        }

        public static async Task<IEnumerable<LicenseInfo>> ReadLicense(string organisation)
        {
            // All exceptions are caught inside the task, so awaiting it gives a list instead of an
            // exception.
            return await Task.Run(() =>
            {
                var licenseInfos = new List<LicenseInfo>();
                try
                {
                    var zertifikatDir = (string) Helpers.GetRegistryValue(regPath, "System");
                    if (!string.IsNullOrEmpty(zertifikatDir) && Directory.Exists(zertifikatDir))
                    {
                        var encoding = Encoding.GetEncoding(1252);
                        var zertfikatIni = File.ReadAllLines(Path.Combine(zertifikatDir, "Zertifikat.ini"), encoding);
                        var zertfikatNr = GetIniSetting(zertfikatIni, "ZERTIFIKAT", "SELECTED");
                        // SELECTED wins, and STANDARD is used only when SELECTED is absent or
                        // empty. The value names the subfolder that holds Zert.ini.
                        if (string.IsNullOrEmpty(zertfikatNr)) zertfikatNr = GetIniSetting(zertfikatIni, "ZERTIFIKAT", "STANDARD");
                        if (!string.IsNullOrEmpty(zertfikatNr))
                        {
                            var zertIni = File.ReadAllLines(Path.Combine(zertifikatDir, zertfikatNr, "Zert.ini"), encoding);
                            var bezeichnung = GetIniSetting(zertIni, "INFO", "BEZEICHNUNG");
                            var created = GetIniSetting(zertIni, "TCANTRAG", "CREATED");
                            var validfrom = GetIniSetting(zertIni, "TCANTRAG", "VALIDFROM");
                            var validuntil = GetIniSetting(zertIni, "TCANTRAG", "VALIDUNTIL");
                            var serialnumber = GetIniSetting(zertIni, "TCANTRAG", "SERIENNUMMER");
                            // Without BEZEICHNUNG no entry is produced, while the other fields may
                            // be null.
                            if (!string.IsNullOrEmpty(bezeichnung))
                            {
                                DateTime createdDate;
                                DateTime validFromDate;
                                DateTime validUntilDate;
                                // Dates are parsed with the current culture and rewritten in
                                // round-trip "o" format. A missing or unparseable value becomes
                                // null instead of throwing.
                                var cainfo = new LicenseInfo
                                {
                                    systemId = Credentials.Persistence.SystemId,
                                    customerId = Credentials.Persistence.CustomerId,
                                    org = organisation,
                                    name = @"Dakota",
                                    licKey = serialnumber,
                                    module = bezeichnung,
                                    active = true,
                                    activeValue = 0,
                                    validFrom = DateTime.TryParse(validfrom, out validFromDate) ? validFromDate.ToString("o") : null,
                                    validTo = DateTime.TryParse(validuntil, out validUntilDate) ? validUntilDate.ToString("o") : null,
                                    created = DateTime.TryParse(created, out createdDate) ? createdDate.ToString("o") : null,
                                    ts = DateTime.UtcNow.ToString("o"),
                                };
                                licenseInfos.Add(cainfo);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    Logger.WarnFormat("Could not read Dakota certificate: {0}", exc.Message);
                }

                return licenseInfos;
            });
        }

        /// <summary>
        /// Returns the trimmed text after '=' on the first key line of the section whose header
        /// equals "[block]" exactly, case included. Returns null if the section or the key is
        /// absent.
        /// </summary>
        private static string GetIniSetting(string[] lines, string block, string setting)
        {
            string value = null;
            bool blockFound = false;

            foreach (var line in lines)
            {
                if (string.IsNullOrEmpty(line)) continue;
                // The next header ends the section. Empty lines were skipped above, so line[0]
                // exists.
                if (blockFound && line[0] == '[') break;
                if (blockFound)
                {
                    if (line.StartsWith(setting))
                    {
                        // Skips lines where '=' is missing (-1) or sits before the end of the key.
                        // Keys match by prefix: for setting "VALID", the line "VALIDFROM=x" is
                        // accepted, since its '=' at index 9 is not below 5.
                        if (line.IndexOf("=") < setting.Length) continue;
                        value = line.Substring(line.IndexOf("=") + 1).Trim();
                        break;
                    }
                }
                if (line == "[" + block + "]") blockFound = true;
            }
            return value;
        }
    }
}

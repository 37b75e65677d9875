/*
 * Reports the state of the SQL Server service named by the "sql-server-instance" setting, while
 * ReadLicense always returns an empty list. GetStatus combines the service's registry display
 * name, the product version of the executable in its ImagePath and its current service status into
 * one StatusInfo. If any of these lookups throws, it logs a warning and returns an empty array
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;
using System.IO.Compression;

// ReSharper disable InconsistentNaming

namespace Welrodex.Tc10RemoteManagementAgent.Info
{
	// ReSharper disable once InconsistentNaming
	public class SQLServerInfo
	{
	    public static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(SQLServerInfo));

		public static readonly string ServiceName = Startup.GetSetting("sql-server-instance", "AppSettings", "MSSQL$SQLTIMECARD"); 
        /// <summary>
        /// Static initializers run in declaration order, so ServiceName is already set when this
        /// key path is built from it.
        /// </summary>
        private static readonly string regPathService = @"SYSTEM\CurrentControlSet\Services\" + ServiceName;

		public static IEnumerable<LicenseInfo> ReadLicense(string organisation)
		{
		    return new List<LicenseInfo>();
        }

		public static IEnumerable<StatusInfo> GetStatus(string organisation, string product)
		{
			try
			{
				var statusInfo = new StatusInfo
				{
					meta = new StatusInfoMetadata
					{
						systemId = Credentials.Persistence.SystemId,
                        customerId = Credentials.Persistence.CustomerId,
						org = organisation,
                        product = product,
						name = GetDisplayName(),
                        version = GetDisplayVersion()
					},
					free = -1,
					total = -1,
					status = ServiceHelper.GetServiceStatus(ServiceName),
					ts = DateTime.UtcNow.ToString("o"),
				};
				return new[] { statusInfo };
			}
			catch (Exception exc)
			{
				Logger.WarnFormat("SQL server instance {0} not found: {1}", ServiceName, exc.Message);
				return new StatusInfo[] { };
			}
		}

		private static string GetDisplayName()
		{
			var key = (string) Helpers.GetRegistryValue(regPathService, "DisplayName", "SQL Server (SQLTIMECARD)");
			return key;
		}

		private static string GetDisplayVersion()
		{
		    var pathToExe = (string) Helpers.GetRegistryValue(regPathService, "ImagePath");
		    if (string.IsNullOrWhiteSpace(pathToExe)) throw new ApplicationException("timeCard SQL Server is not installed");
		    // The ImagePath is expected to hold a quoted executable path, possibly followed by
		    // arguments. Cutting after the last quote and trimming the quotes leaves only the
		    // path. A path without any quote throws, which GetStatus turns into a warning.
		    var pos = pathToExe.LastIndexOf('"');
		    if (pos == -1) throw new ApplicationException("Invalid image path");
		    pathToExe = pathToExe.Substring(0, pos + 1).Trim(' ', '"');
		    var fileVersionInfo = FileVersionInfo.GetVersionInfo(pathToExe);
            var productVersion = fileVersionInfo.ProductVersion;

            return productVersion;

        }
    }
}

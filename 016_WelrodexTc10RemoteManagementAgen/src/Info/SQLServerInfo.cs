/*
 * Reports status for the SQL Server service named by the "sql-server-instance" setting, reading
 * its display name and ImagePath from that service's registry key and its state through
 * ServiceController. License reporting returns nothing. GetDisplayVersion throws when the service
 * key or a quoted executable path is missing, and GetStatus catches this, logs it and returns an
 * empty sequence instead of a status.
 */
using log4net;
using Microsoft.Win32;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using System;
using System.Collections.Generic;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Diagnostics;
using System.ServiceProcess;

namespace Welrodex.Tc10RemoteManagementAgent.Info
{
  public class SQLServerInfo
  {
    public static readonly ILog Logger = log4net.LogManager.GetLogger(typeof(SQLServerInfo));
    /// <summary>
    /// Read once when the type initializes, so the controller name and regPathService stay fixed
    /// for the life of the process.
    /// </summary>
    public static readonly string ServiceName = Startup.GetSetting("sql-server-instance", "AppSettings", "MSSQL$SQLTIMECARD");
    private static readonly string regPathService = @"SYSTEM\CurrentControlSet\Services\" + ServiceName;

    /// <summary>
    /// No license data is gathered for the SQL Server; the result is always empty.
    /// </summary>
    public static IEnumerable<LicenseInfo> ReadLicense(string organisation)
    {
      var result = new List<LicenseInfo>();
      return result;
    }

    /// <summary>
    /// Returns one StatusInfo, or an empty sequence when building it throws, so callers can use the
    /// count to tell whether the instance was found.
    /// </summary>
    public static IEnumerable<StatusInfo> GetStatus(string organisation, string product)
    {
      // check only for defined logical-server (SQLSRV) as instance when timecard-dbms are on that server
      try
      {
        var status = new StatusInfo
        {
          meta = new StatusInfoMetadata
          {
            systemId = Persistence.SystemId,
            customerId = Persistence.CustomerId,
            org = organisation,
            product = product,
            name = GetDisplayName(),
            version = GetDisplayVersion(),
          },

          free = -1, // -1 means not available
          total = -1, // -1 means not available
          status = GetServiceStatus(),

          ts = DateTime.UtcNow.ToString("o"), // ISO-8601
        };
        return new StatusInfo[] { status };
      }
      catch (Exception ex)
      {
        Logger.WarnFormat("SQL server instance {0} not found: {1}", ServiceName, ex.Message);
      }
      return new StatusInfo[0];
    }

    private static string GetDisplayName()
    {
      var name = (string)Helpers.GetRegistryValue(regPathService, "DisplayName", "SQL Server (SQLTIMECARD)");
      return name;
    }

    /// <summary>
    /// Uses the product version of the service executable. For an ImagePath such as
    /// "C:\X\server.exe" -sINST, the last quote ends the executable part, and trimming the quotes
    /// leaves C:\X\server.exe; an unquoted ImagePath has no quote and throws.
    /// </summary>
    private static string GetDisplayVersion()
    {
      var imagePath = (string)Helpers.GetRegistryValue(regPathService, "ImagePath", null);
      if (string.IsNullOrWhiteSpace(imagePath))
        throw new ApplicationException("timeCard SQL Server is not installed");

      var endOfExe = imagePath.LastIndexOf('"');
      if (endOfExe == -1)
        throw new ApplicationException("Invalid image path");

      var exe = imagePath.Substring(0, endOfExe + 1).Trim(' ', '"');
      var info = FileVersionInfo.GetVersionInfo(exe);
      var version = info.ProductVersion;

      return version;
    }

    /// <summary>
    /// Maps states exactly as the agent's own service check does: disabled first, unlisted pending
    /// states as "status changing", and any exception as "not installed".
    /// </summary>
    private static string GetServiceStatus()
    {
      try
      {
        var service = new ServiceController(ServiceName);

        if (service.StartType == ServiceStartMode.Disabled)
          return "disabled";

        switch (service.Status)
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
  }
}

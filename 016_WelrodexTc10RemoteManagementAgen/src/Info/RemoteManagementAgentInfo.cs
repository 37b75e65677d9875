/*
 * Reports status and license data for the agent's own Windows service. ReadLicense asks
 * LoadLicenseFiles for paths, which follows the service's registry ImagePath to its .exe.config,
 * reads the "license-file" appSettings value and resolves it to one or more files; ReadLicenceFile
 * then turns each file's Module elements into LicenseInfo records. GetStatus builds a single
 * StatusInfo from installer registry values, the running assembly's file version and the service
 * controller state. Failures while locating or reading license files are logged and give a partial
 * or empty list instead of an exception.
 */
using log4net;
using Microsoft.Win32;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using Welrodex.Tc10RemoteManagementAgent.License;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Xml;

namespace Welrodex.Tc10RemoteManagementAgent.Info
{
  public class RemoteManagementAgentInfo
  {
    public static readonly ILog Logger = log4net.LogManager.GetLogger(typeof(RemoteManagementAgentInfo));
    public static readonly string ServiceName = @"Welrodex.Tc10RemoteManagementAgent.Server";
    public static readonly string LogDir = @"%ProgramData%\Welrodex\Remote Management Agent für timeCard 10\log";
    /// <summary>
    /// Uninstall key read by GetDisplayName and GetInstallationDate; a missing value falls back to
    /// a built-in name or to null.
    /// </summary>
    public static readonly string regPathInstaller = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9D412416ßC23Eß471Aß95C7ß6AFB36203D6B}_is1";
    /// <summary>
    /// Service key whose ImagePath locates the installed executable and therefore its configuration
    /// file.
    /// </summary>
    public static readonly string regPathService = @"SYSTEM\CurrentControlSet\Services\Welrodex.Tc10RemoteManagementAgent.Server";

    /// <summary>
    /// A file that fails to parse is logged and skipped while the others still count; if no files
    /// can be located at all, the error is logged and an empty list is returned, so callers never
    /// get an exception from here.
    /// </summary>
    public static IEnumerable<LicenseInfo> ReadLicense(string organisation)
    {
      var result = new List<LicenseInfo>();

      try
      {
        var licenseFiles = LoadLicenseFiles();
        foreach(var licenseFile in licenseFiles)
        {
          try
          {
            var info = ReadLicenceFile(licenseFile, organisation);
            result.AddRange(info);
          }
          catch (Exception ex)
          {
            Logger.WarnFormat("Reading Remote Management Agent licence file \"{0}\" failed: {1}", licenseFile, ex.Message);
          }
        }
      }
      catch (Exception ex)
      {
        Logger.WarnFormat("Reading Remote Managment Agent licence file failed: {0}", ex.Message); 
      }

      return result;
    }

    /// <summary>
    /// Always a one-element sequence; free and total are fixed to -1, and only status and the
    /// metadata vary between calls.
    /// </summary>
    public static IEnumerable<StatusInfo> GetStatus(string organisation, string product)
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
          installed = GetInstallationDate(),
        },

        free = -1, // -1 means not available
        total = -1, // -1 means not available
        status = GetServiceStatus(),

        ts = DateTime.UtcNow.ToString("o"), // ISO-8601
      };
      return new StatusInfo[] { status };
    }

    /// <summary>
    /// Each failed step throws ApplicationException with its own message, which ReadLicense logs; a
    /// successful call never returns an empty list.
    /// </summary>
    public static IEnumerable<string> LoadLicenseFiles()
    {
      var imagePath = (string)Helpers.GetRegistryValue(regPathService, "ImagePath", null);
      if (string.IsNullOrWhiteSpace(imagePath))
        throw new ApplicationException("Remote Management Agent is not installed");

      // A quoted value such as "C:\A\B\Server.exe" loses its surrounding quotes and spaces so that
      // Path.GetDirectoryName gets a plain path.
      imagePath = imagePath.Trim(' ', '"');
      var configFile = Path.Combine(Path.GetDirectoryName(imagePath), "Welrodex.Tc10RemoteManagementAgent.Server.exe.config");
      if (!File.Exists(configFile))
        throw new ApplicationException("Remote Management Agent configuration file not found");

      string licenseFileName = null;
      var doc = new XmlDocument();
      try
      {
        doc.Load(configFile);
        var appSettingsList = doc.GetElementsByTagName(@"appSettings");
        // Both loops stop at the first element whose key is "license-file", so any later duplicate
        // is ignored.
        for (var i = 0; i < appSettingsList.Count && null == licenseFileName; i++)
        {
          var appSettings = appSettingsList[i];
          for (var j = 0; j < appSettings.ChildNodes.Count && null == licenseFileName; j++)
          {
            var node = appSettings.ChildNodes[j];
            if (null != node.Attributes)
            {
              var key = node.Attributes[@"key"];
              if (null != key && key.Value == @"license-file")
                licenseFileName = node.Attributes[@"value"].Value;
            }
          }
        }
      }
      catch(Exception ex)
      {
        // XML load errors and errors in the attribute lookups above are wrapped here, so callers
        // see a single message with the cause attached.
        throw new ApplicationException("Malformed Remote Management Agent configuration file", ex);
      }

      if (string.IsNullOrEmpty(licenseFileName))
        throw new ApplicationException("Remote Management Agent license file not configured");

      licenseFileName = Environment.ExpandEnvironmentVariables(licenseFileName);

      var folder = Path.GetDirectoryName(licenseFileName);
      if (string.IsNullOrEmpty(folder))
      {
        // when no path defined, use parent directory
        folder = Path.GetDirectoryName(Path.GetDirectoryName(imagePath));
        if (!Directory.Exists(folder))
          throw new ApplicationException("Remote Management Agent license file does not exist");
      }
      var files = new List<string>();
      // A wildcard such as "*.lic" or a bare name without a backslash is searched recursively
      // below folder and may match several files; any other value must name one existing file
      // exactly.
      if (licenseFileName.Contains("*") || !licenseFileName.Contains("\\"))
      {
        var names = System.IO.Directory.GetFiles(folder, System.IO.Path.GetFileName(licenseFileName), System.IO.SearchOption.AllDirectories);
        files.AddRange(names);
      }
      else
      {
        licenseFileName = Path.Combine(folder, Path.GetFileName(licenseFileName));
        if (!File.Exists(licenseFileName))
          throw new ApplicationException("Remote Management Agent license file does not exist");

        files.Add(licenseFileName);
      }
      // Sorted by directory, then by creation time with the oldest first, so the order stays the
      // same between calls.
      files = files
        .OrderBy(x => Path.GetDirectoryName(x))
        .ThenBy(x => File.GetCreationTimeUtc(x))
        .ToList();
      if (0 == files.Count)
        throw new ApplicationException("No Remote Management Agent license files found");
      return files;
    }
    /// <summary>
    /// Fills the shared fields once in meta, then creates one record per Module element; a Module
    /// missing its name, valid-from or valid-to attribute throws, and ReadLicense then skips this
    /// whole file.
    /// </summary>
    private static IEnumerable<LicenseInfo> ReadLicenceFile(string licenseFile, string organisation)
    {
      var result = new List<LicenseInfo>();

      var meta = new LicenseInfo
      {
        systemId = Persistence.SystemId,
        customerId = Persistence.CustomerId,
        name = GetDisplayName(),
        org = organisation,
        created = new System.IO.FileInfo(licenseFile).CreationTimeUtc.ToString("o"), // ISO-8601
        ts = DateTime.UtcNow.ToString("o"), // ISO-8601
      };

      var doc = new XmlDocument();
      doc.Load(licenseFile);
      var moduleList = doc.GetElementsByTagName(@"Module");

      // each module becomes one LicenseInfo
      for (int i = 0; i < moduleList.Count; ++i)
      {
        // Each record starts from meta through the LicenseInfo(meta) constructor, so only the
        // module-specific fields are set below.
        var info = new LicenseInfo(meta);
        var node = moduleList[i];

        // module tag
        info.module = node.Attributes[@"name"].Value;

        // validfrom
        info.validFrom = node.Attributes[@"valid-from"].Value;

        // validto
        info.validTo = node.Attributes[@"valid-to"].Value;

        // licensed
        info.licensed = -1;

        // active
        info.active = true;

        result.Add(info);
      }
      return result;
    }

    private static string GetDisplayName()
    {
      var name = (string)Helpers.GetRegistryValue(regPathInstaller, "DisplayName", "Remote Management Agent für timeCard 10");
      return name;
    }

    public static string GetDisplayVersion()
    {
      // The version comes from the assembly running this code, not from the file named by the
      // service's ImagePath.
      Assembly assembly = Assembly.GetExecutingAssembly();
      var info = FileVersionInfo.GetVersionInfo(assembly.Location);
      var version = info.FileVersion;
      return version;
    }

    private static string GetInstallationDate()
    {
      var date = (string)Helpers.GetRegistryValue(regPathInstaller, "InstallDate", null);
      // An eight-character value is split into year, month and day parts, e.g. "12345678" becomes
      // "1234-56-78"; any other length is returned unchanged, and a missing value stays null.
      return (null != date && 8 == date.Length)
        ? string.Format(@"{0}-{1}-{2}", date.Substring(0,4), date.Substring(4, 2), date.Substring(6, 2))
        : date
        ;
    }

    /// <summary>
    /// Disabled is checked before Status, so a disabled service reports "disabled" whatever its run
    /// state; PausePending and ContinuePending fall to "status changing", and any exception,
    /// including a service that does not exist, gives "not installed".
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

using Welrodex.Tc10RemoteManagementAgent.Credentials;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Welrodex.Tc10RemoteManagementAgent.Info
{
	// Built from their copies in ExchangeSyncInfo.cs (whose LicenseInfo also has activeValue).
#if RMA_STATUSINFO_COPIES
	public struct StatusInfoMetadata
	{
		public string name;
		public string org;
		public string product;
		public string customerId;
		public string systemId;
		public string version;
		public string installed;

		/// <summary>
		/// Member-by-member copy. Every field is a string, so the copy shares the same string
		/// instances.
		/// </summary>
		public StatusInfoMetadata(StatusInfoMetadata info)
		{
			name = info.name;
			org = info.org;
			product = info.product;
			customerId = info.customerId;
			systemId = info.systemId;
			version = info.version;
			installed = info.installed;
		}
	}

	public struct StatusInfo
	{
		public StatusInfoMetadata meta;
		public int free;
		public int total;
		public string status;
		public string ts;

		public StatusInfo(StatusInfo info)
		{
			meta = new StatusInfoMetadata(info.meta);
			free = info.free;
			total = info.total;
			status = info.status;
			ts = info.ts;
		}
	}
	public struct LicenseInfo
	{
		public string name;
		public string org;
		public string customer;
		public string customerId;
		public string systemId;
		public string module;
		public bool active;
		public string licKey;
		public int licensed;
		public string validFrom;
		public string validTo;
		public string tokenValidTo;
		public string created;
		public string ts;

		public LicenseInfo(LicenseInfo info)
		{
			name = info.name;
			org = info.org;
			customerId = info.customerId;
			systemId = info.systemId;
			customer = info.customer;
			module = info.module;
			active = info.active;
			licKey = info.licKey;
			licensed = info.licensed;
			validFrom = info.validFrom;
			validTo = info.validTo;
			tokenValidTo = info.tokenValidTo;
			created = info.created;
			ts = info.ts;
		}
	}

	public class DeviceInfoMeta
	{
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
		public DeviceInfoMeta()
		{
		}

		/// <summary>
		/// x must be non-null.
		/// </summary>
		public DeviceInfoMeta(DeviceInfoMeta x)
		{
			org = x.org;
			customerId = x.customerId;
			systemId = x.systemId;
			deviceId = x.deviceId;
			deviceType = x.deviceType;
			deviceName = x.deviceName;
			description = x.description;
			model = x.model;
			serial = x.serial;
			port = x.port;
			ip = x.ip;
			isSetup = x.isSetup;
			isUsedForACC = x.isUsedForACC;
			updateFirmware = x.updateFirmware;
		}
	}

#endif
	public class DeviceInfo
	{
		public static readonly ILog Logger = LogManager.GetLogger(typeof(DeviceInfo));

		public DeviceInfoMeta meta;
		public string lastOnline;
		public string status;
		public string firmware;
		public bool updateable;
		public string ts;

		public DeviceInfo()
		{
		}

		/// <summary>
		/// x.meta must be non-null, because its copy constructor dereferences it.
		/// </summary>
		public DeviceInfo(DeviceInfo x)
		{
			meta = new DeviceInfoMeta(x.meta);
			lastOnline = x.lastOnline;
			firmware = x.firmware;
			status = x.status;
			updateable = x.updateable;
			ts = x.ts;
		}

		#region persistence
		/// <summary>
		/// Devices are stored as a JSON array in the "devices" credential entry. An unreadable
		/// entry is replaced by an empty one, and any parse failure yields an empty list.
		/// </summary>
		public static List<DeviceInfo> ReadStoredDevices()
		{
			StoredCredentials cred;
			try
			{
				cred = Persistence.ReadCredentials("devices");
			}
			catch (Exception)
			{
				cred = new StoredCredentials { SystemId = Persistence.SystemId, CustomerId = Persistence.CustomerId };
				Persistence.StoreCredentials("devices", cred);
			}
			if (string.IsNullOrEmpty(cred.Data)) return new List<DeviceInfo>();

			try
			{
				Logger.DebugFormat("Devices: {0}", cred.Data);
				// DateParseHandling.None keeps timestamp strings as stored. Without it, ISO
				// strings would be parsed to DateTime and rewritten in another format.
				var devices = JsonConvert.DeserializeObject<DeviceInfo[]>(cred.Data, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
				return new List<DeviceInfo>(devices);
			}
			catch (Exception)
			{
				return new List<DeviceInfo>();
			}
		}

		/// <summary>
		/// The whole stored list is replaced by the given list. An entry is created first if the
		/// read fails.
		/// </summary>
		public static void SaveStoredDevices(List<DeviceInfo> devices)
		{
			StoredCredentials cred;
			try
			{
				cred = Persistence.ReadCredentials("devices");
			}
			catch (Exception)
			{
				cred = new StoredCredentials { SystemId = Persistence.SystemId, CustomerId = Persistence.CustomerId };
				Persistence.StoreCredentials("devices", cred);
			}
			cred.Data = JsonConvert.SerializeObject(devices.ToArray());
			Persistence.StoreCredentials("devices", cred);
		}
		#endregion

		#region deserialization
		/// <summary>
		/// msg must be a JSON array of device objects. Every device gets the same ts.
		/// </summary>
		public static List<DeviceInfo> DeserializeFromTimeCard(string msg, string organisation, string devicesUpdateVersion)
		{
			string ts = DateTime.UtcNow.ToString("o");
			JArray devices = JsonConvert.DeserializeObject<JArray>(msg, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
			return devices.Select(x =>
			{
				string model = x["ModelAsName"].Value<string>();
				// Only "Terminal 3" and "Terminal 3 Mini" get a firmware update target; all other
				// models get null.
				string updateFirmware = model == "Terminal 3" || model == "Terminal 3 Mini" ? devicesUpdateVersion : null;
				return new DeviceInfo
				{
					meta = new DeviceInfoMeta
					{
						org = organisation,
						systemId = Persistence.SystemId,
						customerId = Persistence.CustomerId,
						deviceId = x["Id"].Value<int>(),
						deviceType = x["DeviceType"].Value<int>(),
						deviceName = x["DeviceName"].Value<string>(),
						description = x["Description"].Value<string>(),
						model = model,
						serial = x["SerialNumber"].Value<string>(),
						port = x["Port"].Value<int>(),
						ip = x["IpAddress"].Value<string>(),
						isSetup = x["IsSetup"].Value<bool>(),
						isUsedForACC = x["IsUsedForACC"].Value<bool>(),
						updateFirmware = updateFirmware
					},

					lastOnline = x["LastOnlineTimeStamp"].Value<string>(),
					firmware = x["FirmwareVersion"].Value<string>(),
					status = x["IsActiv"].Value<string>(),
					ts = ts
				};
			}).ToList();
		}
		#endregion
	}

	public class WarningInfo
	{
		public static readonly ILog Logger = LogManager.GetLogger(typeof(WarningInfo));

		public string org;
		public string customerId;
		public string systemId;

		public string name;
		public string module;
		public string warning;
		public string key;
		public int val;

		public string ts;

		#region persistence
		/// <summary>
		/// Same storage scheme as the device list, using the "warnings" entry.
		/// </summary>
		public static List<WarningInfo> ReadStoredWarnings()
		{
			StoredCredentials cred;
			try
			{
				cred = Persistence.ReadCredentials("warnings");
			}
			catch (Exception)
			{
				cred = new StoredCredentials { SystemId = Persistence.SystemId, CustomerId = Persistence.CustomerId };
				Persistence.StoreCredentials("warnings", cred);
			}

			if (string.IsNullOrEmpty(cred.Data)) return new List<WarningInfo>();

			try
			{
				Logger.DebugFormat("Warnings: {0}", cred.Data);
				var warnings = JsonConvert.DeserializeObject<WarningInfo[]>(cred.Data, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
				return new List<WarningInfo>(warnings);
			}
			catch (Exception)
			{
				return new List<WarningInfo>();
			}
		}

		public static void SaveStoredWarnings(List<WarningInfo> warnings)
		{
			StoredCredentials cred;
			try
			{
				cred = Persistence.ReadCredentials("warnings");
			}
			catch (Exception)
			{
				cred = new StoredCredentials { SystemId = Persistence.SystemId, CustomerId = Persistence.CustomerId };
				Persistence.StoreCredentials("warnings", cred);
			}
			cred.Data = JsonConvert.SerializeObject(warnings.ToArray());
			Persistence.StoreCredentials("warnings", cred);
		}

		/// <summary>
		/// A warning matches a stored one when name, module, warning and key are equal. For "lic_"
		/// warnings with a nonzero val, magnitudes must also differ by less than 10, except
		/// "lic_expired". Example: 25 against 18 matches; 25 against 12 does not.
		/// </summary>
		public bool IsIncluded(List<WarningInfo> warnings)
		{
			return warnings.Any(x =>
			{
				bool result = x.name == name && x.module == module && x.warning == warning && x.key == key;
				if (result && val != 0 && warning.StartsWith("lic_"))
				{
					if (warning == "lic_expired") result = true;
					else result = result && Math.Abs(Math.Abs(val) - Math.Abs(x.val)) < 10;
				}
				return result;
			});
		}
		#endregion
	}
}

/*
 * Reads and writes values under HKEY_LOCAL_MACHINE for the info classes, always through the 64-bit
 * registry view, so a 32-bit process sees the same keys as a 64-bit one.
 */
using System;
using log4net;
using Microsoft.Win32;

namespace Welrodex.Tc10RemoteManagementAgent.Info
{
	public class Helpers
	{
		/// <summary>
		/// Returns defaultVal when the key or value is missing or access is denied; other
		/// exceptions propagate.
		/// </summary>
		public static object GetRegistryValue(string key, string name, object defaultVal = null)
		{
			object retVal = defaultVal;
			try
			{
				// https://msdn.microsoft.com/de-de/library/microsoft.win32.registryview%28v=vs.110%29.aspx
				using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
				{
					using (var regKey = baseKey.OpenSubKey(key))
					{
						if (regKey != null)
						{
							retVal = regKey.GetValue(name, retVal);
							regKey.Close();
						}
						if (retVal is null) retVal = defaultVal;
					}
				}
			}
			catch (System.Security.SecurityException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}

			return retVal;
		}

		/// <summary>
		/// Writes only into an existing key. A missing key or denied access is ignored, without
		/// creating anything or reporting a failure.
		/// </summary>
		public static void SetRegistryValue(string key, string name, object val)
		{
			try
			{
				// https://msdn.microsoft.com/de-de/library/microsoft.win32.registryview%28v=vs.110%29.aspx
				using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
				{
					using (var regKey = baseKey.OpenSubKey(key, true))
					{
						if (regKey != null)
						{
							regKey.SetValue(name, val);
							regKey.Close();
						}
					}
				}
			}
			catch (System.Security.SecurityException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
		}
	}
}

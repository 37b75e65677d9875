/*
 * Lists the cultures the app can show: subfolders of the base directory whose names are cultures
 * and that hold this assembly's satellite DLL, then, for a given resource base name, those with a
 * resource set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Brabenia.TimeCard
{
	public class LanguageInfo
	{
		public static IEnumerable<CultureInfo> EnumSatelliteLanguages(string baseName)
		{
			if(baseName==null)throw new ArgumentNullException(nameof(baseName));
			var resourceManager=new ResourceManager(baseName,Assembly.GetExecutingAssembly());
			// tryParents is true, so a culture lacking its own set may still pass through a parent
			// or neutral set.
			if(resourceManager.GetResourceSet(CultureInfo.InvariantCulture,true,false)!=null)yield return CultureInfo.InvariantCulture;
			foreach(var culture in EnumSatelliteLanguages())
				if(resourceManager.GetResourceSet(culture,true,false)!=null)yield return culture;
		}

		public static IEnumerable<CultureInfo> EnumSatelliteLanguages()
		{
			foreach(var path in Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory))
			{
				string langName=Path.GetFileNameWithoutExtension(path);
				if(langName.Length<2)continue;
				// Keeps names like "de" or "de-AT"; "deu" and "x" are skipped.
				if(langName.Length>2&&langName[2]!='-')continue;
				CultureInfo ci=null;
				try
				{
					ci=CultureInfo.GetCultureInfo(langName);
				}
				catch
				{
					// A folder name that is not a culture is skipped, not fatal.
					continue;
				}
				var asmName=Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location)+".resources.dll";
				if(File.Exists(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,langName),asmName)))yield return ci;
			}
		}
	}
}

/*
 * Serializable description of a component: its name, its installed Version, the CurrentVersion
 * available, a creation date, info text and a path. Installed only checks whether Version is set,
 * and UpdateExists compares the two versions. The shorter constructor uses DateTime.MinValue as
 * the creation date.
 */
using System;
using System.IO;

namespace Brabenia.TimeCard.Core.Rmi
{
	[Serializable]
	public class SystemInfo
	{
		public string Name { get; private set; }

		public Version Version { get; private set; }

		public Version CurrentVersion { get; private set; }

		public DateTime CreateDate { get; private set; }

		public string Info { get; set; }

		public string Path { get; set; }

		public bool UpdateExists
		{
			get
			{
				// Version 1.2 with CurrentVersion 1.3 gives true. Version 0.9 gives false because
				// its major number is 0, and a null on either side gives false.
				if (CurrentVersion != null && Version != null && Version.Major > 0 && Version < CurrentVersion) return true;
				else return false;
			}
		}

		public bool Installed
		{
			get
			{
				return this.Version != null;
			}
		}

		public SystemInfo(string name, Version version = null, Version current = null, string info = null, string path = null)
			: this(name, DateTime.MinValue, version, current, info, path)
		{
			
		}

		public SystemInfo(string name, DateTime createDate, Version version = null, Version current = null, string info = null, string path = null)
		{
			Name = name;
			Version = version;
			CurrentVersion = current;
			CreateDate = createDate;

			Info = info;
			Path = path;
		}

		public override string ToString()
		{
			// A missing version prints as "-".
			return String.Format("{0}, Version {1}", Name, Version == null ? "-" : Version.ToString());
		}
	}
}

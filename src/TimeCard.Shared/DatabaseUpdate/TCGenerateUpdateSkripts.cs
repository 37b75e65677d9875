/*
 * Gives the shared update-script generator this assembly and the resource-name prefix of its
 * scripts, and reads each script's version from its name. One lazily created instance is shared by
 * all callers.
 */
using System;
using System.Reflection;
using Brabenia.TimeCard.Core;

namespace Brabenia.TimeCard.DatabaseUpdate
{
    /// <summary>
    /// The database updater of TIMECARD: its update scripts are the resources
    /// "Brabenia.TimeCard.DatabaseUpdate.Scripts.[Pre|Post]Update_&lt;version&gt;.sql" of this
    /// assembly, beside "Wrapup" and "WrapLic".
    /// </summary>
    public class TCGenerateUpdateSkripts : GenerateUpdateSkripts
    {
        private static readonly object instanceLock = new object();
        private static TCGenerateUpdateSkripts instance;

        protected TCGenerateUpdateSkripts()
        {
        }

        public static TCGenerateUpdateSkripts Instance()
        {
            // The lock keeps concurrent first calls from creating two instances.
            lock (instanceLock)
            {
                return instance ?? (instance = new TCGenerateUpdateSkripts());
            }
        }

        public override string GetPartialFullname()
        {
            return "Brabenia.TimeCard.DatabaseUpdate.Scripts.";
        }

        public override Assembly GetAssembly()
        {
            return typeof(TCGenerateUpdateSkripts).Assembly;
        }

        public override string GetVersionFromFile(string file)
        {
            return UpdateScriptName.GetVersion(file);
        }
    }

    /// <summary>
    /// The version in an update script's resource name: "…Update_26.02.08.00.sql" gives
    /// "26.02.08.00".
    /// </summary>
    internal static class UpdateScriptName
    {
        public static string GetVersion(string file)
        {
            // The last "Update_" is used, so both "PreUpdate_" and "PostUpdate_" names match, in
            // any letter case.
            int start = file.LastIndexOf("Update_", StringComparison.OrdinalIgnoreCase);
            int end = file.LastIndexOf(".sql", StringComparison.OrdinalIgnoreCase);
            // A missing ".sql" gives end -1, which is below start, so it also throws.
            if (start < 0 || end < start)
                throw new FormatException("Kein Update-Skript: " + file);
            start += "Update_".Length;
            return file.Substring(start, end - start);
        }
    }
}

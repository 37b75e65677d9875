using System.Reflection;
using Brabenia.TimeCard.Core;

namespace eAU_DatabaseUpdate
{
    /// <summary>
    /// The database updater of eAU_TIMECARD: its update scripts are the resources
    /// "eAU_DatabaseUpdate.Scripts.[Pre|Post]Update_&lt;version&gt;.sql" of this assembly. The
    /// callers hand it a context of the eAU database, whose server and database it then uses.
    /// </summary>
    public class EAUGenerateUpdateSkripts : GenerateUpdateSkripts
    {
        private static readonly object instanceLock = new object();
        private static EAUGenerateUpdateSkripts instance;

        protected EAUGenerateUpdateSkripts()
        {
        }

        public static EAUGenerateUpdateSkripts Instance()
        {
            lock (instanceLock)
            {
                return instance ?? (instance = new EAUGenerateUpdateSkripts());
            }
        }

        public override string GetPartialFullname()
        {
            return "eAU_DatabaseUpdate.Scripts.";
        }

        public override Assembly GetAssembly()
        {
            return typeof(EAUGenerateUpdateSkripts).Assembly;
        }

        public override string GetVersionFromFile(string file)
        {
            return Brabenia.TimeCard.DatabaseUpdate.UpdateScriptName.GetVersion(file);
        }
    }
}

using Brabenia.TimeCard.Core;

namespace eAU_Manager
{
    /// <summary>
    /// The eAU Manager as a timeCard program: its settings (the registry), its log, and the
    /// connection to the eAU database (eAU_TIMECARD) on the SQL Server of the settings, as the agent
    /// builds it (Application.InitConnectionEAU).
    /// </summary>
    public class EAUManagerApp : Application
    {
        public static EAUManagerApp App { get; private set; }

        /// <summary>The Entity Framework connection string of the eAU database.</summary>
        public string EAUConnectionString { get; private set; }

        private EAUManagerApp() : base("eAUManager")
        {
            EAUConnectionString = InitConnectionEAU();
        }

        public static void Start()
        {
            if (App == null)
                App = new EAUManagerApp();
        }

        /// <summary>
        /// The eAU Manager calls nothing of the agent, so it opens no remoting channel.
        /// </summary>
        public override void InitRmi()
        {
        }
    }
}

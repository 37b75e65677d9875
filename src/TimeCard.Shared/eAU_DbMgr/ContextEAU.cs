using eAU_Entity.EntityFramework;

namespace eAU_DbMgr
{
    /// <summary>
    /// The data access of the eAU database (eAU_TIMECARD) over its Entity Framework model, for
    /// the eAU agent, the eAU manager, the agent's eAU response task and the installer.
    /// </summary>
    public class ContextEAU : eAU_TIMECARDEntities
    {
        /// <param name="connection">The Entity Framework connection string of the eAU model
        /// (ConnectionStringFactory.CreateEAUConnection, Application.InitConnectionEAU).</param>
        public ContextEAU(string connection)
            : base(connection)
        {
            // As the TIMECARD contexts: long imports and evaluations are not cut off.
            Database.CommandTimeout = 600;
        }

        /// <summary>
        /// Saves; the eAU database has no clients to tell of changes.
        /// </summary>
        public int SaveChangesWithoutNotify()
        {
            return SaveChanges();
        }
    }

    /// <summary>
    /// The context of the eAU agent's scheduler (its system tasks and their schedule).
    /// </summary>
    public class CtxEAUPublic : ContextEAU
    {
        public CtxEAUPublic(string connection)
            : base(connection)
        {
        }
    }
}

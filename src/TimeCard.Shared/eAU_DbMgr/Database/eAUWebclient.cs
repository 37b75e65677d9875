namespace eAU_DbMgr.Database
{
    /// <summary>
    /// The eAU manager's session object: the connection to the eAU database of the signed-in
    /// session, from which each request gets its own context.
    /// </summary>
    public class eAUWebclient
    {
        public string ConnectionString { get; private set; }

        public eAUWebclient(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// A new context of the session's eAU database; the caller disposes it.
        /// </summary>
        public ContextEAU CreateCtx()
        {
            return new ContextEAU(ConnectionString);
        }
    }
}

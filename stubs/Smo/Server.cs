// Stand-in for SMO's Microsoft.SqlServer.Management.Smo.Server (stubs/Smo): the server of a
// ServerConnection, and its error log as the server reports it through T-SQL.
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Smo
{
    public sealed class Server
    {
        public Server(ServerConnection serverConnection)
        {
            ConnectionContext = serverConnection;
        }

        public ServerConnection ConnectionContext { get; }

        /// <summary>The current error log of the server (sp_readerrorlog), oldest entry first.</summary>
        public DataTable ReadErrorLog()
        {
            using (var command = new SqlCommand("EXEC sp_readerrorlog", ConnectionContext.SqlConnectionObject))
            using (SqlDataReader reader = command.ExecuteReader())
            {
                var log = new DataTable("ErrorLog");
                log.Load(reader);
                return log;
            }
        }
    }
}

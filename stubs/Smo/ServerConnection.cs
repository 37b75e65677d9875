// Stand-in for SMO's Microsoft.SqlServer.Management.Common.ServerConnection (stubs/Smo): runs T-SQL
// scripts, split into batches at GO lines as SQL Server's tools do, and the transaction statements
// through the System.Data.SqlClient connection that it is given.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

[assembly: InternalsVisibleTo("Installer.Tests")]

namespace Microsoft.SqlServer.Management.Common
{
    public sealed class ServerConnection
    {
        // A batch separator: a line holding only GO (any case), optionally followed by a line comment.
        private static readonly Regex Go = new Regex(@"^[ \t]*GO[ \t]*(--.*)?$", RegexOptions.IgnoreCase);

        private readonly SqlConnection connection;

        public ServerConnection(SqlConnection sqlConnection)
        {
            connection = sqlConnection ?? throw new ArgumentNullException(nameof(sqlConnection));
        }

        internal SqlConnection SqlConnectionObject
        {
            get
            {
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                return connection;
            }
        }

        /// <summary>
        /// Runs the script batch by batch; the first batch that fails stops it with its SqlException.
        /// Returns the rows that the batches changed.
        /// </summary>
        public int ExecuteNonQuery(string sqlCommand)
        {
            int rows = 0;
            foreach (string batch in Batches(sqlCommand))
            {
                // No time limit: a script may create or update a whole database.
                using (var command = new SqlCommand(batch, SqlConnectionObject) { CommandTimeout = 0 })
                {
                    int changed = command.ExecuteNonQuery();
                    if (changed > 0)
                        rows += changed;
                }
            }
            return rows;
        }

        public void BeginTransaction()
        {
            ExecuteNonQuery("BEGIN TRANSACTION");
        }

        public void CommitTransaction()
        {
            ExecuteNonQuery("COMMIT TRANSACTION");
        }

        /// <summary>Rolls back the open transaction; without one (a failure before BeginTransaction) there is nothing to do.</summary>
        public void RollBackTransaction()
        {
            ExecuteNonQuery("IF @@TRANCOUNT > 0 ROLLBACK TRANSACTION");
        }

        /// <summary>
        /// The script's batches: the text between GO lines, without the blank ones. A GO line inside a
        /// string literal, a quoted or bracketed name or a block comment (which T-SQL nests) is text.
        /// </summary>
        internal static List<string> Batches(string script)
        {
            var batches = new List<string>();
            var batch = new StringBuilder();
            int comment = 0;   // depth of /* */
            char quote = '\0'; // ' " or ] while inside a literal or name
            foreach (string line in (script ?? "").Split('\n'))
            {
                if (comment == 0 && quote == '\0' && Go.IsMatch(line.TrimEnd('\r')))
                {
                    Add(batches, batch);
                    continue;
                }
                for (int i = 0; i < line.Length; i++)
                {
                    char c = line[i];
                    char next = i + 1 < line.Length ? line[i + 1] : '\0';
                    if (quote != '\0')
                    {
                        if (c == quote)
                        {
                            if (next == quote)
                                i++;
                            else
                                quote = '\0';
                        }
                    }
                    else if (comment > 0)
                    {
                        if (c == '*' && next == '/') { comment--; i++; }
                        else if (c == '/' && next == '*') { comment++; i++; }
                    }
                    else if (c == '-' && next == '-')
                        break;
                    else if (c == '/' && next == '*') { comment++; i++; }
                    else if (c == '\'' || c == '"')
                        quote = c;
                    else if (c == '[')
                        quote = ']';
                }
                batch.Append(line).Append('\n');
            }
            Add(batches, batch);
            return batches;
        }

        private static void Add(List<string> batches, StringBuilder batch)
        {
            string text = batch.ToString().TrimEnd('\n', '\r');
            if (!string.IsNullOrWhiteSpace(text))
                batches.Add(text);
            batch.Clear();
        }
    }
}

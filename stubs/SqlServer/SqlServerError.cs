// Stand-in for SQL Server (stubs/SqlServer): an error as SQL Server reports it (ERROR token: number,
// severity class, state, text), and the SQL Server numbers for PostgreSQL's SQLSTATE codes.
using System;
using Npgsql;

namespace SqlServerStandIn
{
    sealed class SqlServerError : Exception
    {
        public readonly int Number;
        public readonly byte Class;
        public byte State = 1;
        public string Procedure = "";
        public int LineNumber = 1;
        /// <summary>SQL Server ends the batch (and rolls the transaction back) after this error.</summary>
        public bool AbortsBatch;
        public bool AbortsTransaction;

        public SqlServerError(int number, byte cls, string message) : base(message)
        {
            Number = number;
            Class = cls;
        }

        public static SqlServerError NotSupported(string what) =>
            new SqlServerError(40517, 16, what + " is not supported by the SQL Server stand-in.") { AbortsBatch = true };

        public static SqlServerError Syntax(string near) =>
            new SqlServerError(102, 15, $"Incorrect syntax near '{near}'.") { AbortsBatch = true };

        /// <summary>Maps a PostgreSQL error to the SQL Server error that the same fault raises there.</summary>
        public static SqlServerError FromPostgres(PostgresException e)
        {
            string msg = e.MessageText;
            switch (e.SqlState)
            {
                case "23505":
                    // SQL Server raises 2627 with "PRIMARY KEY" or "UNIQUE KEY" in the text, and
                    // 2601 for a unique index that is not a constraint; this stub gives 2627 with
                    // "UNIQUE KEY" for every unique violation.
                    return new SqlServerError(2627, 14, $"Violation of UNIQUE KEY constraint '{e.ConstraintName}'. Cannot insert duplicate key in object '{Obj(e)}'. {e.Detail}".TrimEnd());
                case "23503":
                    return new SqlServerError(547, 16, $"The statement conflicted with the FOREIGN KEY constraint \"{e.ConstraintName}\". The conflict occurred in table \"{Obj(e)}\". {e.Detail}".TrimEnd());
                case "23514":
                    return new SqlServerError(547, 16, $"The statement conflicted with the CHECK constraint \"{e.ConstraintName}\". The conflict occurred in table \"{Obj(e)}\".");
                case "23502":
                    return new SqlServerError(515, 16, $"Cannot insert the value NULL into column '{e.ColumnName}', table '{Obj(e)}'; column does not allow nulls. INSERT fails.");
                case "40P01":
                    // SQL Server puts the session's process number inside the parentheses
                    // ("Process ID 52"), while this stub leaves it out.
                    return new SqlServerError(1205, 13, "Transaction (Process ID) was deadlocked on lock resources with another process and has been chosen as the deadlock victim. Rerun the transaction.") { AbortsBatch = true, AbortsTransaction = true };
                case "40001":
                    return new SqlServerError(1205, 13, "Transaction was chosen as the deadlock victim (" + msg + "). Rerun the transaction.") { AbortsBatch = true, AbortsTransaction = true };
                case "55P03":
                    return new SqlServerError(1222, 16, "Lock request time out period exceeded.");
                case "42P01":
                    return new SqlServerError(208, 16, $"Invalid object name '{Quoted(msg)}'.");
                case "42703":
                    return new SqlServerError(207, 16, $"Invalid column name '{Quoted(msg)}'.");
                case "42883":
                    return new SqlServerError(4121, 16, msg);
                case "42601":
                    return new SqlServerError(102, 15, msg) { AbortsBatch = true };
                case "42501":
                    return new SqlServerError(229, 14, "The permission was denied: " + msg);
                case "22012":
                    return new SqlServerError(8134, 16, "Divide by zero error encountered.");
                case "22003":
                    return new SqlServerError(8115, 16, "Arithmetic overflow error: " + msg);
                case "22001":
                    return new SqlServerError(8152, 16, "String or binary data would be truncated.");
                case "22P02":
                    return new SqlServerError(245, 16, "Conversion failed: " + msg);
                case "22007":
                case "22008":
                    return new SqlServerError(241, 16, "Conversion failed when converting date and/or time from character string: " + msg);
                case "57P01":
                case "57P02":
                    // the backend was ended (ALTER DATABASE ... WITH ROLLBACK IMMEDIATE): the session is killed
                    return new SqlServerError(596, 21, "Cannot continue the execution because the session is in the kill state.") { AbortsBatch = true };
                case "57014":
                    return new SqlServerError(3617, 25, "The query was cancelled.");
                case "P0001":
                    return new SqlServerError(50000, 16, msg);
                default:
                    return new SqlServerError(50000, 16, msg + " (PostgreSQL " + e.SqlState + ")");
            }
        }

        static string Obj(PostgresException e) => string.IsNullOrEmpty(e.SchemaName) ? e.TableName : e.SchemaName + "." + e.TableName;

        static string Quoted(string msg)
        {
            int a = msg.IndexOf('"'), b = a < 0 ? -1 : msg.IndexOf('"', a + 1);
            return a >= 0 && b > a ? msg.Substring(a + 1, b - a - 1) : msg;
        }
    }
}

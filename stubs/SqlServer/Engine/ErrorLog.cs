// Stand-in for SQL Server (stubs/SqlServer): the server's error log, as sp_readerrorlog answers it (LogDate,
// ProcessInfo, Text; oldest entry first): the server's start, then each error sent to a client (its number,
// severity and state, then its text, as SQL Server writes an error into its log; ProcessInfo spid<n>, or
// Logon for a refused login). It is kept in memory while the server runs.
using System;
using System.Collections.Generic;

namespace SqlServerStandIn.Engine
{
    sealed class ErrorLog
    {
        readonly List<(DateTime LogDate, string ProcessInfo, string Text)> _entries = new List<(DateTime, string, string)>();

        public void Add(string processInfo, string text)
        {
            lock (_entries) _entries.Add((DateTime.Now, processInfo, text));
        }

        public void Error(string processInfo, SqlServerError e)
        {
            lock (_entries)
            {
                Add(processInfo, $"Error: {e.Number}, Severity: {e.Class}, State: {e.State}.");
                Add(processInfo, e.Message);
            }
        }

        public List<(DateTime LogDate, string ProcessInfo, string Text)> Entries()
        {
            lock (_entries) return new List<(DateTime, string, string)>(_entries);
        }
    }
}

using System;
using System.Diagnostics;

namespace TcCore.Eventloglog
{
    /// <summary>
    /// Writes to the Windows event log (under Mono, the event log that MONO_EVENTLOG_TYPE names).
    /// The scheduler calls it when the IntegrationTest setting exists, so a test run can see that
    /// the agent's scheduler came up.
    /// </summary>
    public static class Eventlog
    {
        /// <summary>The event source of timeCard's entries, in the Application log.</summary>
        public const string Source = "timeCard";
        public const string LogName = "Application";

        /// <summary>
        /// Writes the message as an error entry of the source "timeCard", creating the source
        /// first where it does not exist yet.
        /// </summary>
        public static void WriteErrorToEventlog(string message)
        {
            if (!EventLog.SourceExists(Source))
                EventLog.CreateEventSource(Source, LogName);
            EventLog.WriteEntry(Source, message, EventLogEntryType.Error);
        }
    }
}

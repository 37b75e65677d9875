/*
 * Entity for one log entry that stores level, call site, type, message, stack trace, inner
 * exception and extra information as strings, along with the time it was logged.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblLOG
    {
        public int Id { get; set; }

        public string Level { get; set; }

        public string CallSite { get; set; }

        public string Type { get; set; }

        public string Message { get; set; }

        public string StackTrace { get; set; }

        public string InnerException { get; set; }

        public string AdditionalInfo { get; set; }

        public DateTime LoggedOnDate { get; set; }
    }
}

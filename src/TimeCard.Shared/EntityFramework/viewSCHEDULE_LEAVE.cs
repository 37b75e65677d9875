/*
 * A plain data shape for a schedule entry holding a Leave amount as a double and two integer
 * codes. It also has a task code, profile reference, creation time and validity range.
 */
using System;

using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class viewSCHEDULE_LEAVE
    {
        public int Id { get; set; }

        public int refTRecProfile { get; set; }

        public DateTime Created { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }

        public int eScheduleTask { get; set; }
        public double Leave { get; set; }
        public int eType { get; set; }
        public int eFirstAt { get; set; }
    }
}

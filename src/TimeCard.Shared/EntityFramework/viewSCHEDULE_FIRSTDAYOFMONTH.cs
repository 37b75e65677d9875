/*
 * A plain data shape for a schedule entry with a task code, profile reference, creation time,
 * validity range and one integer Value.
 */
using System;

using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class viewSCHEDULE_FIRSTDAYOFMONTH
    {
        public int Id { get; set; }

        public int refTRecProfile { get; set; }

        public DateTime Created { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }

        public int eScheduleTask { get; set; }
        public int Value { get; set; }
    }
}

/*
 * A plain data shape for a schedule entry that references a holiday profile. It holds the entry's
 * caption, task code, creation time and validity range.
 */
using System;

using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class viewSCHEDULE_HOLIDAY
    {
        public int Id { get; set; }

        public int refTRecProfile { get; set; }

        public DateTime Created { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }

        public int eScheduleTask { get; set; }
        public int refHolidayProfile { get; set; }
        public string Caption { get; set; }
    }
}

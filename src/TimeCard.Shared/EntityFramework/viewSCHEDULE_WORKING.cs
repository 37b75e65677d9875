/*
 * A plain data shape linking a schedule entry to a working profile by id. It has a caption, an
 * integer BeginAddHours, a task code, creation time and validity range.
 */
using System;

using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class viewSCHEDULE_WORKING
    {
        public int Id { get; set; }

        public int refTRecProfile { get; set; }

        public DateTime Created { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }

        public int eScheduleTask { get; set; }
        public int refWorkingProfile { get; set; }
        public string Caption { get; set; }
        public int BeginAddHours { get; set; }
    }
}

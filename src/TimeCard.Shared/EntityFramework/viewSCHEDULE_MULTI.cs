/*
 * A plain data shape holding a schedule entry's refScheduleMulti reference, together with its task
 * code, profile reference, creation time and validity range.
 */
using System;

using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class viewSCHEDULE_MULTI
    {
        public int Id { get; set; }

        public int refTRecProfile { get; set; }

        public DateTime Created { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }

        public int eScheduleTask { get; set; }
        public int refScheduleMulti { get; set; }
    }
}

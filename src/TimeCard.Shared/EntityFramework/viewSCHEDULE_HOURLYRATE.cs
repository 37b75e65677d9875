/*
 * A plain data shape for a schedule entry carrying a decimal Value for a project. It has an
 * optional work-operation reference, a caption, a profile reference and a validity range.
 */
using System;

using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class viewSCHEDULE_HOURLYRATE
    {
        public int id_schedule_mult { get; set; }
        public int eScheduleTask   { get; set; }
        public int refTRecProfile { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }

        public int Id { get; set; }
        public int refScheduleMulti { get; set; }
        public int refProject { get; set; }
        /// <summary>
        /// Nullable, unlike refProject, so a row may name no work operation.
        /// </summary>
        public int? refWorkOperations { get; set; }

        public decimal Value { get; set; }

        public string Caption { get; set; }
    }
}

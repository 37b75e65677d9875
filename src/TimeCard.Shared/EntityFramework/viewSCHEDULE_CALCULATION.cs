/*
 * A plain data shape with one settable property per column. It carries a schedule entry's task
 * code, profile reference, validity range, link and calculation references, a show flag and a
 * caption.
 */
using System;

using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class viewSCHEDULE_CALCULATION
    {
        public int Id { get; set; }

        public int eScheduleTask { get; set; }

        public int refTRecProfile { get; set; }

        public DateTime Created { get; set; }
        public DateTime ValidFrom { get; set; }
        /// <summary>
        /// Nullable, unlike ValidFrom, so a row can carry no end of validity.
        /// </summary>
        public DateTime? ValidTo { get; set; }

        public int LinkId { get; set; }
        public int refCalculation { get; set; }
        public int refScheduleMulti { get; set; }
        public bool Show { get; set; }

        public string Caption { get; set; }
    }
}

/*
 * A plain data shape for one calculation definition. It holds type codes, a name, a change time, a
 * period type, optional limits and threshold, subtraction flags, an order number, state flags, an
 * optional script and a surcharge reference.
 */
using System;

using Newtonsoft.Json;

using NLog;

namespace Brabenia.TimeCard.EntityFramework
{
    public class viewSURCHARGE_CALCULATION
    {
        public int Id { get; set; }

        public int eType { get; set; }

        public int eTargetType { get; set; }

        public string Name { get; set; }

        public DateTime LastChange { get; set; }

        public int ePeriodType { get; set; }

        /// <summary>
        /// LimitMin, LimitMax and Threshold are each nullable, so any of them may be absent
        /// independently.
        /// </summary>
        public int? LimitMin { get; set; }

        public int? LimitMax { get; set; }

        public int? Threshold { get; set; }

        public bool SubtractIfLess { get; set; }

        public bool SubtractIfMore { get; set; }

        public bool SystemAccount { get; set; }

        public int OrderNo { get; set; }

        public bool Active { get; set; }

        public bool Deleted { get; set; }

        public bool UseScript { get; set; }

        /// <summary>
        /// Script and UseScript are separate columns, and this type does nothing to tie them
        /// together.
        /// </summary>
        public string Script { get; set; }

        public bool SubtractIfEqual { get; set; }

        public bool DynamicLimitMax { get; set; }

        public bool DefaultMonthOverview { get; set; }

        public bool Hidden { get; set; }

        public int refSurcharge { get; set; }
    }
}

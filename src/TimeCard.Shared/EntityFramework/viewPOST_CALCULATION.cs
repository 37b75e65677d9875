/*
 * Holds one calculation definition: type, target, period and limit settings, subtract flags,
 * ordering, status flags, an optional script, and an input reference with factor and percent
 * settings, all as plain auto-properties.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewPOST_CALCULATION
        {
            public int Id { get; set; }
            public int eType { get; set; }
            public int eTargetType { get; set; }
            public string Name { get; set; }
            public System.DateTime LastChange { get; set; }
            public int ePeriodType { get; set; }
            /// <summary>
            /// LimitMin, LimitMax and Threshold are nullable ints, and nothing here checks that
            /// LimitMin is not above LimitMax.
            /// </summary>
            public Nullable<int> LimitMin { get; set; }
            public Nullable<int> LimitMax { get; set; }
            public Nullable<int> Threshold { get; set; }
            public bool SubtractIfLess { get; set; }
            public bool SubtractIfMore { get; set; }
            public bool SystemAccount { get; set; }
            /// <summary>
            /// OrderNo is a plain int; nothing here keeps it unique across rows.
            /// </summary>
            public int OrderNo { get; set; }
            public bool Active { get; set; }
            public bool Deleted { get; set; }
            /// <summary>
            /// UseScript and Script are independent, so Script may be null even when UseScript is
            /// true.
            /// </summary>
            public bool UseScript { get; set; }
            public string Script { get; set; }
            public bool SubtractIfEqual { get; set; }
            public bool DynamicLimitMax { get; set; }
            public bool DefaultMonthOverview { get; set; }
            public bool Hidden { get; set; }
            public int refInputCalculation { get; set; }
            public int ePeriodValueType { get; set; }
            /// <summary>
            /// Factor is a single-precision float and Percent a separate flag; no value is computed
            /// from them here.
            /// </summary>
            public float Factor { get; set; }
            public bool Percent { get; set; }
        }
    
}

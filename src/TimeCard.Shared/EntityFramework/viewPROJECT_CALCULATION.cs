/*
 * Holds a calculation definition with the same first columns as viewPOST_CALCULATION, from Id
 * through Hidden, followed by a project reference, an optional work-operation reference and a
 * target value.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewPROJECT_CALCULATION
        {
            public int Id { get; set; }
            public int eType { get; set; }
            public int eTargetType { get; set; }
            public string Name { get; set; }
            public System.DateTime LastChange { get; set; }
            public int ePeriodType { get; set; }
            /// <summary>
            /// LimitMin, LimitMax and Threshold are nullable, and nothing checks their relative
            /// order.
            /// </summary>
            public Nullable<int> LimitMin { get; set; }
            public Nullable<int> LimitMax { get; set; }
            public Nullable<int> Threshold { get; set; }
            public bool SubtractIfLess { get; set; }
            public bool SubtractIfMore { get; set; }
            public bool SystemAccount { get; set; }
            public int OrderNo { get; set; }
            public bool Active { get; set; }
            public bool Deleted { get; set; }
            /// <summary>
            /// UseScript and Script are set independently; Script may be null when UseScript is
            /// true.
            /// </summary>
            public bool UseScript { get; set; }
            public string Script { get; set; }
            public bool SubtractIfEqual { get; set; }
            public bool DynamicLimitMax { get; set; }
            public bool DefaultMonthOverview { get; set; }
            public bool Hidden { get; set; }
            public int refProject { get; set; }
            /// <summary>
            /// refWorkOperation is nullable while refProject is not.
            /// </summary>
            public Nullable<int> refWorkOperation { get; set; }
            /// <summary>
            /// TargetValue is a non-nullable float, defaulting to 0, with about seven significant
            /// digits.
            /// </summary>
            public float TargetValue { get; set; }
        }
    
}

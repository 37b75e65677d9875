/*
 * Holds one calculation definition as plain get/set properties. Limits and Threshold are nullable
 * ints, and TargetValue is a required float. The class only carries data: flags such as UseScript
 * and the Subtract options are stored, not acted on.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class viewABSENCE_CALCULATION {
        public int Id { get; set; }
        public int eType { get; set; }
        public int eTargetType { get; set; }
        public string Name { get; set; }
        public System.DateTime LastChange { get; set; }
        public int ePeriodType { get; set; }
        /// <summary>
        /// LimitMin, LimitMax and Threshold may each be null independently, and nothing checks that
        /// LimitMin is at or below LimitMax.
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
        public bool UseScript { get; set; }
        /// <summary>
        /// Script is a plain string stored alongside UseScript, and nothing here ties the flag to
        /// whether Script is set.
        /// </summary>
        public string Script { get; set; }
        public bool SubtractIfEqual { get; set; }
        public bool DynamicLimitMax { get; set; }
        public bool DefaultMonthOverview { get; set; }
        public bool Hidden { get; set; }
        public int refAbsence { get; set; }
        public int eOutputFormat { get; set; }
        /// <summary>
        /// TargetValue is single precision, so it keeps only about seven significant digits.
        /// </summary>
        public float TargetValue { get; set; }
    }
}

/*
 * Holds one working profile row in which every property is Nullable, so a row can be entirely
 * empty. Compared with uspGetWorkingProfileFor_Result, ExcludeMin is optional here and Rounding is
 * int rather than short.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetRDWorkingProfiles_Result {
        public Nullable<System.DateTime> validOn { get; set; }
        public Nullable<int> workingprofileId { get; set; }
        public Nullable<System.TimeSpan> ExcludeMin { get; set; }
        public Nullable<System.TimeSpan> ExcludeMax { get; set; }
        public Nullable<int> BeginAddHours { get; set; }
        public Nullable<int> eTargetType { get; set; }
        /// <summary>
        /// Moving Rounding into a short? field needs an explicit cast, which wraps silently for
        /// values outside -32768 to 32767 when unchecked.
        /// </summary>
        public Nullable<int> Rounding { get; set; }
        public Nullable<int> targettime { get; set; }
        public Nullable<bool> isdayoff { get; set; }
        public Nullable<bool> crossover { get; set; }
        /// <summary>
        /// evalFrom/evalTo and permFrom/permTo are TimeSpan pairs; nothing here requires the From
        /// value to be at or below the To value.
        /// </summary>
        public Nullable<System.TimeSpan> evalFrom { get; set; }
        public Nullable<System.TimeSpan> evalTo { get; set; }
        public Nullable<System.TimeSpan> permFrom { get; set; }
        public Nullable<System.TimeSpan> permTo { get; set; }
        public Nullable<int> workingdayid { get; set; }
    }
}

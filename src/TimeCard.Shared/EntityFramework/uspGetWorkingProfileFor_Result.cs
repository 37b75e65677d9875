/*
 * Holds one working profile record as plain get/set properties. Unlike
 * uspGetRDWorkingProfiles_Result, most fields here are required and Rounding is a short.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetWorkingProfileFor_Result {
        public int Id { get; set; }
        public string Token { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int eTargetType { get; set; }
        /// <summary>
        /// ExcludeMin is required while ExcludeMax is nullable, so only the upper bound can be
        /// missing.
        /// </summary>
        public System.TimeSpan ExcludeMin { get; set; }
        public Nullable<System.TimeSpan> ExcludeMax { get; set; }
        public Nullable<short> Rounding { get; set; }
        public Nullable<int> SortNumber { get; set; }
        public Nullable<int> RGB { get; set; }
        /// <summary>
        /// FirstDayOfWeek is a short, and nothing in this class limits its range.
        /// </summary>
        public short FirstDayOfWeek { get; set; }
        public int BeginAddHours { get; set; }
        public bool CrossOver { get; set; }
        public bool Active { get; set; }
        public bool Deleted { get; set; }
        public bool AllowedCorrApp { get; set; }
        public bool DisableStopTime { get; set; }
    }
}

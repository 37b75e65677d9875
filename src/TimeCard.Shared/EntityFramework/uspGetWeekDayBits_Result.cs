/*
 * Holds seven nullable bools, one per weekday. Each has three states, so null needs handling apart
 * from false.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetWeekDayBits_Result {
        /// <summary>
        /// The properties are read by name, so turning a System.DayOfWeek value, where Sunday is 0,
        /// into a flag needs an explicit switch or lookup.
        /// </summary>
        public Nullable<bool> Sunday { get; set; }
        public Nullable<bool> Monday { get; set; }
        public Nullable<bool> Tuesday { get; set; }
        public Nullable<bool> Wednesday { get; set; }
        public Nullable<bool> Thursday { get; set; }
        public Nullable<bool> Friday { get; set; }
        public Nullable<bool> Saturday { get; set; }
    }
}

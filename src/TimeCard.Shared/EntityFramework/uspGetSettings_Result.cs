/*
 * Holds one setting as a Key paired with several typed value slots, any of which may be null. The
 * reader picks the slot that fits the key.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetSettings_Result {
        public int Id { get; set; }
        public string Key { get; set; }
        public string StringValue { get; set; }
        public Nullable<int> IntValue { get; set; }
        /// <summary>
        /// FloatValue is a single-precision float, so integers above 16777216 lose precision;
        /// 16777217 is stored as 16777216.
        /// </summary>
        public Nullable<float> FloatValue { get; set; }
        public Nullable<System.DateTime> DateValue { get; set; }
        public Nullable<System.DateTime> TimestampValue { get; set; }
        public Nullable<bool> BooleanValue { get; set; }
    }
}

/*
 * Stores one setting under Key, with one nullable column per value type; which column holds the
 * value is decided by the code that reads and writes that key.
 */
namespace eAU_Entity.EntityFramework
{
    using System;
    
    public class tblCONFIGURATION
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string StringValue { get; set; }
        public Nullable<int> IntValue { get; set; }
        public Nullable<float> FloatValue { get; set; }
        public Nullable<System.DateTime> DateValue { get; set; }
        public Nullable<System.DateTime> TimestampValue { get; set; }
        public Nullable<bool> BooleanValue { get; set; }
    }
}

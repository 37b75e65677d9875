/*
 * Holds one typed filter condition with slots for two ints, two dates, a bool and a string. The
 * ints and dates are nullable but BoolValue is not, so it reads false when unset.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public partial class tblFILTER_ATTRIBUTE
    {
        public int Id { get; set; }
        public int refFilter { get; set; }
        public int eType { get; set; }
        public Nullable<int> IntValue1 { get; set; }
        public Nullable<int> IntValue2 { get; set; }
        public Nullable<System.DateTime> DateValue1 { get; set; }
        public Nullable<System.DateTime> DateValue2 { get; set; }
        public bool BoolValue { get; set; }
        public string StringValue { get; set; }
    
        public virtual tblFILTER tblFILTER { get; set; }
    }
}

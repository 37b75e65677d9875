/*
 * Key–value state entity with no Id property: only the KeyValue string and nullable columns for
 * string, bool, date, long and XML text.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblSYSTEM_STATE
    {
        public string KeyValue { get; set; }
        public string StringValue { get; set; }
        public Nullable<bool> BoolValue { get; set; }
        public Nullable<System.DateTime> DateValue { get; set; }
        public Nullable<long> LongValue { get; set; }
        public string XMLValue { get; set; }
    }
}

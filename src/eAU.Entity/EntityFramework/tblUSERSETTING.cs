/*
 * Keyed setting for the person in refPerson, with one value column per data kind; these columns
 * can be null, so kinds that are not in use stay empty.
 */
using System;

namespace eAU_Entity.EntityFramework
{
    public class tblUSERSETTING
    {
        public int Id { get; set; }
        public int refPerson { get; set; }
        public string SettingsKey { get; set; }
        public string StringValue { get; set; }
        public Nullable<int> IntValue { get; set; }
        public Nullable<float> FloatValue { get; set; }
        public Nullable<System.DateTime> DateValue { get; set; }
        public Nullable<bool> BooleanValue { get; set; }
    }
}

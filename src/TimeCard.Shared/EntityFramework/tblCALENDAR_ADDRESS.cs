/*
 * Holds one calendar address string owned by a person or a group. Both keys and the type are
 * nullable, so an address may point to either owner, or to neither.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public partial class tblCALENDAR_ADDRESS
    {
        public int Id { get; set; }
        public Nullable<int> refPerson { get; set; }
        public Nullable<int> refGroup { get; set; }
        public string CalendarAddress { get; set; }
        public Nullable<int> eCalendarAddressType { get; set; }
    
        public virtual tblGROUP tblGROUP { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
    }
}

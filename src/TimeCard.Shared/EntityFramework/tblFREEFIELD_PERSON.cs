/*
 * Stores one free field's string value for one person, keyed by refFreeField and refPerson with a
 * navigation property for each.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class tblFREEFIELD_PERSON
    {
        public int Id { get; set; }
        public int refFreeField { get; set; }
        public int refPerson { get; set; }
        public string Value { get; set; }
    
        public virtual tblFREE_FIELD tblFREE_FIELD { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
    }
}

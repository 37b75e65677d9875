/*
 * Stores one free field's string value for one project, keyed by refFreeField and refProject with
 * a navigation property for each.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class tblFREEFIELD_PROJECT
    {
        public int Id { get; set; }
        public int refFreeField { get; set; }
        public int refProject { get; set; }
        public string Value { get; set; }
    
        public virtual tblFREE_FIELD tblFREE_FIELD { get; set; }
        public virtual tblPROJECT tblPROJECT { get; set; }
    }
}

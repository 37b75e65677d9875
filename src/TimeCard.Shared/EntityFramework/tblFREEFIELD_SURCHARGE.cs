/*
 * Stores one free field's string value for one surcharge, keyed by refFreeField and refSurcharge
 * with a navigation property for each.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class tblFREEFIELD_SURCHARGE
    {
        public int Id { get; set; }
        public int refFreeField { get; set; }
        public int refSurcharge { get; set; }
        public string Value { get; set; }
    
        public virtual tblFREE_FIELD tblFREE_FIELD { get; set; }
        public virtual tblSURCHARGE tblSURCHARGE { get; set; }
    }
}

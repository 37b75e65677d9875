/*
 * Stores one free field's string value for one absence, pairing each int key with its navigation
 * property.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class tblFREEFIELD_ABSENCE
    {
        public int Id { get; set; }
        public int refFreeField { get; set; }
        public int refAbsence { get; set; }
        public string Value { get; set; }
    
        public virtual tblABSENCE tblABSENCE { get; set; }
        public virtual tblFREE_FIELD tblFREE_FIELD { get; set; }
    }
}

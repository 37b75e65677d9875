/*
 * Stores one free field's string value with no owner key, unlike the per-record free field
 * classes.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class tblFREEFIELD_INSTALLATION
    {
        public int Id { get; set; }
        public int refFreeField { get; set; }
        public string Value { get; set; }
    
        public virtual tblFREE_FIELD tblFREE_FIELD { get; set; }
    }
}

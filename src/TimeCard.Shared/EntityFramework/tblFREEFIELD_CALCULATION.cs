/*
 * Stores one free field's string value for one calculation; each of the two int keys pairs with a
 * navigation property.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class tblFREEFIELD_CALCULATION
    {
        public int Id { get; set; }
        public int refFreeField { get; set; }
        public int refCalculation { get; set; }
        public string Value { get; set; }
    
        public virtual tblCALCULATION tblCALCULATION { get; set; }
        public virtual tblFREE_FIELD tblFREE_FIELD { get; set; }
    }
}

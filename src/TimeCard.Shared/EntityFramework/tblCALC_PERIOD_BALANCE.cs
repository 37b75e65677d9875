/*
 * Holds one dated float value for a person and a calculation within an account period. Each int
 * key is paired with a navigation property to the record it points to.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public partial class tblCALC_PERIOD_BALANCE
    {
        public int Id { get; set; }
        public int refCalcAccPeriod { get; set; }
        public int refPerson { get; set; }
        public int refCalculation { get; set; }
        public System.DateTime BalanceDate { get; set; }
        public float Value { get; set; }
        public bool AddToTotal { get; set; }
    
        public virtual tblCALC_ACC_PERIOD tblCALC_ACC_PERIOD { get; set; }
        public virtual tblCALCULATION tblCALCULATION { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
    }
}

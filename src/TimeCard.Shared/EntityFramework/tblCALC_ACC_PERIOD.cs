/*
 * Holds one calculated period of an account: its date range, several float totals, when it was
 * computed, and the balances recorded against it, which start as an empty set.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
    public partial class tblCALC_ACC_PERIOD
    {
        public tblCALC_ACC_PERIOD()
        {
            this.tblCALC_PERIOD_BALANCE = new HashSet<tblCALC_PERIOD_BALANCE>();
        }
    
        public int Id { get; set; }
        public int refCalcAccount { get; set; }
        /// <summary>
        /// RangeMin and RangeMax are plain DateTime values, and nothing here checks that RangeMin
        /// is not after RangeMax.
        /// </summary>
        public System.DateTime RangeMin { get; set; }
        public System.DateTime RangeMax { get; set; }
        /// <summary>
        /// A float keeps about seven significant digits, so 16777217 is stored as 16777216.
        /// </summary>
        public float StartValue { get; set; }
        public float TargetValue { get; set; }
        public float TotalValue { get; set; }
        public System.DateTime CalcDate { get; set; }
        public float CalcValue { get; set; }
        public float BeforeLimitValue { get; set; }
        public float CalcThreshold { get; set; }
        public System.DateTime Created { get; set; }
    
        public virtual tblCALC_ACCOUNT tblCALC_ACCOUNT { get; set; }
        public virtual ICollection<tblCALC_PERIOD_BALANCE> tblCALC_PERIOD_BALANCE { get; set; }
    }
}

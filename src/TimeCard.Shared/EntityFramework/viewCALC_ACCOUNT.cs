/*
 * Holds one calculation account row. Ids, refPerson and CalculateDate are required, and every
 * numeric value is a nullable float.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class viewCALC_ACCOUNT {
        public int Id { get; set; }
        public int refCalculation { get; set; }
        public int refPerson { get; set; }
        public System.DateTime CalculateDate { get; set; }
        public Nullable<int> refPeriod { get; set; }
        public Nullable<System.DateTime> RangeMin { get; set; }
        public Nullable<System.DateTime> RangeMax { get; set; }
        /// <summary>
        /// The float values are single precision, so large totals lose exactness; 16777217 is
        /// stored as 16777216.
        /// </summary>
        public Nullable<float> StartValue { get; set; }
        public Nullable<float> TotalValue { get; set; }
        public Nullable<float> CalcValue { get; set; }
        public Nullable<float> BeforeLimitValue { get; set; }
        /// <summary>
        /// CalcThreshold and BeforeLimitValue may be null independently of the other values.
        /// </summary>
        public Nullable<float> CalcThreshold { get; set; }
    }
}

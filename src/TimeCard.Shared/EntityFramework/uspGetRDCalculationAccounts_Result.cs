/*
 * Holds one calculation validity row. Id and refCalculation are required ints, while all three
 * dates are nullable.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetRDCalculationAccounts_Result {
        /// <summary>
        /// validOn stands apart from the validfrom/validTo pair, and nothing in this class checks
        /// it against them.
        /// </summary>
        public Nullable<System.DateTime> validOn { get; set; }
        public int Id { get; set; }
        public int refCalculation { get; set; }
        public Nullable<System.DateTime> validfrom { get; set; }
        public Nullable<System.DateTime> validTo { get; set; }
    }
}

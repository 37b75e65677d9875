/*
 * Holds one row from EntitiesModel.fctGetAllCalcAccountWithUsed: a calcId with a nullable
 * validFrom and validTo range.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public class fctGetAllCalcAccountWithUsed_Result
    {
        public Nullable<int> calcId { get; set; }
        public Nullable<System.DateTime> validFrom { get; set; }
        public Nullable<System.DateTime> validTo { get; set; }
    }
}

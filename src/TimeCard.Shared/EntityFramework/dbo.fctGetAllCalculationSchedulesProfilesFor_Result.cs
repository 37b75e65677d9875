/*
 * Holds one row from EntitiesModel.fctGetAllCalculationSchedulesProfilesFor: a calcScheduleId with
 * its validFrom and validTo, all nullable.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public class fctGetAllCalculationSchedulesProfilesFor_Result
    {
        public Nullable<int> calcScheduleId { get; set; }
        public Nullable<System.DateTime> validFrom { get; set; }
        public Nullable<System.DateTime> validTo { get; set; }
    }
}

/*
 * Holds one row from EntitiesModel.fctGetAllHolidays: the validOn date, a percent value, and
 * holidayProfileId and holidayId, all nullable.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public class fctGetAllHolidays_Result
    {
        public Nullable<System.DateTime> validOn { get; set; }
        public Nullable<int> percent { get; set; }
        public Nullable<int> holidayProfileId { get; set; }
        public Nullable<int> holidayId { get; set; }
    }
}

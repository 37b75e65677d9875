/*
 * Entity row for a surcharge on a daily balance: duration in seconds, a calc account, a
 * CalendarDate, a StartSurcharge time and an optional holiday.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblDAILY_SURCHARGES
    {
        public int Id { get; set; }
        public int refDailyBalance { get; set; }
        public int refSurcharge { get; set; }
        /// <summary>
        /// Nullable, so a row need not refer to any holiday.
        /// </summary>
        public int? refHoliday { get; set; }
        public int DurationInSec { get; set; }
        public int refCalcAccount { get; set; }
        public System.DateTime CalendarDate { get; set; }
        public System.DateTime StartSurcharge { get; set; }

        public virtual tblDAILY_BALANCE tblDAILY_BALANCE { get; set; }
        public virtual tblHOLIDAY tblHOLIDAY { get; set; }
        public virtual tblSURCHARGE tblSURCHARGE { get; set; }
    }
}

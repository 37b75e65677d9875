/*
 * Plain result classes with no logic; every value-type property is nullable, so any column can
 * come back empty and readers must check HasValue.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// TimeSpan values (excludeMin, ExcludeMax, targetTime) sit beside full DateTime values
    /// (startTime, endTime); BeginAddHours is a plain int, not a TimeSpan.
    /// </summary>
    public class getWorkingTimeDetails_Result
    {
        public int? refPerson { get; set; }
        public System.DateTime? tag { get; set; }
        public int? weekday { get; set; }
        public int? refWorkingProfile { get; set; }
        public System.TimeSpan? excludeMin { get; set; }
        /// <summary>
        /// Capitalised, unlike excludeMin; C# names are case-sensitive, so keep each spelling
        /// exactly as it is.
        /// </summary>
        public System.TimeSpan? ExcludeMax { get; set; }
        public int? BeginAddHours { get; set; }
        public System.TimeSpan? targetTime { get; set; }
        public bool? isWorkingTime { get; set; }
        public System.DateTime? startTime { get; set; }
        public System.DateTime? endTime { get; set; }
    }

    public class getVacationBan_Result
    {
        public int? refPerson { get; set; }
        public System.DateTime? calendarDate { get; set; }
        public string name { get; set; }
        public string token { get; set; }
        public int? eType { get; set; }
        public int? color { get; set; }
        public int? factor { get; set; }
        public bool? isTemp { get; set; }
    }

    /// <summary>
    /// Keeps refPerson and calendarDate from getVacationBan_Result but replaces its six other
    /// columns with one infoString.
    /// </summary>
    public class getVacationBan_v2_Result
    {
        public int? refPerson { get; set; }
        public System.DateTime? calendarDate { get; set; }
        public string infoString { get; set; }
    }

    /// <summary>
    /// Same shape as getStaticTRecScheduleHP_Result except refScheduleWP in place of refScheduleHP;
    /// either date bound can be null.
    /// </summary>
    public class getStaticTRecScheduleWP_Result
    {
        public int? refTRecProfile { get; set; }
        public int? refScheduleWP { get; set; }
        public System.DateTime? ValidFrom { get; set; }
        public System.DateTime? ValidTo { get; set; }
    }

    public class getStaticTRecScheduleHP_Result
    {
        public int? refTRecProfile { get; set; }
        public int? refScheduleHP { get; set; }
        public System.DateTime? ValidFrom { get; set; }
        public System.DateTime? ValidTo { get; set; }
    }

    /// <summary>
    /// Dates are lowercase validFrom and validTo here; isMonthly is int?, not bool?, so it can hold
    /// more than two non-null values.
    /// </summary>
    public class getStaticPersonWorkingProfile_v3_Result
    {
        public int? refPerson { get; set; }
        public int? refWorkingProfile { get; set; }
        public System.DateTime? validFrom { get; set; }
        public System.DateTime? validTo { get; set; }
        public int? beginAddHours { get; set; }
        public int? isMonthly { get; set; }
    }
}

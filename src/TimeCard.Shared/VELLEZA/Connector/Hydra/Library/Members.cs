/*
 * Declares the enums the connector library uses for employee gender, time periods, holidays, time
 * stamps, break rules and working-time profiles, with no logic of their own. Several assign
 * explicit numbers, so the stored or compared integer values, not just the names, must stay as
 * they are.
 */
namespace VELLEZA.Connector.Hydra.Library
{
    public enum Employee_Gender
    {
        Female,
        Male,
        NonBinary
    }

    public enum TimePeriod_ValueType
    {
        Positive = 43,
        Negative = 45,
        Duplication = 48
    }

    public enum TimePeriod_PeriodType
    {
        /// <summary>
        /// Only Day is numbered; the rest count up from it, so Week is 2 and Year is 6.
        /// </summary>
        Day = 1,
        Week,
        Month,
        Quarter,
        HalfYear,
        Year
    }

    public enum Holiday_Type
    {
        None,
        Statutory,
        Free,
        Tax
    }

    public enum TimeStamp_ValueStage
    {
        Raw,
        Rounded,
        Evaluated
    }

    public enum TimeStamp_BookingType
    {
        /// <summary>
        /// Members pair up by their last two digits, 1xx with 2xx, such as Come 101 with Go 201 and
        /// BreakStart 105 with BreakEnd 205; AllocatedTimeReached 303 has no partner.
        /// </summary>
        Come = 101,
        Go = 201,
        ProjectStart = 102,
        ProjectEnd = 202,
        AbsenceEnd = 103,
        AbsenceStart = 203,
        SystemCome = 104,
        SystemGo = 204,
        BreakStart = 105,
        BreakEnd = 205,
        SystemBreakStart = 106,
        SystemBreakEnd = 206,
        AttendenceCome = 107,
        AttendenceGo = 207,
        WorktimeCome = 108,
        WorktimeGo = 208,
        AllocatedTimeReached = 303
    }

    public enum BreakTimeRule_Setting
    {
        FromBeginOfInterval = 1,
        ConsiderShortBreaks = 2
    }

    public enum BreakTimeRule_Type
    {
        BreakAfterWorkedTime = 1,
        StaticBreakInterval = 2,
        DynamicBreakInInterval = 3
    }

    public enum WorkingTimeProfile_Type
    {
        DailyTarget = 1,
        MonthlyTarget = 2
    }
}

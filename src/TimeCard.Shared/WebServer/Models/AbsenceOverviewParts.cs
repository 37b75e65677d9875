namespace Brabenia.TimeCard.WebServer.Models
{
    /// <summary>
    /// The person shown in a row of the monthly absence grid (AbsenceOverview.PersonData).
    /// </summary>
    public class AbsenceOverviewPerson
    {
    }

    /// <summary>
    /// The absence sums of a row of the monthly absence grid (AbsenceOverview.AbsSumData).
    /// </summary>
    public class AbsenceOverviewAbsSum
    {
    }

    /// <summary>
    /// One day cell of the monthly absence grid (AbsenceOverview.Day1..Day31, DayDataList).
    /// </summary>
    public class AbsenceOverviewDayData
    {
    }
}

/*
 * Two codes; zero is Unknown, so an unset value reads as Unknown.
 */
namespace Brabenia.TimeCard.EntityFramework
{

    public enum HolidayDenominationType
    {
        Unknown = 0,
        Christian = 1,
    }
}

/*
 * Four codes numbered 1 to 4; the default zero names none.
 */
namespace Brabenia.TimeCard.EntityFramework
{

    public enum BookingDuration
    {
        Second = 1,
        Percent = 2,
        HalfDay = 3,
        FullTime = 4,
    }
}

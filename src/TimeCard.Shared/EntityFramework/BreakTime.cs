/*
 * Three codes numbered 1 to 3; a default zero is unnamed.
 */
namespace Brabenia.TimeCard.EntityFramework
{

    public enum BreakTime
    {
        Working = 1,
        Fixed = 2,
        Interval = 3,
    }
}

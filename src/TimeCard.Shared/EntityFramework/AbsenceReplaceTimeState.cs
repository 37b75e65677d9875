/*
 * Three codes numbered 1 to 3; zero, the default, is unnamed.
 */
namespace Brabenia.TimeCard.EntityFramework
{

    public enum AbsenceReplaceTimeState
    {
        Flexitime = 1,
        Padding = 2,
        Fixed = 3,
    }
}

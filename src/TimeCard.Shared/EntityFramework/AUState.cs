/*
 * Three codes numbered from 1, so a default zero matches no member.
 */
namespace Brabenia.TimeCard.EntityFramework
{

    public enum AUState
    {
        AUNotRequired = 1,
        AUAvailable = 2,
        AUNotAvailable = 3,
    }
}

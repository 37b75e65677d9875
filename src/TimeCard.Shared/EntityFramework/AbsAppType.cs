/*
 * Three codes numbered from 1; a default-initialised zero names no member.
 */
namespace Brabenia.TimeCard.EntityFramework
{

    public enum AbsAppType
    {
        Creation = 1,
        Modification = 2,
        Cancelation = 3,
    }
}

/*
 * Six codes numbered 1 to 6; an unset zero names none of them.
 */
namespace Brabenia.TimeCard.EntityFramework
{

    public enum AbsAppActionType
    {
        Created = 1,
        Edited = 2,
        Rejected = 3,
        Approved = 4,
        Canceled = 5,
        ResetQueue = 6,
    }
}

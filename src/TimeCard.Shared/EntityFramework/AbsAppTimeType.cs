/*
 * Four codes numbered from zero, so an unset value reads as Manual.
 */
namespace Brabenia.TimeCard.EntityFramework
{

    public enum AbsAppTimeType
    {
        Manual = 0,
        HalfDay = 1,
        FullTime = 2,
        TargetTime = 3,
    }
}

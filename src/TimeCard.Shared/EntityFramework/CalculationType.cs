/*
 * Five codes numbered 1 to 5; an unset zero matches no member.
 */
namespace Brabenia.TimeCard.EntityFramework
{

    public enum CalculationType
    {
        WorkingTime = 1,
        Absence = 2,
        Project = 3,
        Surcharge = 4,
        PostCalculation = 5,
    }
}

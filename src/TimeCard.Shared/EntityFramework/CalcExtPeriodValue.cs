/*
 * Five codes numbered 1 to 5; zero matches no member.
 */
namespace Brabenia.TimeCard.EntityFramework
{

    public enum CalcExtPeriodValue
    {
        Total = 1,
        Calculated = 2,
        Different = 3,
        Threshold = 4,
        ThresholdDiff = 5,
    }
}

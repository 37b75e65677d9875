/*
 * Four codes numbered 1 to 4; a default zero names none.
 */
namespace Brabenia.TimeCard.EntityFramework
{

    public enum CalculationTargetType
    {
        Working = 1, // Workingtime
        Flexi = 2, // FlexiCore
        Present = 3, // Present
        Manual = 4, // carryover
    }
}

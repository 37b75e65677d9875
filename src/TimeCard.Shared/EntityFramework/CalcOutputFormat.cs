/*
 * Two output codes, Hours as 1 and Days as 2; zero is unnamed.
 */
namespace Brabenia.TimeCard.EntityFramework
{

    public enum CalcOutputFormat
    {
        Hours = 1,
        Days = 2,
    }
}

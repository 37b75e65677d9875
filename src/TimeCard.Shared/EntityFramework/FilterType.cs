/*
 * Three codes numbered 1 to 3; a default zero names none.
 */
namespace Brabenia.TimeCard.EntityFramework
{

    public enum FilterType
    {
        WorkingProfile = 1,
        Project = 2,
        Employee = 3,
    }
}

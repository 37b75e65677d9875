/*
 * Three codes numbered 1 to 3; zero, the default, is unnamed.
 */
namespace Brabenia.TimeCard.EntityFramework
{

    public enum EventLogAction
    {
        Insert = 1,
        Update = 2,
        Delete = 3,
    }
}

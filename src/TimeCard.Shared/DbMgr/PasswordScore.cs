/*
 * Ordered ratings, Blank 0 to VeryStrong 5, so numeric comparisons rank strength.
 */
using System.ComponentModel.DataAnnotations;

namespace Brabenia.TimeCard.DbMgr
{
    public enum PasswordScore
    {
        Blank = 0,
        VeryWeak = 1,
        Weak = 2,
        Medium = 3,
        Strong = 4,
        VeryStrong = 5
    }
}

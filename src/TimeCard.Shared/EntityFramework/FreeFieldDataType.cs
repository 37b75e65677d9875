/*
 * Eight data kinds numbered 1 through 8; a default zero names none of them.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;



    public enum FreeFieldDataType
    {
        String = 1,
        Integer = 2,
        Float = 3,
        Boolean = 4,
        Date = 5,
        Time = 6,
        DateTime = 7,
        Selection = 8,
    }
}

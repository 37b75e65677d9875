/*
 * Holds a From and To TimeSpan pair with a type number for one working day.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
public class tblRANGETIME
{
    public int Id { get; set; }

    public int refWorkingDay { get; set; }

    public System.TimeSpan From { get; set; }

    public System.TimeSpan To { get; set; }

    public int eType { get; set; }



    public virtual tblWORKING_DAY tblWORKING_DAY { get; set; }

}

}

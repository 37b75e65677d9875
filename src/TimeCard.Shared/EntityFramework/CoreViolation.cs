namespace Brabenia.TimeCard.EntityFramework
{

    public enum CoreViolation
    {
        /// <summary>
        /// Values start at 1, so the default of 0 is not a named member.
        /// </summary>
        CoreTime = 1, // kueber
        CoreTime2 = 2, // spaeter
        CoreSum = 3, // Summenkern nicht erfüllt
        NotExists = 4, // fehlt
    }
}

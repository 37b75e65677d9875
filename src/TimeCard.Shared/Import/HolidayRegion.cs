namespace Brabenia.TimeCard.Import
{
    /// <summary>
    /// The regions whose public holidays can be imported; each has its holiday file (ImportHoliday.getImportSubFileName).
    /// </summary>
    public enum HolidayRegion
    {
        /// <summary>Germany, Baden-Württemberg.</summary>
        DE_BW,
    }
}

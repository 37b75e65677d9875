namespace Brabenia.TimeCard.EntityFramework
{

    public enum HolidayType
    {
        /// <summary>
        /// None is 0, the default. NoPublic (4) is a separate, explicit code.
        /// </summary>
        None = 0,
        Public = 1, // Feiertag
        Sunday = 2, // Sonntag
        HalfPublic = 3, // halber Feiertag
        NoPublic = 4, // kein Feiertag
        Event = 5, // Ereignis
        PartPublic = 6, // teilweiser Feiertag
        Tax = 7, // Taxwert
        // Names of the web server's models (005): the holidays that make a day non-working.
        PublicHoliday = Public,
        SpecialHoliday = 8, // besonderer Feiertag
        Onice = 9, // einmaliger Feiertag
        Holiday = 10, // Urlaubstag des Profils
        CorporateHoliday = 11, // Betriebsurlaub
    }
}

namespace Brabenia.TimeCard.EntityFramework
{

    public enum CorrAppType
    {
        /// <summary>
        /// Values start at 1, so the default of 0 is not a named member.
        /// </summary>
        Booking = 1, // Buchungen (Kommen / Gehen)
        Breaktime = 2, // Pausen
        Evaluation = 3, // Buchungsauswertungen (Projekt / Absenzen)
        WorkingProfile = 4, // Zeitplan
    }
}

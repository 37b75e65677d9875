namespace Brabenia.TimeCard.EntityFramework
{

    public enum AbsenceType
    {
        /// <summary>
        /// Values run from 1 to 13 with no gaps. Renumbering would change the meaning of any
        /// persisted value, and the default of 0 matches no member.
        /// </summary>
        MED = 1, // Medikament
        OOB = 2, // OutOfOffice spedicere Arbeitsergebnis
        BW = 3, // Betriebsausflug
        FlTime = 4, // FlexiZeit
        AT = 5, // Arbeitsvermeidung
        ILL = 6, // Krank
        Break = 7, // Pause
        School = 8, // Schule
        TaTime = 9, // TagesAbwesenheit
        HOL = 10, // Urlaub
        Time = 11, // Zeitausgleich
        User = 12, // BenutzerAutoAbwesenheit
        PH = 13, // Feiertag
        ShortTime_without_machine = 14, // Kurzarbeit, nicht am Terminal
        Vacation_without_machine = 15, // Urlaub, nicht am Terminal
        ShortTime_Off = 16, // Kurzarbeit frei
        Sick = ILL,
        TimeCompensation = Time,
        // Names of the web server's models (005).
        DaysOff = HOL,
        BreakOff = Break,
        Target = 17, // Sollzeit-Abwesenheit
        // Names of the demo data (018 DemoDb) for the codes above.
        Holiday = HOL,
        Illness = ILL,
        ShortTerm = BW,
        Arzt = MED,
    }
}

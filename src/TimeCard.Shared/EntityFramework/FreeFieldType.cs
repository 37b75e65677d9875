namespace Brabenia.TimeCard.EntityFramework
{

    public enum FreeFieldType
    {
        Person = 1, // Personalstammdatenfreifelder
        /// <summary>
        /// Group is marked unsupported but keeps value 2, so that number stays taken. The default
        /// of 0 matches no member.
        /// </summary>
        Group = 2, // nicht unterstützt
        WorkingProfile = 3, // Zeitplan
        Project = 4, // Projektzuordnung, Projektverbuchung (Zeitproj etc.)
        Absence = 5, // Absence (u.A. Urlaub) Buchungen? Bezeichnung nicht anders handelbar.
        WorkOperation = 6, // als freifeld verfügbar ist im Administrator nicht änderbar
        Calculation = 7,
        Surcharge = 8,
        Installation = 9, // Installation (TerminalApplication)
    }
}

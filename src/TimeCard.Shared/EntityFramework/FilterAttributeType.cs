namespace Brabenia.TimeCard.EntityFramework
{

    public enum FilterAttributeType
    {
        FreeField = 1, // freie Zuordnung beim Projekt, Absence, Buchung
        WorkingTimeProfileInUser = 2, // Benutzer und Zeitplan
        WorkingTimeProfileId = 3, // Zeitplan
        ProjectActivation = 4, // Projekt Aktivierung
        ProjectCreationDate = 5, // Projekt Anlagedatum
        ProjectNo = 6, // Projektnummer
        /// <summary>
        /// EmployeeNotActive and EmployeeActive are two separate codes, not one member with a flag.
        /// All values from 1 to 10 are taken.
        /// </summary>
        EmployeeNotActive = 7, // Mitarbeiter nicht Aktiv
        EmployeeActive = 8, // nur Mitarbeiter Aktiv
        EmployeeDepartment = 9, // Mitarbeiter Abteilung
        EmployeeNo = 10, // Mitarbeiter Personalnummer
    }
}

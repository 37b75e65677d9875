namespace Brabenia.TimeCard.EntityFramework
{

    /// <summary>
    /// The nummeric value of the events can be found within a database entry in ARCHIV 
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// The enum number and the four-digit code in each comment are separate numberings; for
        /// example, 1 pairs with 2400. Reminder members sit 10 above their base code (2700 and
        /// 2710, 3800 and 3810) rather than taking the next hundred, so neither numbering can be
        /// derived from the other.
        /// </summary>
        PresentDespiteAbsence = 1, // T *  2400 Anwesend trotz Abwesenheit
        PresentFreeDay = 2, // T *  2500 Anwesend an freien Tage
        NotPresentCoreTime = 3, // T *  2600 Nicht anwesend im Kernzeit
        MaxWorkingTimeDay = 4, // T *  2700
        MaxWorkingTimeDayReminder = 5, // T *  2710 Erinnrung überschreiten Schwell of Einstellungen ArbZG
        PresentPublicHoliday = 6, // T *  2800 Feiertagsbuchung hat einen Konflikt von entsprechendem Feiertag
        GoingInCoretime = 7, // T *  2900 Anwesend befindet sich in Kernzeit
        ComingBeforeAllowedTime = 8, // T *  3000 Kommen zu früh Typ Intervall
        PresentEndOfAllowedTime = 9, // T *  3100 Anwesend nach letztem Kommen
        NoBooking = 10, // T *  3200 es wurde sich mind ein mal abgemeldet
        AutoBreakAdded = 11, // T *  3300 System (AutoP)
        WorkingTimeHighTime = 12, // T *  3400 System (MaxA)
        WorkingTimeHighPercent = 13, // T *  3500 System (MaxP)
        WorkingTimeLowTime = 14, // T *  3600 System (MinA)
        WorkingTimeLowPercent = 15, // T *  3700 System (MinP)
        UninterruptedWorking = 16, // T *  3800 System (ArbZG)
        UninterruptedWorkingReminder = 17, // T *  3810 System (ArbZG)
        EditTimeBooking = 18, // T *  3900 Manuell Timeattendance
        EditProjectBooking = 19, // T *  4000 Manuell Projekt
        EditAbsenceBooking = 20, // T *  4100 Manuell Absence
        EditManualCarryOver = 21, // T *  4200 Manuelle ZEitenAnpassung
        AbsBooking = 22, // T *  4300 Autobuchung Anwesenheit / Abwesenheit
        OffTime = 23, // T *  4400 Month not closet
    }
}

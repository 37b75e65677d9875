namespace Brabenia.TimeCard.EntityFramework
{

    public enum BookingType
    {
        /// <summary>
        /// The numbering has gaps: 18, 19 and 21 to 29 are unassigned, and 30 to 32 form a separate
        /// block. sysAutoB, sysBreak and sysMinB are distinct codes even though they share a
        /// comment.
        /// </summary>
        CO = 1, // Kommen
        GO = 2, // Gehen
        Project = 3, // Projekt Anwesenheit angemeldet
        PrjFree = 4, // Projekt Anwesenheit abgemeldet
        Absence = 5, // Absence / Zeitausgleich
        AbsApp = 6, // Antrag auf Absence / Zeitausgleich
        AbsGO = 7, // Absence gehen
        IgnoreAutoB = 8, // Autopause ignorieren
        AbsCO = 9, // Absence kommen
        sysGO = 10, // manuell / systemgenerierte Gehenbuchung
        sysPH = 11, // systemgenerierte Feiertagsbuchung
        sysAutoB = 12, // systemgenerierte Pausenbuchung
        sysBreak = 13, // systemgenerierte Pausenbuchung
        sysMinB = 14, // systemgenerierte Pausenbuchung
        sysStop = 15, // systemgenerierte Feierabendbuchung
        sysCO = 16, // manuelle Kommenbuchung
        sysProject = 17, // Projekt Anwesenheit
        Illness = 20, // Krankheitsbuchung
        IgnoreProRec = 30, // Kommen/Gehen vergessen ignorieren
        IgnoreEval = 31, // Autobuchung ignorieren
        HolidayBan = 32,
        MobileWorking = 33, // mobiles Arbeiten
        // Names of the terminal helpers (tblPERSON) for the codes above.
        Start = CO,
        End = GO,
        Working = CO,
        Pause = sysBreak,
        // Names of the web server's models (005) for the codes above.
        Come = CO,
        CoCome = CO,
        Go = GO,
        GoHome = GO,
        Task = Project,
        Holiday = Absence, // Abwesenheit (Urlaub)
        IncompleteHoliday = AbsApp, // beantragte, noch nicht genehmigte Abwesenheit
        AbsenceEnd = AbsGO,
        IgnoreAutobreak = IgnoreAutoB,
        Leave = sysGO,
        Feiertag = sysPH,
        PauseAuto = sysAutoB,
        PauseSystem = sysBreak,
        BreakMinTime = sysMinB,
        WorkingReport = sysProject,
        SZTag = Illness, // Krankheitstag
        IgnoreProfileRecognition = IgnoreProRec,
        IgnoreEvaluation = IgnoreEval,
        // Codes of the web server's models (005) that the list above lacks.
        OfficialBusinessEnd = 34, // Dienstgang Ende
        BusinessTripCoCome = 35, // Dienstreise kommen
        BusinessTripGoHome = 36, // Dienstreise gehen
        BreakCoCome = 37, // Pause Ende (kommen)
        SickAtWork = 38, // krank gehen
        Interruption = 39, // Unterbrechung
        WaitingForPresence = 40, // Warten auf Anwesenheit
        UrlaubAnspruch = 41, // Urlaubsanspruch
        AZUrlaubBEG = 42, // Arbeitszeit Urlaub (BEG)
        UrlaubSonderBEG = 43, // Sonderurlaub (BEG)
        AbsentBEG = 44, // abwesend (BEG)
        // 45: tblBOOKING.eTypes.PostingCorrection (Buchungskorrektur)
        // Names of the demo data (018 DemoDb) for the codes above.
        Comming = CO,
        Leaving = GO,
        ProjectRecording = Project,
    }
}

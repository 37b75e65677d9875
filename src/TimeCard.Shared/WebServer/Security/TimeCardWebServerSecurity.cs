/*
 * Two enums: Function assigns each application area a fixed numeric code, and Operation is a bit
 * set of actions and scope limits combined with |. Function values are plain codes, not flags, so
 * they are compared rather than combined.
 */
using System;

namespace Brabenia.TimeCard.WebServer.Security
{
    /// <summary>
    /// Every member has an explicit value, so stored codes stay stable when members are added or
    /// reordered.
    /// </summary>
    public enum Function
    {
        //######################################
        // 1-3 Zahlenkreis
        // 1 Gruppe   
        // 2 SubGruppe  
        // 3 Kommando.Operation 
        //#############################################
        /*
         *  TimeCard:         Einstellungen Konfiguration der Applikation
         *  DatabaseBackups:  Backup und Wiederherstellung der Datenbank
         *  SupportTool:      Support und Fehlerbehebehung-Tool
         *  Licencing:        Lizenzverwaltung und Rechteverteilung
         *  Archive:          Datenarchivierung
         *  ProgrammUpdates:  Offline Produktaktualisierung
         *  AgentTasks:       Agentendienst Konfiguration der Hintergrundaufgaben
         *  DeviceManagement: Zeiterfassungsgerätebetrieb & Hardwaredatensynchronisation
         *  SecurityAdministrator: Benutzer- und Systemkonten-Verwaltung
         *  RightsManagement: Rechteverwaltung
        */
        TimeCardSetup = 100,
        DatabaseBackup = 101,
        SupportTool = 102,
        Licencing = 103,
        Registration = 104,
        Archive = 105,
        ProgrammUpdate = 106,
        AgentTaks = 107,
        DeviceManagement = 108,

        MailTemplate = 110,
        Outbox = 111,

        SecurityAdministrator = 120,
        CardManagement = 121,

        TwoFactorAuthentication = 122, //NEU

        RightsManagement = 130,

        //=====================================

        Holidays = 140,

        PersonImport = 149,

        PersonManagement = 150,
        Departments = 151,
        Groups = 152,


        PDFCreate = 160,
        ImportExport = 161,
        UserSettings = 162,

        Reports = 170,
        Messages = 171,
        PresenceDisplay = 172,
        /// <summary>
        /// Alias with the same value, 172, as PresenceDisplay, so both names parse to one value and
        /// ToString of 172 may print either name.
        /// </summary>
        AbwesenheitsUebersicht = PresenceDisplay, // Anwesenheits-/Abwesenheitsübersicht am Terminal
        FileAttachment = 173,
        //=====================================

        EmployeeProfile = 200,
        AbsenceBookings = 210,
        ProjectBooking = 211,
        TimerecordingBooking = 212,
        ProjectsManagment = 213,
        AbsenceManagement = 214,
        TimerecordingProfile = 215,
        WorkingProfileRecognition = 216,//NEU
        SurchargeManagement = 217, //NEU
        MonthEndClosing = 218,
        OwnTimerecordingBooking = 219,
        CalculationTemplateMangement = 220,
        SystemCalculationAccount = 221,
        CalculationAccountOverview = 222,
        CalculationCarryOver = 223,

        //=====================================

        DeputyManagement = 230,

        IllnessManagement = 236,
        CorrAppBooking = 237,
        CorrAppAZProfile = 238,

        AbsAppManagement = 239,//NEU
        AbsenceApplication = 240,
        AbsencePlaning = 241,
        //=====================================

        ShiftWorkPlaning = 250,
        ShiftProfile = 251,

        //=====================================

        FreeFieldsManagment = 260,

        //=====================================
        NotificationManager = 270, //NEU


        //=====================================
        AccessProfile = 300,
        AccessVisitior = 301,
        AccessBookings = 302,
        AccessRights = 310,
        AccessEntrance = 320,
        AccessModules = 321,
        AccessOffline = 330,
        AccessManual = 331,
        AccessKeys = 332,
        AccessReports = 340,
        AccessWaechter = 350,
        AccessMessages = 360,

        //=====================================
        LohnTransfer = 430,
        LohnConfig = 431,
        //=====================================

        EventsCalendar = 450,
        ExchSyncCalendar = 500,
        ExchSyncAutoResponder = 501,

        //=====================================
        //####################################

        RMM = 999,

        //=====================================
    }

    /// <summary>
    /// Members are single bits except the named combinations; test them with HasFlag or &amp;,
    /// keeping in mind that HasFlag(None) is always true.
    /// </summary>
    [Flags]
    public enum Operation
    {
        None = 0x00,
        Select = 0x01,
        Insert = 0x02,
        Update = 0x04,
        Delete = 0x08,
        /// <summary>
        /// All is 0x0F (15): the four data operations without any scope bit.
        /// </summary>
        All = Select | Insert | Update | Delete,
        /// <summary>
        /// Scope bits 0x10 and 0x20 are combined with data bits to narrow them, e.g. Select |
        /// OnlySelfEntries = 0x11 (17).
        /// </summary>
        OnlySelfEntries = 0x10,
        OnlyInferiorEntries = 0x20,
        // Die Rechte der Übersicht am Terminal: ansehen, die eigene Gruppe ansehen, alle ansehen.
        Ansehen = Select,
        /// <summary>
        /// AnsehenGruppe is 0x21 (33): Select plus the OnlyInferiorEntries scope bit.
        /// </summary>
        AnsehenGruppe = Select | OnlyInferiorEntries,
        /// <summary>
        /// AnsehenAlle is a separate bit, 0x40 (64), that does not include Select, so a check for
        /// Select fails on AnsehenAlle alone.
        /// </summary>
        AnsehenAlle = 0x40
    }
}

using System.Runtime.Serialization;

namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// These are fixed database error numbers, not flags, and should be matched by equality.
    /// </summary>
    public static class SqlRetryErrorCodes
    {
        /// <summary>
        /// These numbers are kept under one class so retry logic can test an error number against a
        /// fixed set. TransportSend and TransportRcv are 10060 and 10054, the socket-level numbers,
        /// while Deadlock 1205 and LockResource 1204 are server error numbers. Adding or removing a
        /// code changes which failures are retried.
        /// </summary>
        public const int TransportSend = 10060;
        public const int TransportRcv = 10054;
        public const int Deadlock = 1205;
        public const int LockResource = 1204;
        /// <summary>
        /// SemaphoreTimeout is 121 and comes up as a transport-level failure.
        /// </summary>
        public const int SemaphoreTimeout = 121;
    }

    #region enums Definitions
    // NOTE: DON'T CHANGE THE NUMBERING BECAUSE THIS NUMBERS WILL BE USED IN SQL SERVER
    public enum MessageType
    {
        //
        // Zusammenfassung:
        //     Information message.
        Info = 1,
        //
        // Zusammenfassung:
        //     Warning message.
        Warning = 2,
        //
        // Zusammenfassung:
        //     Error message.
        Error = 3,
    }
    /// <summary>
    /// MessageState numbers go up in the order a message moves through its life, from 1 to 3. A
    /// comparison such as state &lt; Finished only works as long as that order is kept.
    /// </summary>
    public enum MessageState
    {
        //
        // Zusammenfassung:
        //     Message state: New message, neither read nor processed.
        Created = 1,
        //
        // Zusammenfassung:
        //     Message state: Message has been read.
        Readed = 2,
        //
        // Zusammenfassung:
        //     Message state: Message has been processed and is done.
        Finished = 3,
    }
    /// <summary>
    /// MessageCategory values are stored. Reminder kinds 15 to 18 take the same order as their base
    /// kinds 1, 5, 6 and 9. New categories should be appended after 18.
    /// </summary>
    public enum MessageCategory
    {
        //
        // Zusammenfassung:
        //     A new absence application has been created (by employee or supervisor).
        AbsAppCreate = 1,
        //
        // Zusammenfassung:
        //     An absence application has been rejected by a supervisor (employee, !).
        AbsAppReject = 2,
        //
        // Zusammenfassung:
        //     An absence application has been approved by a supervisor (employee).
        AbsAppApprove = 3,
        //
        // Zusammenfassung:
        //     An inconsistent entry has been found (supervisor).
        Inconsistent = 4,
        //
        // Zusammenfassung:
        //     A new absence application has analyzed to be forwarded to the next supervisor
        //     (supervisor).
        AbsAppNextSupervisor = 5,
        //
        // Zusammenfassung:
        //     A new correction application has been created (employee or supervisor).
        CorrAppCreate = 6,
        //
        // Zusammenfassung:
        //     A correction application has been approved by a supervisor (employee).
        CorrAppApprove = 7,
        //
        // Zusammenfassung:
        //     A correction application has been rejected by a supervisor (employee).
        CorrAppReject = 8,
        //
        // Zusammenfassung:
        //     A new correction application has analyzed to be forwarded to the next supervisor
        //     (supervisor).
        CorrAppNextSupervisor = 9,
        //
        // Zusammenfassung:
        //     Notification (with the user changeable state, by employee).
        Notification = 10,
        //
        // Zusammenfassung:
        //     Absence application that has been canceled (employee or supervisor).
        AbsAppCanceled = 11,
        //
        // Zusammenfassung:
        //     Absence application that has been modified (employee or supervisor).
        AbsAppModified = 12,
        //
        // Zusammenfassung:
        //     A/AU/KH message for an illnessin App or AppOffline (supervisor)
        IllnessMessage = 13,
        //
        // Zusammenfassung:
        //     Change state of the AU/KH (employee)
        IllnessState = 14,
        //
        // Zusammenfassung:
        //     Erinnerungsfunktion , Abteilungsleiter und Mitarbeiter , ungelöste Abwesenheitsanträge
        //     eine Erinnerung
        AbsAppCreateReminder = 15,
        //
        // Zusammenfassung:
        //     Erinnerungsfunktion , Abteilungsleiter und Mitarbeiter , Abwesenheitsanträge
        //     beim Vorgesetzen
        AbsAppNextSupervisorReminder = 16,
        //
        // Zusammenfassung:
        //     Erinnerungsfunktion , Abteilungsleiter und Mitarbeiter , ungelöste Korrekturbuchung
        //     Anträge eine Erinnerung
        CorrAppCreateReminder = 17,
        //
        // Zusammenfassung:
        //     Erinnerungsfunktion , Abteilungsleiter und Mitarbeiter , Korrektur der Buchung
        //     Anträge beim Vorgesetzen
        CorrAppNextSupervisorReminder = 18,
    };

    /// <summary>
    /// Every event template from AbsAppCreateNew up to IllnessMessageStorno comes in New, Change
    /// and Storno variants, one after another. Anything that works out a template by offset from
    /// the first variant depends on that order of three.
    /// </summary>
    public enum MailTemplate
    {
        AbsAppCreateNew = 1,
        AbsAppCreateChange = 2,
        AbsAppCreateStorno = 3,
        AbsAppRejectNew = 4,
        AbsAppRejectChange = 5,
        AbsAppRejectStorno = 6,
        AbsAppApproveNew = 7,
        AbsAppApproveChange = 8,
        AbsAppApproveStorno = 9,
        Inconsistent = 10,
        AbsAppNextSupervisor = 11,
        CorrAppCreate = 12,
        CorrAppApprove = 13,
        CorrAppReject = 14,
        CorrAppNextSupervisor = 15,
        Notification = 16,
        AbsAppStornoNew = 17,
        AbsAppStornoChange = 18,
        AbsAppStornoStorno = 19,
        AbsAppModifyNew = 20,
        AbsAppModifyChange = 21,
        AbsAppModifyStorno = 22,
        IllnessMessageNew = 23,
        IllnessMessageChange = 24,
        IllnessMessageStorno = 25,
        /// <summary>
        /// The IllnessState template numbers are not the same as the IllnessState enum values.
        /// IllnessState1 is 26 and IllnessState9V is 32, so any mapping between the two must be
        /// done explicitly, not by casting.
        /// </summary>
        IllnessState1 = 26,
        IllnessState2 = 27,
        IllnessState3 = 28,
        IllnessState4 = 29,
        IllnessState5 = 30,
        IllnessState6 = 31,
        IllnessState9V = 32,
        IllnessState9T = 33,
        IllnessState10 = 34,
        IllnessState11 = 35,
        IllnessState12 = 36,
        IllnessState13 = 37,
        IllnessState14 = 38,
        /// <summary>
        /// Reminder and MonthOverview start a separate block at 100. Header, Footer and Logo start
        /// another block at 901. These blocks leave room for more event templates below 100 without
        /// renumbering.
        /// </summary>
        Reminder = 100,
        MonthOverview = 101,
        Header = 901,
        Footer = 902,
        Logo = 903,
        HEADERDEFAULT = Header,
        FOOTERDEFAULT = Footer,
        LOGODEFAULT = Logo,
    };

    /// <summary>
    /// MailState starts at 0, so a stored mail whose state column keeps its default value reads as
    /// Created.
    /// </summary>
    public enum MailState
    {
        /// <summary>
        /// Created is 0 and is also default(MailState), so a field that is never assigned shows up
        /// as not yet sent.
        /// </summary>
        Created = 0,
        SentOK = 1,
        SentFaild = 2,
        SENDED = SentOK,
        ERROR = SentFaild,
    };

    /// <summary>
    /// DataContract on an enum only serializes members that carry EnumMember. None are marked here,
    /// so sending one of these values across a data contract boundary depends on how the serializer
    /// handles unmarked members. The numbers from 0 to 100 also go into storage and must keep their
    /// values.
    /// </summary>
    [DataContract]
    public enum IAccessControlManagerState
    {
        /// <summary>
        /// Tür1:Zugang erlaubt.
        /// </summary>
        RC_S1_ACCESS_OK = 0,
        /// <summary>
        /// Tür1:Zugang durch Zeitzone blockiert.
        /// </summary>
        RC_S1_BLOCKED_ACCESS_TIME = 1,
        /// <summary>
        /// Tür1:Zugang durch Schlüsselzone blockiert.
        /// </summary>
        RC_S1_BLOCKED_ACCESS_KEY = 2,
        /// <summary>
        /// Tür1:Zugang durch unbekannte Autorisierung blockiert.
        /// </summary>
        RC_S1_UNKNOW_ACCESS_KEY = 3,

        /// <summary>
        /// Zustandsnachricht, wird periodisch im Hintergrund gesendet.
        /// </summary>
        /// <remarks>
        /// Byte1: Active Scope Flags, Byte2: Turen-Statusflags
        /// </remarks>
        RC_ACCESS_CLOSETIME_ACTIVE = 4,
        /// <summary>
        /// Zugang verweigert.
        /// </summary>
        RC_ACCESS_DENIED = 5,

        /// <summary>
        /// Tür2:Zugang erlaubt.
        /// </summary>
        RC_S2_ACCESS_OK = 8,
        /// <summary>
        /// Tür2:Zugang durch Zeitzone blockiert.
        /// </summary>
        RC_S2_BLOCKED_ACCESS_TIME = 9,
        /// <summary>
        /// Tür2:Zugang durch Schlüsselzone blockiert.
        /// </summary>
        RC_S2_BLOCKED_ACCESS_KEY = 10,
        /// <summary>
        /// Tür2:Zugang durch unbekannte Autorisierung blockiert.
        /// </summary>
        RC_S2_UNKNOW_ACCESS_KEY = 11,

        /// <summary>
        /// Erste Nachricht eines Kommunikationspartners.
        /// </summary>
        RC_MSG_DEVICE_OPEN = 20,
        /// <summary>
        /// Beendigung einer Kommunikation.
        /// </summary>
        RC_MSG_DEVICE_CLOSE = 21,
        /// <summary>
        /// Meldung von externen Sensoren.
        /// </summary>
        RC_MSG_EXT_SENSEOR_FAIL = 22,
        /// <summary>
        /// Kurzschluß, Sensor oder Leitungsbruch an externem Sensor.
        /// </summary>
        RC_MSG_EXT_SENSEOR_KURZ = 23,
        /// <summary>
        /// Kurzschluß, Sensor oder Leitungsbruch wurde behoben.
        /// </summary>
        RC_MSG_EXT_SENSEOR_OK = 24,
        /// <summary>
        /// Türe nach Warnzeit immer noch offen.
        /// </summary>
        RC_MSG_TUER_OFFEN_ERR = 25,
        /// <summary>
        /// Türe durch Steuerung freigegeben.
        /// </summary>
        RC_MSG_TUER_FREIGABE_ERR = 26,
        /// <summary>
        /// Meldung wenn das Programm von linuxBox gestartet wurde.
        /// </summary>
        RC_MSG_APP_CLOSE = 30,
        /// <summary>
        /// Tür wird geöffnet: Energiesparkontakt geschlossen.
        /// </summary>
        RC_MSG_TUER_OFFEN = 31,
        /// <summary>
        /// Tür wird geschlossen: Energiesparkontakt offen.
        /// </summary>
        RC_MSG_TUER_ZU = 32,
        /// <summary>
        /// Hardware (SXS) Update erfolgreich beendet.
        /// </summary>
        RC_MSG_ACCESS_HW_UPDATE_OK = 37,
        /// <summary>
        /// Hardware (SXS) Update nicht erfolgreich beendet.
        /// </summary>
        RC_MSG_ACCESS_HW_UPDATE_FAIL = 38,
        /// <summary>
        /// Daten Update erfolgreich beendet.
        /// </summary>
        RC_MSG_ACCESS_DATA_UPDATE_OK = 39,
        /// <summary>
        /// Daten Update nicht erfolgreich beendet.
        /// </summary>
        RC_MSG_ACCESS_DATA_UPDATE_FAIL = 40,
        /// <summary>
        /// Die verwendeten Berechtigungsdaten sind älter als 2 Monate.
        /// </summary>
        RC_MSG_ACCESS_DATA_OLD = 41,
        /// <summary>
        /// Kotrollgerät mit dem Netzwerk verbunden.
        /// </summary>
        RC_MSG_ACCESS_HW_CONNECTED = 42,
        /// <summary>
        /// Kotrollgerät vom Netzwerk getrennt.
        /// </summary>
        RC_MSG_ACCESS_HW_DISCONNECTED = 43,
        /// <summary>
        /// App Update erfolgreich beendet.
        /// </summary>
        RC_MSG_APP_UPDATE_OK = 44,
        /// <summary>
        /// App Update nicht erfolgreich beendet.
        /// </summary>
        RC_MSG_APP_UPDATE_FAIL = 45,
        /// <summary>
        /// App wird neu gestartet.
        /// </summary>
        RC_MSG_APP_RESTART = 46,

        /// <summary>
        /// Tür1:Zugang erlaubt. ist von (RC_S1_ACCESS_OK) abhängig
        /// </summary>
        OFFLINE_RC_S1_ACCESS_OK = RC_S1_ACCESS_OK + 50,
        /// <summary>
        /// Tür1:Zugang durch Zeitzone blockiert. ist von (RC_S1_BLOCKED_ACCESS_TIME) abhängig
        /// </summary>
        OFFLINE_RC_S1_BLOCKED_ACCESS_TIME = RC_S1_BLOCKED_ACCESS_TIME + 50,
        /// <summary>
        /// Tür1:Zugang durch Schlüsselzone blockiert. ist von (RC_S1_BLOCKED_ACCESS_KEY) abhängig
        /// </summary>
        OFFLINE_RC_S1_BLOCKED_ACCESS_KEY = RC_S1_BLOCKED_ACCESS_KEY + 50,
        /// <summary>
        /// Tür1:Zugang durch unbekannte Autorisierung blockiert. ist von (RC_S1_UNKNOW_ACCESS_KEY) abhängig
        /// </summary>
        OFFLINE_RC_S1_UNKNOW_ACCESS_KEY = RC_S1_UNKNOW_ACCESS_KEY + 50,

        /// <summary>
        /// Zustandsnachricht, wird periodisch im Hintergrund gesendet. ist von (RC_ACCESS_CLOSETIME_ACTIVE) abhängig
        /// </summary>
        /// <remarks>
        /// Byte1: Active Scope Flags, Byte2: Turen-Statusflags
        /// </remarks>
        OFFLINE_RC_ACCESS_CLOSETIME_ACTIVE = RC_ACCESS_CLOSETIME_ACTIVE + 50,
        /// <summary>
        /// Zugang verweigert.  ist von (RC_ACCESS_DENIED) abhängig
        /// </summary>
        OFFLINE_RC_ACCESS_DENIED = RC_ACCESS_DENIED + 50,

        /// <summary>
        /// RC_MSG_GO_OFFLINE is 100, which sits above the offline block of 54 to 55. The range from
        /// 56 to 99 is left free.
        /// </summary>
        RC_MSG_GO_OFFLINE = 100,


    }
    /// <summary>
    /// SubSystem values record where an entry came from and are stored. BrabeniaDevice, which is 7,
    /// groups device sources, while App is 6 and AppOffline is 11 also exist as values of their
    /// own, so a filter on a single value does not cover the others.
    /// </summary>
    public enum SubSystem
    {
        /// <summary>
        ///   <para>Ein Eintrag kommt von Agent. </para>
        /// </summary>
        Agent = 1,
        /// <summary>
        ///   <para>Ein Eintrag kommt von Launcher.</para>
        /// </summary>
        Launcher = 2,
        /// <summary>
        ///   <para>Ein Eintrag kommt von PC Anwender (Arbeitseinsatzerfassung) z.B. AppTouch.</para>
        /// <remarks>
        /// führt auch Messages aus Runtime (z.B. Änderung der  ArbEinsatzAktiv (IllnessMessage) von PC Anwender aus)
        /// </remarks>
        /// </summary>
        WebClient = 3,
        /// <summary>
        ///   <para>Ein Eintrag kommt von WebClient.</para>
        /// <remarks>
        /// führt auch Messages aus Runtime (z.B. Änderung der  IsIllness (AccessState), IllnessType1 &amp; IllnessChange (AbsenceText), ArbEinsatzAktiv (IllnessMessage) von Terminal, Web oder App Touch) aus
        /// </remarks>
        /// </summary>
        WebTerminal = 4,
        /// <summary>
        ///   <para>Ein Eintrag kommt von AbsenceApp.</para>
        /// </summary>
        AbsenceApp = 5,
        /// <summary>
        ///   <para>Ein Eintrag kommt von App.
        /// </para>
        /// <remarks>
        /// führt auch Messages aus Runtime and Offline(AppOffline) aus.
        /// </remarks>
        /// </summary>
        App = 6,
        /// <summary>
        ///   <para>Ein Eintrag kommt von BrabeNia Kundengerät, z.B. App, AppOffline...
        ///   </para>
        /// </summary>
        BrabeniaDevice = 7,
        /// <summary>
        ///   <para>Ein Eintrag wird systemgeneriert.</para>
        /// </summary>
        AutoGenerated = 8,
        /// <summary>
        ///   <para>Ein Eintrag kommt von anderes Gerät , zB. Zeiterfassungsterminal von Lieferant .</para>
        /// </summary>
        OtherDevice = 9,
        /// <summary>
        ///  Ein Eintrag kommt von TerminalApp (Android)
        /// </summary>
        TerminalApp = 10,
        /// <summary>
        /// Ein Eintrag kommt von AppOffline
        /// </summary>
        AppOffline = 11,
        Timecard = BrabeniaDevice,
        // The demo data (018 DemoDb) books as the PC user (Windows client).
        TDCWIN = WebClient,

    }

    //
    // Zusammenfassung:
    //     The kind of absence application that is supported.
    public enum LeaveType
    {
        //
        // Zusammenfassung:
        //     Attendance and departure is defined in seconds.
        Second = 1,
        //
        // Zusammenfassung:
        //     Attendance and departure is defined in whole days.
        Day = 2,
        // The demo data (018 DemoDb): a leave entitlement counted in working days.
        WorkingDays = Day,
    }
    //
    // Zusammenfassung:
    //     The way to register personal data when a new employee has been created.
    public enum RegistrationDataType
    {
        //
        // Zusammenfassung:
        //     The employee has to enter his personal data at his own responsibility.
        Customer = 1,
        //
        // Zusammenfassung:
        //     The employee has to hand over his personal data to his supervisor, the supervisor
        //     enters the data.
        Partner = 2,
        //
        // Zusammenfassung:
        //     All supported properties of the employee is read from the Intermediary (e.g.
        //     from an HR system).
        Intermediary = 3,
    }

    //
    // Zusammenfassung:
    //     The type of weekdays for a certain calendar period.
    // NOTE: DON'T CHANGE THE FLAG VALUES BECAUSE THIS NUMBERS WILL BE USED IN SQL SERVER
    [System.Flags]
    public enum WeekDayMask
    {
        //
        // Zusammenfassung:
        //     Sonntag.
        Sunday = 1,
        //
        // Zusammenfassung:
        //     Montag.
        Monday = 2,
        //
        // Zusammenfassung:
        //     Dienstag.
        Tuesday = 4,
        //
        // Zusammenfassung:
        //     Mittwoch.
        Wednesday = 8,
        //
        // Zusammenfassung:
        //     Donnerstag.
        Thursday = 16,
        //
        // Zusammenfassung:
        //     Freitag.
        Friday = 32,
        //
        // Zusammenfassung:
        //     Samstag.
        Saturday = 64,
        //
        // Zusammenfassung:
        //     Weekends.
        Weekend = 65,
        //
        // Zusammenfassung:
        //     Workdays.
        Workdays = 62,
        //
        // Zusammenfassung:
        //     Alle Tage.
        All = 127,
        // The German names of the web server's models (005), and its spelling of Friday.
        Sonntag = Sunday,
        Montag = Monday,
        Dienstag = Tuesday,
        Mittwoch = Wednesday,
        Donnerstag = Thursday,
        Freitag = Friday,
        Samstag = Saturday,
        Frinday = Friday,
    }
    //
    // Zusammenfassung:
    //     Zulässiges Reportformat.
    public enum ReportClass
    {
        //
        // Zusammenfassung:
        //     Absence application.
        Absence = 1,
        //
        // Zusammenfassung:
        //     Employee creatable.
        Employee = 2,
        //
        // Zusammenfassung:
        //     Project.
        Project = 3,
        //
        // Zusammenfassung:
        //     Working time balance view.
        Overview = 4,
        //
        // Zusammenfassung:
        //     TimeCard_Templates
        TimeCard_Templates = 5,
        //
        // Zusammenfassung:
        //     An Individual Wortzeitverechnung
        Individual = 6,
    }
    /// <summary>
    /// Inconsistent codes are stored. They start at 1, so 0 is not a defined code. New codes should
    /// be appended after TooMuchFreeTime, which is 19.
    /// </summary>
    public enum Inconsistent
    {
        AbsFullTime = 1,
        AbsHalfTime = 2,
        AbsPercent = 3,
        Absence = 4,
        FixAutoBreak = 5,
        CO = 6,
        Permitted = 7,
        Evaluated = 8,
        GO = 9,
        AbsGO = 10,
        ReplaceTime = 11,
        Project = 12,
        InvalidData = 13,
        Holiday = 14,
        HolidayYear = 15,
        AbsAppNotApproved = 16,
        CorrAppNotApproved = 17,
        IllAUMissing = 18,
        TooMuchFreeTime = 19,
    }
    /// <summary>
    /// SupervisorType values are stored and start at 1, so 0 is not a defined type.
    /// </summary>
    public enum SupervisorType
    {
        Manager = 1,
        Leader = 2,
        Person = 3,
    }
    //
    // Zusammenfassung:
    //     The kind of working time supported.
    public enum WorkingTargetType
    {
        //
        // Zusammenfassung:
        //     A working time target description for a single day.
        Daily = 1,
        //
        // Zusammenfassung:
        //     A working time target description for a whole month.
        Monthly = 2,
    }
    //
    // Zusammenfassung:
    //     The three different types of veto settings supported.
    public enum SurchargeCalculation
    {
        //
        // Zusammenfassung:
        //     If a veto setting is defined it is taken unconditionally.
        Allways = 1,
        //
        // Zusammenfassung:
        //     If a veto setting is defined the biggest is taken together with the existing
        //     surcharge supported in TimeCard2.0.
        Biggest = 2,
        //
        // Zusammenfassung:
        //     The veto setting replaces the existing surcharge, that is the biggest is taken.
        BiggestOnly = 3,
    }
    //
    // Zusammenfassung:
    //     The three different types of surcharge supported.
    public enum SurchargeType
    {
        /// <summary>
        /// The SurchargeType values are stored. Specialday, Weekday and Holiday take 1, 2 and 3.
        /// </summary>
        Specialday = 1,
        Weekday = 2,
        Holiday = 3,
        // The demo data (018 DemoDb): a surcharge on one date (tblSURCHARGE.Day).
        SpecificDate = Specialday,
    }
    /// <summary>
    /// PeriodType values go up with the length of the period, from Day at 1 to Year at 6. A
    /// comparison such as period &gt;= Month depends on this order.
    /// </summary>
    public enum PeriodType
    {
        Day = 1,
        Week = 2,
        Month = 3,
        Quarter = 4,
        HalfYear = 5,
        Year = 6,
    }
    /// <summary>
    /// IllnessState numbers are stored and run from 1 to 24 with no gaps. Zero is not a defined
    /// value, so default(IllnessState) does not match any named state.
    /// </summary>
    public enum IllnessState
    {
        eAUNotPossible = 1,
        eAURequested = 2,
        eAUNotAvailable = 3,
        eAUConfirmation = 4,
        Manual = 5,
        Overdue = 6,
        Information = 7,
        eAUAcknowledgement = 8,
        Krankenhaus = 9,
        Reha = 10,
        KrankenhausTeilstationaer = 11,
        InPruefung = 12,
        AndererNachweis = 13,
        Weiterleitungsverfahren = 14,
        // Names of the sick-leave transfer of the web server (005 EAUResponse): the dated
        // certificates (first and follow-up, told apart by FollowUp) and the hospital stays.
        FirstStatement = eAUConfirmation,
        Hospitalisierung1 = Krankenhaus,
        Hospitalisierung2 = Reha,
        // States of that transfer that the eAU answers above do not carry.
        FollowingStatement = 15,
        Still = 16,
        Further = 17,
        NonWorking = 18,
        NonWorkingConfirm = 19,
        NextMonthState = 20,
        StillConfirm = 21,
        FurtherConfirm = 22,
        Fit = 23,
        Nachbescheinigung = 24,
    }
    /// <summary>
    /// Art des Standard Tasks.
    /// </summary>
    public enum ScheduleTask
    {
        //
        // Zusammenfassung:
        //     This is the one and only task that update working profile for all employees.
        WorkingProfile = 1,
        //
        // Zusammenfassung:
        //     This is the one and only task that updates leave for all employees.
        Leave = 2,
        //
        // Zusammenfassung:
        //     This is the one and only task that updates display text for terminal for all
        //     employees.
        Terminaltext = 3,
        //
        // Zusammenfassung:
        //     This is a normal task that do not conform with TimeCard rules.
        NoFormat = 4,
        //
        // Zusammenfassung:
        //     This is a normal Changing Target hours.
        TargetHours = 5,

        //
        // Zusammenfassung:
        //     This is a normal hourly rate.
        HourlyRate = 6,
        //
        // Zusammenfassung:
        //     Calculate the first working day of the month
        FirstDayOfMonth = 7,
        //
        // Zusammenfassung:
        //     This is a normal calculation of monthly hours per day.
        Calculation = 8,
        /// <summary>
        /// HolidayProfile has no comment of its own but is stored as 9. New tasks should take 10
        /// and higher.
        /// </summary>
        HolidayProfile = 9,
        // Names of the demo data (018 DemoDb) for the tasks above.
        WorkingTimeAccount = WorkingProfile,
        Holiday = HolidayProfile,
        MonthOfYear = FirstDayOfMonth,
        Vacation = Leave,
    }
    //
    // Zusammenfassung:
    //     The kind of time interval supported.
    public enum TimeInterval
    {
        //
        // Zusammenfassung:
        //     Update now.
        Now = 1,
        //
        // Zusammenfassung:
        //     Update every Interval minutes.
        Minute = 2,
        //
        // Zusammenfassung:
        //     Update every Interval hours starting at a certain date and time.
        Hour = 3,
        //
        // Zusammenfassung:
        //     Update every Interval seconds.
        Second = 4,
        //
        // Zusammenfassung:
        //     Update every day at a specific time.
        StartOfTheDay = 5,
        //
        // Zusammenfassung:
        //     Update every Interval days starting at a certain date at a specific time.
        Daily = 6,
        //
        // Zusammenfassung:
        //     Update every Interval weeks starting at a certain date at a specific time.
        Weekly = 7,
        //
        // Zusammenfassung:
        //     Update every Interval month starting at a certain date at a specific time.
        Monthly = 8,
        //
        // Zusammenfassung:
        //     Update every Interval year starting at a certain date at a specific time.
        Annually = 9,
        //
        // Zusammenfassung:
        //     Update on sundays and/or mondays and/or tuesdays and/or wednesdays and/or thursdays
        //     and/or fridays and/or saturdays at a specific time, used for Weekday.
        Weekdays = 10,
        //
        // Zusammenfassung:
        //     Update every year.
        Date = 11,
    }
    /// <summary>
    /// LeaveStarting values are stored and start at 1.
    /// </summary>
    public enum LeaveStarting
    {
        //
        // Zusammenfassung:
        //     All earned and newly created leave is added to the employee leave and is available
        //     at once for all absence applications.
        Entry = 1,
        //
        // Zusammenfassung:
        //     All earned leave is added to a special credit account and will appear in the
        //     employees leave account when the whole amount is available.
        Record = 2,
        //
        // Zusammenfassung:
        //     All earned leave is added at the end of the year to the employees leave account.
        Year = 3,
        //
        // Zusammenfassung:
        //     All earned leave is added at the end of the month to the employees leave account.
        Month = 4,
    }
    //
    // Zusammenfassung:
    //     The work attitude presettings for a certain range of time.
    // NOTE: DON'T CHANGE THE NUMBERING BECAUSE THIS NUMBERS WILL BE USED IN SQL SERVER
    public enum TimeViolation
    {
        //
        // Zusammenfassung:
        //     Die Arbeitszeit ist gemäß § 3 , §4 und §5 (6-stündige  Präsenzzeit) ArbZG
        //     nicht unterbrochen.
        Working_6 = 1,
        //
        // Zusammenfassung:
        //     Die Arbeitszeit wird gemäß § 3 und §4 ArbZG (6-stündige Präsenzzeit) nach 6
        //     Stunden 30min unterbrochen.
        Working_9 = 2,
        //
        // Zusammenfassung:
        //     Die Arbeitszeit wird nach §4 ArbZG (9-stündige Präsenzzeit) nach 9 Stunden
        //     unterbrochen.
        Working_10 = 3,
        //
        // Zusammenfassung:
        //     Die Freizeit wird gemäß § 5 ArbZG nach 11 Stunden nicht unterbrochen.
        Offtime_11 = 4,
    }
    //
    // Zusammenfassung:
    //     The three different types of communication supported.
    public enum SeltaViaCommuType
    {
        //
        // Zusammenfassung:
        //     Input is COM RMSROM V1 (as of TimeCard 3).
        COM = 1,
        //
        // Zusammenfassung:
        //     Input is TCP/IP with SSL (as of TimeCard 6).
        TcpIp = 2,
        //
        // Zusammenfassung:
        //     Input is USB (recommended standard as of TimeCard 6).
        USB = 3,
        // 
        // Zusammenfassung:
        //     Input over Secure Socket Layer der als Server mit Clients (rmsRom) konnektiert (as of TimeCard 6).
        SslServer = 4,
    }

    /// <summary>
    /// Die Typ des Untergeräts
    /// </summary>
    public enum SubDeviceType
    {
        /// <summary>
        /// Unbekannt
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Die vom Anwender unter Einstellung \ Allgemeines verwaltete Zeitumstellungen won TimeCard.
        /// </summary>
        OffTime = 1,
        /// <summary>
        /// Durch ein Gerät gesteuert.
        /// </summary>
        DeviceSensor = 2,
        /// <summary>
        /// Durch ein Gerät gesteuert.
        /// </summary>
        DeviceBox = 3,
        /// <summary>
        /// Die vom Anwender unter Einstellung \ BrabeNia Controller \ Untergerät verwaltete Öffner \ Offensensor.
        /// </summary>
        OpenSensor = 4,
        /// <summary>
        /// Die vom Anwender unter Einstellung \ BrabeNia Controller \ Untergerät verwaltete Öffner \ Druckknopf.
        /// </summary>
        Closer = 5,
        /// <summary>
        /// Die vom Anwender unter Einstellung \ BrabeNia Controller \ Untergerät verwaltete Öffner \ Unistring Ausgang (Türöffner).
        /// </summary>
        Buzzer = 6,
        Reader = 7

    }
    /// <summary>
    /// SendMsgMask is a bit set: each recipient has its own bit, so values combine with a bitwise
    /// OR. For example, SendToEmployee | SendToMail = 0x0001 | 0x0008 = 9. New recipients need the
    /// next free power of two, which is 0x0010.
    /// </summary>
    [System.Flags]
    public enum SendMsgMask {
        SendToEmployee = 0x0001,
        SendToGroupLeader = 0x0002,
        SendToDepartmentMgr = 0x0004,
        SendToMail = 0x0008,
        /// <summary>
        /// Default is an alias of SendToEmployee and shares its value 1, so converting 1 to text
        /// may yield either name. Code should compare values rather than names.
        /// </summary>
        Default = SendToEmployee,
    }
    /// <summary>
    /// The RangeTime values are stored and start at 1. CoreTime2, which is 4, is a separate value
    /// and not a flag combination with CoreTime.
    /// </summary>
    public enum RangeTime {
        Evaluated = 1, Permitted = 2, CoreTime = 3, CoreTime2 = 4,
    }
    /// <summary>
    /// MailGender has no explicit numbers, so Female is 0, Male 1, Divers 2 and Neutral 3.
    /// Reordering or inserting a member shifts every stored value after it.
    /// </summary>
    public enum MailGender { Female, Male, Divers,  Neutral, WOMAN = Female, MAN = Male, OTHER = Divers, ALL = Neutral, }
    /// <summary>
    /// MailType starts at 1, and the following members count on from there: Plain is 2 and Html is
    /// 3. Inserting a member before Html would renumber it.
    /// </summary>
    public enum MailType { Subject=1, Plain, Html, PLAIN = Plain, HTML = Html, }
    /// <summary>
    /// NotificationType counts implicitly from Subject, which is 1: Body is 2, Push 3, BodyMale 4,
    /// BodyFemale 5, BodyDiveers 6 and BodySelf 7. Only appending keeps these numbers stable.
    /// </summary>
    public enum NotificationType { Subject=1, Body, Push, BodyMale, BodyFemale, BodyDiveers, BodySelf, IllnessStateChange = 14 }
    #endregion
    #region OfflineEntityState States
    /// <summary>
    /// eScheduledUpdatesState starts at 0 with NotStarted, so a newly created record is not started
    /// until it is set otherwise. Failed is 3 and Success is 4, so both end states come after the
    /// working states.
    /// </summary>
    public enum eScheduledUpdatesState
    {
        NotStarted = 0,
        Upload = 1,
        Install = 2,
        Failed = 3,
        Success = 4,
        IdleOrCompleted = 5,
        Downloading = 6
    }
    #endregion
}

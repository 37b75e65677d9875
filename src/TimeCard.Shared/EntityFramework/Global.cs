/*
 * Groups the named codes the time-card domain compares against, such as periods, weekdays,
 * devices, messages, mail templates, booking states and absence flags, into one small holder class
 * per category. Most holders expose settable int properties with no values assigned here, so each
 * reads 0 until assigned. A few use getter-only properties that always return fixed numbers, and
 * eLicenceType holds strings instead of ints. AbsenceBookingHelper adds static functions that keep
 * no state: they map a core-time case to a time of day and a token, turn a booking key into a
 * token, test booking text against a token, and stretch a start time by the rest of a day.
 */
using System;
using System.Linq;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// Holds four settable codes that stay 0 until assigned. The same names appear elsewhere:
    /// Evaluated and Permitted in eInconsistent, and CoreTime and CoreTime2 in eCoreViolation. Each
    /// holder keeps its own values, so a code from one is not equal to the same-named code of
    /// another unless both are assigned alike.
    /// </summary>
    public class eRangeTime
    {
        public int Evaluated { get; set; }
        public int Permitted { get; set; }
        public int CoreTime { get; set; }
        public int CoreTime2 { get; set; }
    }

    /// <summary>
    /// Unlike the int holders, these members are strings, so an unassigned member is null, and
    /// comparing a licence name against it compares with null. Several licences come in pairs with
    /// a Base form, such as Lohn and LohnBase or eAU and eAUBase, and each member of a pair is a
    /// separate value.
    /// </summary>
    public class eLicenceType
    {
        // Standard
        public string Timerecording { get; set; }
        public string Accesscontrol { get; set; }
        public string Personalmanagement { get; set; }
        public string ThirdPartyWriting { get; set; }
        public string TimerecordingBase { get; set; }
        public string AccesscontrolBase { get; set; }
        public string PersonalmanagementBase { get; set; }

        // Premium
        public string FreeTestLicence { get; set; }
        public string NFRLicence { get; set; }

        // App
        public string TerminalApp { get; set; }

        // Payroll
        public string LohnBase { get; set; }
        public string Lohn { get; set; }

        // Illness
        public string eAUBase { get; set; }
        public string eAU { get; set; }

        // Login
        public string BRABENIALoginBase { get; set; }
        public string BRABENIALoginBusinessUser { get; set; }
        public string BRABENIALoginPrivateUser { get; set; }
        public string SmallBusinessEditionTR { get; set; }

        // ExchangeSync
        public string ExchangeSync { get; set; }
        public string ExchangeSyncBase { get; set; }

        //AutoResponder
        public string AutoResponder { get; set; }
        public string AutoResponderBase { get; set; }
    }

    /// <summary>
    /// All six periods start at 0, so on an instance where nothing was assigned Day equals Year and
    /// an equality test cannot tell the periods apart.
    /// </summary>
    public class ePeriodType
    {
        public int Day { get; set; }
        public int Week { get; set; }
        public int Month { get; set; }
        public int Quarter { get; set; }
        public int HalfYear { get; set; }
        public int Year { get; set; }
    }

    /// <summary>
    /// Only names the four date format choices as settable codes; nothing here formats a date or
    /// picks a culture.
    /// </summary>
    public class eDateFormat
    {
        public int Germany { get; set; }
        public int USA { get; set; }
        public int UK { get; set; }
        public int ISO { get; set; }
    }

    /// <summary>
    /// Nine schedule task codes. Because they are plain int, a task field can be compared with any
    /// of them, and the comparison is only meaningful once distinct values are assigned.
    /// </summary>
    public class eScheduleTask
    {
        public int WorkingProfile { get; set; }
        public int Leave { get; set; }
        public int Terminaltext { get; set; }
        public int NoFormat { get; set; }
        public int TargetHours { get; set; }
        public int HourlyRate { get; set; }
        public int FirstDayOfMonth { get; set; }
        public int Calculation { get; set; }
        public int HolidayProfile { get; set; }
    }

    /// <summary>
    /// eWageExportFormat, eWageExportType and eWageExportTimeType are three independent code sets.
    /// A value taken from one has no meaning as a value of the others, even though all three are
    /// plain int.
    /// </summary>
    public class eWageExportFormat
    {
        public int LODAS { get; set; }
        public int LohnGehalt { get; set; }
    }

    public class eWageExportType
    {
        public int Month { get; set; }
        public int Calendar { get; set; }
        public int Value { get; set; }
    }

    public class eWageExportTimeType
    {
        public int Hour { get; set; }
        public int Day { get; set; }
        public int NotAplicabable { get; set; }
        public int NoTimeValue { get; set; }
    }

    /// <summary>
    /// Holds the same seven day names as eWeekDayMask, but as separate settable values. Both are
    /// plain int, so which of the two a field holds has to be known from where it was set.
    /// </summary>
    public class eWeekDay
    {
        public int Sunday { get; set; }
        public int Monday { get; set; }
        public int Tuesday { get; set; }
        public int Wednesday { get; set; }
        public int Thursday { get; set; }
        public int Friday { get; set; }
        public int Saturday { get; set; }
    }

    /// <summary>
    /// These codes combine with | only when assigned distinct single bits. For example, Sunday 1,
    /// Monday 2 up to Saturday 64 give 127 for all seven days and 62 for Monday to Friday.
    /// Overlapping values would make a combined mask impossible to split back into days.
    /// </summary>
    public class eWeekDayMask
    {
        public int Sunday { get; set; }
        public int Monday { get; set; }
        public int Tuesday { get; set; }
        public int Wednesday { get; set; }
        public int Thursday { get; set; }
        public int Friday { get; set; }
        public int Saturday { get; set; }
    }

    /// <summary>
    /// Eleven settable codes whose names mix units (SECOND, MINUTE, HOUR), repeats (DAYLY to
    /// ANUALY, WEEKDAYS) and points in time (NOW, STARTOFDAY, DATE) in one set, so a single field
    /// of this type picks one of all of these.
    /// </summary>
    public class eTimeInterval
    {
        public int NOW { get; set; }
        public int MINUTE { get; set; }
        public int HOUR { get; set; }
        public int SECOND { get; set; }
        public int STARTOFDAY { get; set; }
        public int DAYLY { get; set; }
        public int WEEKLY { get; set; }
        public int MONTHLY { get; set; }
        public int ANUALY { get; set; }
        public int WEEKDAYS { get; set; }
        public int DATE { get; set; }
    }

    /// <summary>
    /// Nine mail address kinds. Five of the names (ExchangeSyncCalendarFull, Alt, GroupAlt,
    /// BookingFull and BookingAlt) also appear in eCalendarAddressType. The two holders keep
    /// separate values, so a mail address code is not a calendar address code by name alone.
    /// </summary>
    public class eMailAddressType
    {
        public int Notification { get; set; }
        public int ExchangeSyncCalendarFull { get; set; }
        public int ExchangeSyncCalendarPersonalFull { get; set; }
        public int ExchangeSyncCalendarAlt { get; set; }
        public int ExchangeSyncCalendarPersonalAlt { get; set; }
        public int ExchangeSyncCalendarGroupAlt { get; set; }
        public int ExchangeSyncAutoResponder { get; set; }
        public int ExchangeSyncCalendarBookingFull { get; set; }
        public int ExchangeSyncCalendarBookingAlt { get; set; }
    }

    public class eCalendarAddressType
    {
        public int ExchangeSyncCalendarFull { get; set; }
        public int ExchangeSyncCalendarAlt { get; set; }
        public int ExchangeSyncCalendarGroupAlt { get; set; }
        public int ExchangeSyncCalendarBookingFull { get; set; }
        public int ExchangeSyncCalendarBookingAlt { get; set; }
    }

    /// <summary>
    /// Several categories recur in eMailTemplate, where AbsAppCreate, AbsAppReject and
    /// AbsAppApprove each split into New, Change and Storno templates. A category code therefore is
    /// not a template code, and turning one into the other needs an explicit mapping.
    /// </summary>
    public class eMessageCategory
    {
        public int AbsAppCreate { get; set; }
        public int AbsAppReject { get; set; }
        public int AbsAppApprove { get; set; }
        public int Inconsistent { get; set; }
        public int AbsAppNextSupervisor { get; set; }
        public int CorrAppCreate { get; set; }
        public int CorrAppApprove { get; set; }
        public int CorrAppReject { get; set; }
        public int CorrAppNextSupervisor { get; set; }
        public int Notification { get; set; }
        public int AbsAppCanceled { get; set; }
        public int AbsAppModified { get; set; }
        public int IllnessMessage { get; set; }
        public int IllnessState { get; set; }
        public int AbsAppCreateReminder { get; set; }
        public int AbsAppNextSupervisorReminder { get; set; }
        public int CorrAppCreateReminder { get; set; }
        public int CorrAppNextSupervisorReminder { get; set; }
    }

    /// <summary>
    /// Unknown is settable like the other six members, so it is 0 only until assigned, and a field
    /// holding 0 means Unknown only if Unknown is given that value.
    /// </summary>
    public class eSubDeviceType
    {
        public int Unknown { get; set; }
        public int OffTime { get; set; }
        public int DeviceSensor { get; set; }
        public int DeviceBox { get; set; }
        public int OpenSensor { get; set; }
        public int Closer { get; set; }
        public int Buzzer { get; set; }
    }

    /// <summary>
    /// Eleven device codes. TerminalApp is set apart as an app. The same name also appears in
    /// eSubSystem and, as a string, in eLicenceType, and each keeps its own value.
    /// </summary>
    public class eDeviceType
    {
        public int Other { get; set; }
        public int Terminal3 { get; set; }
        public int ZetBBa { get; set; }
        public int AccessBox { get; set; }
        public int Bonobox { get; set; }
        public int Select { get; set; }
        public int AAIpHub { get; set; }
        public int UZLanModul { get; set; }
        public int T3Light { get; set; }
        public int T3AccessBox { get; set; }
        public int TerminalApp { get; set; } // Apps
    }

    public class eSupervisorType
    {
        public int Manager { get; set; }
        public int Leader { get; set; }
        public int Person { get; set; }
    }

    /// <summary>
    /// The values are fixed in the getters and cannot be set, unlike most holder types in this
    /// file.
    /// </summary>
    public class eBookType
    {
        /// <summary>
        /// Empty is 0, the int default, so a booking type field that was never written reads as
        /// Empty. Primary is 1 and Substitute is 2.
        /// </summary>
        public int Empty { get { return 0; } }
        public int Primary { get { return 1; } }
        public int Substitute { get { return 2; } }
    }

    /// <summary>
    /// Fourteen settable illness state codes, some named with German words that are kept as they
    /// stand. eMailTemplate has numbered IllnessState templates, but nothing here ties a member of
    /// this class to one of them.
    /// </summary>
    public class eIllnessState
    {
        public int eAUNotPossible { get; set; }
        public int eAURequested { get; set; }
        public int eAUNotAvailable { get; set; }
        public int eAUConfirmation { get; set; }
        public int Manual { get; set; }
        public int Overdue { get; set; }
        public int Information { get; set; }
        public int eAUAcknowledgement { get; set; }
        public int Krankenhaus { get; set; }
        public int Reha { get; set; }
        public int KrankenhausTeilstationaer { get; set; }
        public int InPruefung { get; set; }
        public int AndererNachweis { get; set; }
        public int Weiterleitungsverfahren { get; set; }
    }

    /// <summary>
    /// None is settable here rather than fixed, so a holiday type field left at 0 reads as None
    /// only if None is assigned 0. Sunday is listed as a holiday kind of its own, beside Public and
    /// HalfPublic.
    /// </summary>
    public class eHolidayType
    {
        public int None { get; set; }
        public int Public { get; set; }
        public int Sunday { get; set; }
        public int HalfPublic { get; set; }
        public int NoPublic { get; set; }
        public int Event { get; set; }
        public int PartPublic { get; set; }
        public int Tax { get; set; }
    }

    public class eHolidayDenominationType
    {
        public int Unknown { get; set; }
        public int Christian { get; set; }
    }

    public class eLeaveStarting
    {
        public int Entry { get; set; }
        public int Record { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
    }

    /// <summary>
    /// Female, Male and Divers line up by name with BodyFemale, BodyMale and BodyDivers in
    /// eNotificationType, while Neutral has no Body counterpart there. Because both holders are
    /// settable, picking a body from a gender needs an explicit mapping.
    /// </summary>
    public class eMailGender
    {
        public int Female { get; set; }
        public int Male { get; set; }
        public int Divers { get; set; }
        public int Neutral { get; set; }
    }

    /// <summary>
    /// Apart from FreeField, the attribute names begin with the three subjects of eFilterType:
    /// working profile, project and employee. The two sets are still independent codes.
    /// </summary>
    public class eFilterAttributeType
    {
        public int FreeField { get; set; }
        public int WorkingTimeProfileInUser { get; set; }
        public int WorkingTimeProfileId { get; set; }
        public int ProjectActivation { get; set; }
        public int ProjectCreationDate { get; set; }
        public int ProjectNo { get; set; }
        public int EmployeeNotActive { get; set; }
        public int EmployeeActive { get; set; }
        public int EmployeeDepartment { get; set; }
        public int EmployeeNo { get; set; }
    }

    public class eFreeFieldType
    {
        public int Person { get; set; }
        public int Group { get; set; }
        public int WorkingProfile { get; set; }
        public int Project { get; set; }
        public int Absence { get; set; }
        public int WorkOperation { get; set; }
        public int Calculation { get; set; }
        public int Surcharge { get; set; }
        public int Installation { get; set; }
    }

    /// <summary>
    /// Date, Time and DateTime are three separate codes, so a test for date-like values has to
    /// check each one that applies.
    /// </summary>
    public class eFreeFieldDataType
    {
        public int String { get; set; }
        public int Integer { get; set; }
        public int Float { get; set; }
        public int Boolean { get; set; }
        public int Date { get; set; }
        public int Time { get; set; }
        public int DateTime { get; set; }
        public int Selection { get; set; }
    }

    /// <summary>
    /// The four recipients combine into one mask only when assigned distinct single bits. For
    /// example, employee 1 and mail 8 give 9, which can still be read back as those two recipients.
    /// </summary>
    public class eSendMsgMask
    {
        public int SendToEmployee { get; set; }
        public int SendToGroupLeader { get; set; }
        public int SendToDepartmentMgr { get; set; }
        public int SendToMail { get; set; }
    }

    public class eFilterType
    {
        public int WorkingProfile { get; set; }
        public int Project { get; set; }
        public int Employee { get; set; }
    }

    /// <summary>
    /// Twenty-three event codes. MaxWorkingTimeDay and UninterruptedWorking each have a Reminder
    /// variant, and the WorkingTime High and Low events each come in a Time and a Percent form.
    /// Every variant is a code of its own, so handling an event does not cover its reminder.
    /// </summary>
    public class eEventType
    {
        public int PresentDespiteAbsence { get; set; }
        public int PresentFreeDay { get; set; }
        public int NotPresentInCoretime { get; set; }
        public int MaxWorkingTimeDay { get; set; }
        public int MaxWorkingTimeDayReminder { get; set; }
        public int PresentPublicHoliday { get; set; }
        public int GoingInCoretime { get; set; }
        public int ComingBeforeAllowedTime { get; set; }
        public int PresentEndOfAllowedTime { get; set; }
        public int NoBooking { get; set; }
        public int AutoBreakAdded { get; set; }
        public int WorkingTimeHighTime { get; set; }
        public int WorkingTimeHighPercent { get; set; }
        public int WorkingTimeLowTime { get; set; }
        public int WorkingTimeLowPercent { get; set; }
        public int UninterruptedWorking { get; set; }
        public int UninterruptedWorkingReminder { get; set; }
        public int EditTimeBooking { get; set; }
        public int EditProjectBooking { get; set; }
        public int EditAbsenceBooking { get; set; }
        public int EditManualCarryOver { get; set; }
        public int AbsBooking { get; set; }
        public int OffTime { get; set; }
    }

    public class eMailState
    {
        public int Created { get; set; }
        public int SentOK { get; set; }
        public int SentFailed { get; set; }
    }

    public class eMailType
    {
        public int Subject { get; set; }
        public int Plain { get; set; }
        public int Html { get; set; }
    }

    public class eMailTemplate
    {
        public int AbsAppCreateNew { get; set; }
        public int AbsAppCreateChange { get; set; }
        public int AbsAppCreateStorno { get; set; }
        public int AbsAppRejectNew { get; set; }
        public int AbsAppRejectChange { get; set; }
        public int AbsAppRejectStorno { get; set; }
        public int AbsAppApproveNew { get; set; }
        public int AbsAppApproveChange { get; set; }
        public int AbsAppApproveStorno { get; set; }
        public int Inconsistent { get; set; }
        public int AbsAppNextSupervisor { get; set; }
        public int CorrAppCreate { get; set; }
        public int CorrAppApprove { get; set; }
        public int CorrAppReject { get; set; }
        public int CorrAppNextSupervisor { get; set; }
        public int Notification { get; set; }
        public int AbsAppStornoNew { get; set; }
        public int AbsAppStornoChange { get; set; }
        public int AbsAppStornoStorno { get; set; }
        public int AbsAppModifyNew { get; set; }
        public int AbsAppModifyChange { get; set; }
        public int AbsAppModifyStorno { get; set; }
        public int IllnessMessageNew { get; set; }
        public int IllnessMessageChange { get; set; }
        public int IllnessMessageStorno { get; set; }
        public int IllnessState1 { get; set; }
        public int IllnessState2 { get; set; }
        public int IllnessState3 { get; set; }
        public int IllnessState4 { get; set; }
        public int IllnessState5 { get; set; }
        public int IllnessState6 { get; set; }
        public int IllnessState9V { get; set; }
        public int IllnessState9T { get; set; }
        public int IllnessState10 { get; set; }
        public int IllnessState11 { get; set; }
        public int IllnessState12 { get; set; }
        public int IllnessState13 { get; set; }
        public int IllnessState14 { get; set; }
        public int Reminder { get; set; }
        public int MonthOverview { get; set; }
        public int Header { get; set; }
        public int Footer { get; set; }
        public int Logo { get; set; }
    }

    public class eMessageState
    {
        public int Created { get; set; }
        public int Readed { get; set; }
        public int Finished { get; set; }
    }

    public class eMessageType
    {
        public int Info { get; set; }
        public int Warning { get; set; }
        public int Error { get; set; }
    }

    public class eNotificationType
    {
        public int Subject { get; set; }
        public int Body { get; set; }
        public int Push { get; set; }
        public int BodyMale { get; set; }
        public int BodyFemale { get; set; }
        public int BodyDivers { get; set; }
        public int BodySelf { get; set; }
    }

    /// <summary>
    /// The eleven codes are grouped by blank lines into seven, two and two. TerminalApp here and
    /// TerminalApp in eDeviceType are separate values.
    /// </summary>
    public class eSubSystem
    {
        public int Agent { get; set; }
        public int Launcher { get; set; }
        public int WebClient { get; set; }
        public int WebTerminal { get; set; }
        public int AbsenceApp { get; set; }
        public int App { get; set; }
        public int BrabeniaDevice { get; set; }

        public int AutoGenerated { get; set; }
        public int OtherDevice { get; set; }

        public int TerminalApp { get; set; }
        public int AppOffline { get; set; }
    }

    /// <summary>
    /// The numeric suffixes are part of the names only. The codes are settable and equal those
    /// numbers only if assigned so.
    /// </summary>
    public class eTimeViolation
    {
        public int Working_6 { get; set; }
        public int Working_9 { get; set; }
        public int Working_10 { get; set; }
        public int Offtime_11 { get; set; }
        public int Permitted { get; set; }
    }

    /// <summary>
    /// The values are fixed and start at 1, so 0 is not a defined state.
    /// </summary>
    public class eAbsOtherState
    {
        /// <summary>
        /// An int field left at its default of 0 matches none of these six properties, so every
        /// equality test against them fails for it.
        /// </summary>
        public int Nothing { get { return 1; } }
        public int AbsenceApp { get { return 2; } }
        public int ManualCorrection { get { return 3; } }
        public int Equal { get { return 4; } }
        public int MoreAbsenceApp { get { return 5; } }
        public int MoreManualCorrection { get { return 6; } }
    }

    public class eEventLogAction
    {
        public int Insert { get; set; }
        public int Update { get; set; }
        public int Delete { get; set; }
    }

    public class eCorrAppType
    {
        public int Booking { get; set; }
        public int Breakrule { get; set; }
        public int Evaluation { get; set; }
        public int WorkingProfile { get; set; }
    }

    /// <summary>
    /// The values are fixed. They are written in hex but are consecutive codes, not bit flags.
    /// </summary>
    public class eBookingState
    {
        /// <summary>
        /// Not_evaluated is 0, the int default, so a booking state that was never written reads as
        /// not evaluated.
        /// </summary>
        public int Not_evaluated { get { return 0x00; } }
        public int Error { get { return 0x01; } }
        public int Evaluated { get { return 0x02; } }
        public int NotDefineError { get { return 0x03; } }
        public int NoPresenceError { get { return 0x04; } }
    }

    public class eDeviceInterface
    {
        public int SeltaViaDll { get; set; }
        public int TServer { get; set; }
        public int Direct { get; set; }
    }

    public class eSeltaViaCommuType
    {
        public int COM { get; set; }
        public int TcpIp { get; set; }
        public int USB { get; set; }
        public int SslServer { get; set; }
    }

    public class eReportClass
    {
        public int Absence { get; set; }
        public int Employee { get; set; }
        public int Project { get; set; }
        public int Overview { get; set; }
        public int TimeCard_Templates { get; set; }
        public int Individual { get; set; }
    }

    public class eLeaveType
    {
        public int Second { get; set; }
        public int Day { get; set; }
    }

    /// <summary>
    /// This numbering is separate from eBookingState: 1 is NotPlausible here but Error there, so
    /// the two must not share a field. Plausible is 0, so an unset status reads as plausible.
    /// </summary>
    public class eBookingStatus
    {
        public int Plausible { get { return 0; } }
        public int NotPlausible { get { return 1; } }
        public int Missing { get { return 2; } }
    }

    public class eTimeIntervalType
    {
        public int Permission { get; set; }
        public int BlockingTime { get; set; }
    }

    /// <summary>
    /// Nineteen settable codes. CO and GO here share their names with the string tokens returned by
    /// getTimeBookingTokenFromKey, but these are int codes and cannot be compared with those tokens
    /// directly.
    /// </summary>
    public class eInconsistent
    {
        public int AbsFullTime { get; set; }
        public int AbsHalfTime { get; set; }
        public int AbsPercent { get; set; }
        public int Absence { get; set; }
        public int FixAutoBreak { get; set; }
        public int CO { get; set; }
        public int Permitted { get; set; }
        public int Evaluated { get; set; }
        public int GO { get; set; }
        public int AbsGO { get; set; }
        public int ReplaceTime { get; set; }
        public int Project { get; set; }
        public int InvalidData { get; set; }
        public int Holiday { get; set; }
        public int HolidayYear { get; set; }
        public int AbsAppNotApproved { get; set; }
        public int CorrAppNotApproved { get; set; }
        public int IllAUMissing { get; set; }
        public int TooMuchFreeTime { get; set; }
    }

    /// <summary>
    /// AbsenceBookingHelper switches on the literal cases 1 and 2 for a core violation. Whether
    /// these codes line up with those cases depends entirely on the values assigned here.
    /// </summary>
    public class eCoreViolation
    {
        public int CoreTime { get; set; }
        public int CoreTime2 { get; set; }
        public int CoreSum { get; set; }
        public int NotExists { get; set; }
    }

    public class eSurchargeCalculation
    {
        public int Allways { get; set; }
        public int Biggest { get; set; }
        public int BiggestOnly { get; set; }
    }

    public class eSurchargeType
    {
        public int Specialday { get; set; }
        public int Weekday { get; set; }
        public int Holiday { get; set; }
    }

    public class eRegistrationDataType
    {
        public int Customer { get; set; }
        public int Partner { get; set; }
        public int Intermediary { get; set; }
    }

    public class eWorkingTargetType
    {
        public int Daily { get; set; }
        public int Monthly { get; set; }
    }

    /// <summary>
    /// The Assignment values run 0 to 5. The PactOfMonth values are bits, and PactOfMonth_common
    /// (0x0F) is the union of the four month bits. PactOfWeek_5x and PactOfWeek_common share 0x10,
    /// which overlaps Flag_C, so week and flag values must not share one field.
    /// </summary>
    public partial class eAbsenceType
    {
        public int Assignment_None { get { return 0; } }
        public int Assignment_FT { get { return 1; } }
        public int Assignment_PRG { get { return 2; } }
        public int Assignment_HT { get { return 3; } }
        /// <summary>
        /// The two not_update values are 3 above Assignment_FT and Assignment_PRG (1+3=4, 2+3=5).
        /// They are codes of their own, not a bit added to the others.
        /// </summary>
        public int Assignment_FT_not_update { get { return 4; } }
        public int Assignment_PRG_not_update { get { return 5; } }

        public int PactOfMonth_1x { get { return 0x01; } }
        public int PactOfMonth_2x { get { return 0x02; } }
        public int PactOfMonth_4x { get { return 0x04; } }
        public int PactOfMonth_5x { get { return 0x08; } }
        /// <summary>
        /// A bit test against 0x0F finds any month pact. For example, 0x05 holds PactOfMonth_1x and
        /// PactOfMonth_4x, and 0x05 &amp; 0x0F is non-zero.
        /// </summary>
        public int PactOfMonth_common { get { return 0x0F; } }

        public int PactOfWeek_5x { get { return 0x10; } }
        /// <summary>
        /// With a single week bit, a test against PactOfWeek_5x and a test against
        /// PactOfWeek_common always give the same result.
        /// </summary>
        public int PactOfWeek_common { get { return 0x10; } }

        /// <summary>
        /// The eight flags take one bit each across 0x01 to 0x80, so together they fit one byte.
        /// They reuse the same values as the PactOfMonth bits.
        /// </summary>
        public int Flag_A { get { return 0x01; } }
        /// <summary>
        /// Example: Flag_A | Flag_C is 0x11. Read with the pact values, the same number would also
        /// show PactOfMonth_1x and PactOfWeek_5x, which is why the field must be known to hold
        /// flags. All eight flags together give 0xFF.
        /// </summary>
        public int Flag_a { get { return 0x02; } }
        public int Flag_B { get { return 0x04; } }
        public int Flag_b { get { return 0x08; } }
        public int Flag_C { get { return 0x10; } }
        public int Flag_c { get { return 0x20; } }
        public int Flag_D { get { return 0x40; } }
        public int Flag_d { get { return 0x80; } }
    }

    /// <summary>
    /// The values are fixed; 0 means Inactive, so a field left at its default reads as inactive.
    /// </summary>
    public class eAppState
    {
        public int Inactive { get { return 0; } }
        public int Active { get { return 1; } }
        public int Approved { get { return 2; } }
        public int Rejected { get { return 3; } }
        /// <summary>
        /// Storno (4) and Deleted (5) are separate codes, so a test for one does not catch the
        /// other.
        /// </summary>
        public int Storno { get { return 4; } }
        public int Deleted { get { return 5; } }
        public int BackApproved { get { return 6; } }
    }

    public class eFileAttachmentType
    {
        public int DriversLicence { get; set; }
        public int Certificate { get; set; }
        public int Other { get; set; }
        public int Application { get; set; }
        public int Protocol { get; set; }
        public int SalaryInformation { get; set; }
        public int EmployeeInformation { get; set; }
        public int CertificateOfDisability { get; set; }
        public int Qualification { get; set; }
        public int Transcript { get; set; }
        public int InsuranceDocument { get; set; }
        public int ContractDocument { get; set; }
        public int GeneralCertification { get; set; }
    }

    /// <summary>
    /// The values are fixed at 0 to 3.
    /// </summary>
    public class eBookingPeritemanKennung
    {
        /// <summary>
        /// Present is 0, so an unset field reads as present. AbsenceApp and ManualAbsence are the
        /// two codes at or above 2.
        /// </summary>
        public int Present { get { return 0; } }
        public int Disjunction { get { return 1; } }
        public int AbsenceApp { get { return 2; } } // presence-tolerant
        public int ManualAbsence { get { return 3; } }  // presence-tolerant
    }

    /// <summary>
    /// Holds only static methods and no fields. Each result depends on its arguments alone, so the
    /// methods can be called in any order.
    /// </summary>
    public class AbsenceBookingHelper
    {

        /// <summary>
        /// The date part of dt is ignored; every result falls on 1 Jan 2012, so callers can compare
        /// only the time of day. Case 1 gives 14:00, case 2 gives 19:00, and any other value gives
        /// 12:00.
        /// </summary>
        public static DateTime getTimeOfCoreTime(DateTime dt, int coreViolation)
        {
            // Example: coreViolation 2 gives 19:00 on 1 Jan 2012, while 0, 3 and negative values
            // all fall to the 12:00 default.
            switch (coreViolation)
            {
                case 1:
                    // Because every result shares one fixed date, comparing two results compares
                    // only their hours. Comparing with a real booking needs that booking's
                    // TimeOfDay, or the dates decide the result.
                    return new DateTime(2012, 1, 1, 14, 0, 0);
                case 2:
                    return new DateTime(2012, 1, 1, 19, 0, 0);
                default:
                    return new DateTime(2012, 1, 1, 12, 0, 0);
            }
        }

        /// <summary>
        /// The token follows the same switch as getTimeOfCoreTime, so case 1 pairs with 14:00, case
        /// 2 with 19:00 and the default with 12:00. Keep the two methods in step when a case is
        /// added.
        /// </summary>
        public static string getCoreTimeToken(DateTime dt, int coreViolation)
        {
            // Example: coreViolation 1 gives "KH_F_14". The digits at the end of each token match
            // the hour that getTimeOfCoreTime returns for the same case: 14, 19 and 12.
            switch (coreViolation)
            {
                case 1:
                    return "KH_F_14";
                case 2:
                    return "KH_S_19";
                default:
                    return "KH_S_12";
            }
        }

        /// <summary>
        /// Numeric keys "0", "1" and "2" map to the tokens "CO", "GO" and "PB", and the tokens map
        /// to themselves. Any other key, including an empty string, is returned unchanged. A null
        /// key matches no case and is returned as null.
        /// </summary>
        public static String getTimeBookingTokenFromKey(String aKey)
        {
            // The string switch is case-sensitive: "1" and "GO" both give "GO", while "go" and "3"
            // come back as they were passed in.
            switch (aKey)
            {
                case "0":
                case "CO":
                    return "CO";
                case "1":
                case "GO":
                    return "GO";
                case "2":
                case "PB":
                    return "PB";
                default:
                    return aKey; // TimeKey Schiene
            }
        }

        /// <summary>
        /// Only the types "CO" and "GO" are checked; every other type returns true. A null
        /// aBookingType or aBooking throws. The match is case-sensitive on the type but lower-cases
        /// the booking text.
        /// </summary>
        public static bool checkBookingTypeOfTimeBookingToken(String aBooking, String aBookingType)
        {
            // test aBookingType == CO/GO
            if (aBookingType.Equals("CO") || aBookingType.Equals("GO"))
            {
                // true if content of booking = expected of booking
                if (aBookingType.StartsWith("CO"))
                {
                    // For CO, the booking matches only when it contains none of the listed
                    // fragments. "ks4" contains "s4", so the last test never changes the result.
                    if (aBooking.ToLower().Contains("is") || aBooking.ToLower().Contains("go") || aBooking.ToLower().Contains("cs") || aBooking.ToLower().Contains("s4") || aBooking.ToLower().Contains("ks4"))
                        return false;
                    else
                        return true;
                }
                else
                {
                    // GO is the exact inverse of CO, so for any booking text exactly one of the
                    // two types matches.
                    if (aBooking.ToLower().Contains("is") || aBooking.ToLower().Contains("go") || aBooking.ToLower().Contains("cs") || aBooking.ToLower().Contains("s4") || aBooking.ToLower().Contains("ks4"))
                        return true;
                    else
                        return false;
                }
            }
            else // all others
                return true;
        }

        /// <summary>
        /// This adds to nStart the time left in nEnd's day, measured up to 23:59:59.9999999. For
        /// example, nEnd at 22:00 adds just under 2 hours to nStart. A late nStart near
        /// DateTime.MaxValue overflows and throws.
        /// </summary>
        public static DateTime getTimeForGONoPresenceError(DateTime nStart, DateTime nEnd)
        {
            // nEnd's date is ignored and only its time of day counts. Example: nStart 08:00 with
            // nEnd at 00:00 adds just under a full day, giving 07:59:59.9999999 on the next day.
            return nStart.Add(DateTime.MaxValue.TimeOfDay.Subtract(nEnd.TimeOfDay));
        }
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    // The codes that the web server's models (005) and the TerminalServer (023) compare with the
    // TIMECARD database's columns, written from their callers. Where a code of the model (017)
    // stands for the same thing, the member takes its value.

    /// <summary>The kind of a schedule of a time-recording profile (tblSCHEDULE.eScheduleTask).</summary>
    public enum ScheduleType
    {
        Working = ScheduleTask.WorkingProfile,
        Holiday = ScheduleTask.HolidayProfile,
    }

    /// <summary>The same kinds under the names of the sick-leave transfer (EAUResponse).</summary>
    public enum ScheduleSubType
    {
        WorkingScheduler = ScheduleTask.WorkingProfile,
        Holiday = ScheduleTask.HolidayProfile,
    }

    /// <summary>ErrorResultView.Code of a failed save; 0 is success.</summary>
    public enum ErrorResultType
    {
        Error = 1,
        ValidationError = 2,
        DataViolation = 3,
    }

    /// <summary>The approval state a new application starts with (the history's action type).</summary>
    public enum eApprovalStatus
    {
        asNew = AbsAppActionType.Created,
    }

    /// <summary>The time type of an application's details (tblABSAPP_DETAILS.eTimeType).</summary>
    public enum eTimeType
    {
        ttManual = AbsAppTimeType.Manual,
        ttHalfDay = AbsAppTimeType.HalfDay,
        ttFullDay = AbsAppTimeType.FullTime,
    }

    /// <summary>The kind of a change application (tblABSAPP_DETAILS.eType).</summary>
    public enum eChangeType
    {
        ctChanged = AbsAppType.Modification,
        ctDeleted = AbsAppType.Cancelation,
    }

    /// <summary>The kinds of an absence application as the history shows them (tblABSAPP_DETAILS.eType).</summary>
    public enum AbsAppTyp
    {
        AbsAppNew = AbsAppType.Creation,
        AbsAppChanged = AbsAppType.Modification,
        AbsAppCanceled = AbsAppType.Cancelation,
    }

    /// <summary>The kind of application a notification and a new application stand for.</summary>
    public enum eApplicationFlags
    {
        AbsenceApplication = MessageCategory.AbsAppCreate,
    }

    /// <summary>The notifications of the sick-leave transfer (uspGenerateUserNotifications eType).</summary>
    public enum UserNotificationType
    {
        eAU = MessageCategory.IllnessState,
    }

    /// <summary>The system bookings of a day (viewSYSTEM_BOOKING.eType) that DailyBalance reads as breaks.</summary>
    public enum SystemBookingType
    {
        Break_Started = 1,
        Break_Ended = 2,
        Break_By_Device = 3,
    }

    /// <summary>How an absence booking's Duration is read (tblABSENCE_BOOKING.eDurationState), as the sick-leave transfer names it.</summary>
    public enum DurationState
    {
        AZReduced = BookingDuration.Percent,
        AZReducedOnly = BookingDuration.HalfDay,
        AZDisabled = BookingDuration.FullTime,
    }

    /// <summary>The duration state of an absence booking made at a terminal: open, measured in seconds.</summary>
    public enum BookingState
    {
        Working = BookingDuration.Second,
    }

    /// <summary>The eAU state of a booked sick day (tblILLNESS_BOOKING.eAUState).</summary>
    public enum eAUCode
    {
        Update = 1,
        Further = 2,
        NonWorkingConfirm = 3,
    }

    /// <summary>The subsystem of a booking that no device made (tblBOOKING.eSubSystem; SubSystem starts at 1).</summary>
    public enum BookingSubSystem
    {
        Undefined = 0,
    }

    /// <summary>The inconsistencies of a day (ltblDAILY_INCONSISTENT.eType) that the daily view tells apart; they follow the codes of Inconsistent.</summary>
    public enum InconsistencyType
    {
        CONFIGURATION = 20,
        CLOSING_FAILED = 21,
        NIGHT_SHIFT = 22,
    }

    /// <summary>The core-time violation of a day (ltblDAILY_COREVIOLATION.eType) that the daily view tells apart.</summary>
    public enum CoreViolationType
    {
        MISSING_TIME = 1,
    }

    /// <summary>The time violation of a day (ltblDAILY_TIMEVIOLATION.eType) outside the allowed time; it follows the codes of TimeViolation.</summary>
    public enum TimeViolationType
    {
        ALLOWED_TIME = 5,
    }

    /// <summary>The part of a notification's text (tblNOTIFICATION_TEXT.eType).</summary>
    public enum NotificationTextType
    {
        Text = NotificationType.Body,
    }

    /// <summary>The supervisor queues (tblSUPERVISOR.ValidationQueueNo): 0 to 2 approve, from 3 on they are consulted.</summary>
    public enum ValidationQueueNo
    {
        Consultation = 3,
    }

    /// <summary>The booking types (tblBOOKING.eType) the TerminalServer writes and reads.</summary>
    public enum EBookingType
    {
        Coming = BookingType.CO,
        Going = BookingType.GO,
        Work = BookingType.Project,
        AbsenceMark = BookingType.AbsGO,
        PSMark = BookingType.sysProject,
    }

    /// <summary>The alarm reasons of uspGenerateACAlaram that the TerminalServer's alert bookings send (the
    /// Agent sends 1, 4, 6, 8, 9; the access checks 3, 5); a recognised user raises no alarm.</summary>
    public enum ACAlaramReason
    {
        NoAccess = 10,
        UserRecognize = 11,
        InternalAlaram = 12,
        ShutterClosed = 13,
    }
}

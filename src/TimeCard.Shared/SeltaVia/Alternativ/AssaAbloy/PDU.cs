/*
 * Protocol enumerations. PDUid gives each message a numeric identifier, mostly pairing a command
 * or request with a result or response one above it, plus a notification one further where one
 * exists, e.g. GetDoorStateCommand 0x40, DoorStateResult 0x41, DoorStateNotification 0x42.
 * ProductClass, Status, TamperState and TimingMode are value codes carried in those messages.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Members are not in numeric order, e.g. CredentialNotification 0x0005 is listed after
    /// GetDeviceParameterResult 0x0014; casting a received number finds its member regardless, and
    /// a number with no member stays unnamed.
    /// </summary>
    public enum PDUid
    {
        HelloRequest = 0x0001,
        HelloResponse = 0x0002,


        DeviceGroupInfoNotification = 0x0003,

        RestartCommand = 0x0007,

        GetDeviceParameterCommand = 0x0013,
        GetDeviceParameterResult = 0x0014,


        CredentialNotification = 0x0005,
        KeypadNotification = 0x0006,

        IndicationCommand = 0x0008,
        IndicationResult = 0x0009,

        GetSupportedDoorModesCommand = 0x000A,
        GetSupportedDoorModesResult = 0x000B,

        DoorOpeningCommand = 0x000C,
        DoorOpeningResult = 0x000D,

        SetDoorModeCommand = 0x000F,
        SetDoorModeResult = 0x0010,

        StatusRequest = 0x0011,
        StatusResponse = 0x0012,


        GetDeviceListCommand = 0x001A,
        DeviceListResult = 0x001B,

        DTCNotification = 0x0015,

        GetDTCStatusCommand = 0x0016,
        GetDTCStatusResult = 0x0017,

        ClearDTCCommand = 0x0018,
        ClearDTCResult = 0x0019,

        GetAuditTrailCommand = 0x001E,
        GetAuditTrailResult = 0x001F,
        AuditTrailNotification = 0x0020,

        /// <summary>
        /// TimeNotification 0x28 precedes its commands, breaking the usual command, result,
        /// notification order.
        /// </summary>
        TimeNotification = 0x0028,
        SetTimeCommand = 0x0029,
        SetTimeResult = 0x002A,
        GetTimeCommand = 0x002B,
        GetTimeResult = 0x002C,

        SetDeviceParameterCommand = 0x0032,
        SetDeviceParameterResult = 0x0033,
        DeviceParameterNotification = 0x0034,


        SetCredentialCommand = 0x0037,
        SetCredentialResult = 0x0038,

        DeleteCredentialCommand = 0x0039,
        DeleteCredentialResult = 0x003A,

        CredentialManagementNotification = 0x003B,

        GetDoorStateCommand = 0x0040,
        DoorStateResult = 0x0041,
        DoorStateNotification = 0x0042,

        GetLockStateCommand = 0x0044,
        LockStateResult = 0x0045,
        LockStateNotification = 0x0046,


        GetKeyCylinderStateCommand = 0x0048,
        KeyCylinderStateResult = 0x0049,
        KeyCylinderStateNotification = 0x004A,


        GetHandleStateCommand = 0x004C,
        HandleStateResult = 0x004D,
        HandleStateNotification = 0x004E,

        GetTamperStateCommand = 0x0050,
        TamperStateResult = 0x0051,
        TamperStateNotification = 0x0052,

        GetActivatorStateCommand = 0x0054,
        ActivatorStateResult = 0x0055,
        ActivatorStateNotification = 0x0056,

        GetDoorModeCommand = 0x0058,
        GetDoorModeResult = 0x0059,
        DoorModeNotification = 0x005A
    }

    /// <summary>
    /// Unknown is 0 and each later class takes the next value by position, so inserting a member
    /// shifts every value after it.
    /// </summary>
    public enum ProductClass
    {
        Unknown = 0,
        AlarmLight,
        DoorAutomatics,
        DoorAutoMotionSensor,
        ElectricStrike,
        Gateway,
        IOModule,
        KeyPad,
        KeyPadReader,
        Lock,
        MagneticDoorHolder,
        MagneticLock,
        MotionSensor,
        MotorLockController,
        PanicBar,
        PushButtonDisabled,
        PushButtonEmergency,
        PushButtonExit,
        Reader,
        SecurityLock,
        HybridLock,
        ElmechLockingInterface,
        EscapeRoute
    }

    /// <summary>
    /// Ok 1 and OkPending 2 precede Fail 3, Unavailable 4 and the specific failures 5 to 9.
    /// </summary>
    public enum Status
    {
        Unknown = 0x00,
        Ok = 0x01,
        OkPending = 0x02,
        Fail = 0x03,
        Unavailable = 0x04,
        FailTypeError = 0x05,
        FailEnumError = 0x06,
        FailUnknownId = 0x07,
        FailFormOrLen = 0x08,
        FailPermission = 0x09
    }

    /// <summary>
    /// Tamper states valued 0 to 2 by position.
    /// </summary>
    public enum TamperState
    {
        Unknown,
        NoTamper,
        Tamper
    }

    public enum TimingMode
    {
        Default,
        Time,
        Infinite
    }
}

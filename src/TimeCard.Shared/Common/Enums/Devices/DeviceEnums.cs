namespace Brabenia.TimeCard.Common.Enums.Devices
{
    /// <summary>
    /// tblDEVICE.eType of the devices whose access-control data the ZuKo update task refreshes
    /// ("ZBBa und Accessbox"), under the names the tasks use.
    /// </summary>
    public enum eDEVICETYPE
    {
        BDE = Brabenia.TimeCard.EntityFramework.DeviceType.ZetBBa,
        UniversalTerminal = Brabenia.TimeCard.EntityFramework.DeviceType.AccessBox,
    }

    /// <summary>
    /// tblAC_BOOKING.eReason of the bookings the update tasks write, under the names the tasks use
    /// (the codes of IAccessControlManagerState; TIMECARDEntities.UpdateUpdateState writes 37 and
    /// 38 for the same outcome of a terminal update).
    /// </summary>
    public enum eBOOKING_REASON
    {
        SOFTWAREUPDATE_SUCCESS = Brabenia.TimeCard.EntityFramework.IAccessControlManagerState.RC_MSG_ACCESS_HW_UPDATE_OK,
        SOFTWAREUPDATE_FAULT = Brabenia.TimeCard.EntityFramework.IAccessControlManagerState.RC_MSG_ACCESS_HW_UPDATE_FAIL,
        DATAUPDATE_FAULT = Brabenia.TimeCard.EntityFramework.IAccessControlManagerState.RC_MSG_ACCESS_DATA_UPDATE_FAIL,
    }
}

namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// tblDEVICE.eType of the terminals whose online state the terminal check watches (the check's
    /// other copies compare with 1 and 8).
    /// </summary>
    public enum eDevice
    {
        TERMINAL_3 = DeviceType.Terminal3,
        TERMINAL_VIRTUAL = DeviceType.T3Light,
    }

    /// <summary>
    /// tblAPPLICATIONMESSAGE.eType of the terminal online/offline messages (1 in the check's other
    /// copies).
    /// </summary>
    public enum eApplicationMessageType
    {
        _error = 1,
    }

    /// <summary>
    /// tblAPPLICATIONMESSAGE.eState of a new, unread message (MessageState.Created).
    /// </summary>
    public enum eApplicationMessageState
    {
        ToRead = MessageState.Created,
    }
}

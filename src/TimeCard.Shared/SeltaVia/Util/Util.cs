namespace SeltaVia.Util
{
    // The codes of the database columns the access tasks compare with; they must not change.

    /// <summary>
    /// tblAC_PERMISSION.eTimeIntervalType.
    /// </summary>
    public enum PermissionType
    {
        Day = 1
    }

    /// <summary>
    /// tblHOLIDAY.eType of the holidays on which a door is not opened by schedule.
    /// </summary>
    public enum HolidayType
    {
        Public = 1,
        ReligiousHoliday = 2,
        Company = 4,
        SchoolVacation = 6,
        Ramadan = 7
    }

    /// <summary>
    /// tblDEVICE_COMMAND.Command of a scheduled door opening of a lock (AAIpHub): 2 opens the door
    /// for the window, -2 only once a card asks for office mode.
    /// </summary>
    public enum DeviceCommand
    {
        UnoPlWithCardOpenWithEntranceData = -2,
        UnoPlWithCardOpenWithoutEntranceData = 2
    }

    /// <summary>
    /// tblDEVICE.eType of terminals served by the terminal server.
    /// </summary>
    public enum DeviceType
    {
        LegacyTerminalMultiApp = 8
    }

    /// <summary>
    /// tblAPPLICATIONMESSAGE.eType of the terminal online/offline messages.
    /// </summary>
    public enum ApplicationMessageType
    {
        Warning = 1
    }

    /// <summary>
    /// tblAPPLICATIONMESSAGE.eState of a new terminal online/offline message.
    /// </summary>
    public enum ApplicationMessageState
    {
        Warning = 1
    }
}

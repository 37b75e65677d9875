namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// The tblAPPLICATIONMESSAGE.eType values under the names the mail sending uses (numbered as
    /// MessageType).
    /// </summary>
    public enum ApplicationMessageType
    {
        ERROR = MessageType.Error,
    }

    /// <summary>
    /// The tblAPPLICATIONMESSAGE.eState values under the names the mail sending uses (numbered as
    /// MessageState).
    /// </summary>
    public enum ApplicationMessageState
    {
        NEW = MessageState.Created,
    }
}

namespace Brabenia.TimeCard.Core.Terminal.Terminal3
{
    /// <summary>
    /// The commands that the server queues for a Terminal 3 (tblDEVICE_COMMAND.Command), which
    /// the terminal fetches with its heartbeat (IsOnline). The agent's open-time task queues the
    /// door commands: 2 opens the door for the command's validity (office mode off), -2 keeps it
    /// locked again.
    /// </summary>
    public enum DeviceCommandos
    {
        DURATION_SPERRUNG = -2,
        DURATION_ERMOEGLICHUNG = 2,
    }
}

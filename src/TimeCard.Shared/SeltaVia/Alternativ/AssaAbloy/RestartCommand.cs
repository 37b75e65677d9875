namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Anweisung an das Endgerät für einen Neustart, entweder 
    /// durch SeltaVia direkt oder als Ersatz beim Betriebssystem Update.
    /// </summary>
    public class RestartCommand : Command<AAIpHub>
    {
        public PDUid PduID { get { return PDUid.RestartCommand; } }

        public RestartCommand(AAIpHub device)
            : base(device)
        {
            // The command is the op code alone. No device id or payload follows.
            this.bytes.Add((byte)PduID);
        }
    }
}

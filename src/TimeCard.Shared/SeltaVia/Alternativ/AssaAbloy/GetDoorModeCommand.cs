/*
 * Builds the frame that queries a door group's mode: one op-code byte followed by the group ID
 * bytes, with no further payload.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public class GetDoorModeCommand : Command<AAIpHub>
    {
        /// <summary>
        /// Pdu Op-Code
        /// </summary>
        public PDUid PduID
        {
            get { return PDUid.GetDoorModeCommand; }
        }

        public GetDoorModeCommand(AAIpHub device, ID groupID)
            : base(device)
        {
            bytes.Add((byte)PduID);
            bytes.AddRange(groupID.ToByteArray());
        }
    }
}

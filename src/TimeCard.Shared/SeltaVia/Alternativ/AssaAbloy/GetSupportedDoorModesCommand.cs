/*
 * Builds the frame that asks which door modes a group supports: one op-code byte followed by the
 * group ID bytes, with no other payload.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public class GetSupportedDoorModesCommand : Command<AAIpHub>
    {
        /// <summary>
        /// Pdu Op-Code
        /// </summary>
        public PDUid PduID
        {
            get { return PDUid.GetSupportedDoorModesCommand; }
        }

        public GetSupportedDoorModesCommand(AAIpHub device, ID groupID) : base(device)
        {
            bytes.Add((byte)PduID);
            bytes.AddRange(groupID.ToByteArray());
        }
    }
}

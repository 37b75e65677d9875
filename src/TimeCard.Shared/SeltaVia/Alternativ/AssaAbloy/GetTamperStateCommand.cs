/*
 * Builds the tamper-state query frame: the op-code byte followed by the device group ID bytes,
 * with nothing after them.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public class GetTamperStateCommand : Command<AAIpHub>
    {
        /// <summary>
        /// op Code
        /// </summary>
        public PDUid PduID
        {
            get { return PDUid.GetTamperStateCommand; }
        }

        public GetTamperStateCommand(AAIpHub device, ID deviceGroupID)
            : base(device)
        {
            bytes.Add((byte)PduID);
            bytes.AddRange(deviceGroupID.ToByteArray());
        }
    }
}

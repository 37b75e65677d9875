/*
 * Builds the handle-state query frame: one op-code byte, then the device group ID bytes, and
 * nothing more.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public class GetHandleStateCommand : Command<AAIpHub>
    {
        public PDUid PduID
        {
            get { return PDUid.GetHandleStateCommand; }
        }

        public GetHandleStateCommand(AAIpHub device, ID deviceGroupID)
            : base(device)
        {
            bytes.Add((byte)PduID);
            bytes.AddRange(deviceGroupID.ToByteArray());
        }
    }
}

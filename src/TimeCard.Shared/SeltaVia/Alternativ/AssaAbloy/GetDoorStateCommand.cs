/*
 * Builds the door-state query frame: the op-code byte followed by the device group ID bytes.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public class GetDoorStateCommand : Command<AAIpHub>
    {
        public PDUid PduID
        {
            get { return PDUid.GetDoorStateCommand; }
        }

        public GetDoorStateCommand(AAIpHub device, ID deviceGroupID)
            : base(device)
        {
            bytes.Add((byte)PduID);
            bytes.AddRange(deviceGroupID.ToByteArray());
        }
    }
}

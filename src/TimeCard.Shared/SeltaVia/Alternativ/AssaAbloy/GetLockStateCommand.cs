/*
 * Builds the lock-state query frame: the op-code byte followed by the device group ID bytes.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public class GetLockStateCommand : Command<AAIpHub>
    {
        public PDUid PduID
        {
            get { return PDUid.GetLockStateCommand; }
        }

        public GetLockStateCommand(AAIpHub device, ID deviceGroupID)
            : base(device)
        {
            bytes.Add((byte)PduID);
            bytes.AddRange(deviceGroupID.ToByteArray());
        }
    }
}

/*
 * Builds the key-cylinder state query frame: a single op-code byte followed by the device group ID
 * bytes, with no other fields.
 */
using System.Collections.Generic;

namespace SeltaVia.Alternativ.AssaAbloy
{
    public class GetKeyCylinderStateCommand : Command<AAIpHub>
    {
        public PDUid PduID
        {
            get { return PDUid.GetKeyCylinderStateCommand; }
        }

        public GetKeyCylinderStateCommand(AAIpHub device, ID deviceGroupID)
            : base(device)
        {
            bytes.Add((byte)PduID);
            bytes.AddRange(deviceGroupID.ToByteArray());
        }
    }
}

/*
 * Decodes a key-cylinder state message pushed by the hub. After the op-code byte is checked, a
 * device group ID is read from index 1 and the next byte is cast to KeyCylinderState. A wrong
 * op-code and a short array both end up as an ArgumentException.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
    public class KeyCylinderStateNotification : Notification<AAIpHub>
    {
        public virtual PDUid PduID
        {
            get { return PDUid.KeyCylinderStateNotification; }
        }

        public ID DeviceGroupID { get; private set; }

        public KeyCylinderState State { get; private set; }

        public KeyCylinderStateNotification(AAIpHub device, byte[] data)
            : base(device, data)
        {
        }

        public override void Parse(byte[] data)
        {
            try
            {
                if (data[0] != (byte)PduID)
                {
                    throw new InvalidOperationException("PDU Id");
                }

                int offset = 0;

                // The pre-increment skips the op-code byte; with a 3-byte ID the state is taken
                // from data[4].
                DeviceGroupID = new ID(data, ++offset);
                offset += DeviceGroupID.Length;

                State = (KeyCylinderState)data[offset++];

                base.Parse(data);
            }
            catch (ArgumentException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("DoorState/KeyCylinderStateNotification Data", ex);
            }
        }
    }
}

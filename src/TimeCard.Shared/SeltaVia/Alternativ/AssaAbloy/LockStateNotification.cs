/*
 * Decodes a lock-state message pushed by the hub. The first byte must equal LockStateNotification,
 * a group ID starts at index 1, and the byte after it becomes State before the base Parse is
 * called.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
    public class LockStateNotification : Notification<AAIpHub>
    {
        public virtual PDUid PduID
        {
            get { return PDUid.LockStateNotification; }
        }

        public ID DeviceGroupID { get; private set; }

        public LockState State { get; private set; }

        public LockStateNotification(AAIpHub device, byte[] data)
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

                DeviceGroupID = new ID(data, ++offset);
                offset += DeviceGroupID.Length;

                // The enum cast does not validate, so an unknown byte is kept as its number;
                // trailing bytes are ignored.
                State = (LockState)data[offset++];

                base.Parse(data);
            }
            catch (ArgumentException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("DoorState/LockStateNotification Data", ex);
            }
        }
    }
}

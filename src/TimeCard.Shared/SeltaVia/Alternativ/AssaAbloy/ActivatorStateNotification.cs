/*
 * Decodes an activator-state message pushed by the hub. The first byte must equal the
 * ActivatorStateNotification op-code. A group ID is then read from index 1, and the single byte
 * right after it becomes State. Any decoding failure, including a wrong op-code, reaches the
 * caller as an ArgumentException.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
    public class ActivatorStateNotification : Notification<AAIpHub>
    {
        public virtual PDUid PduID
        {
            get { return PDUid.ActivatorStateNotification; }
        }

        public ID DeviceGroupID { get; private set; }

        public ActivatorState State { get; private set; }

        public ActivatorStateNotification(AAIpHub device, byte[] data)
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

                // ++offset makes the ID start at index 1, just past the op-code byte; if the ID
                // takes 3 bytes, the state byte is read from data[4].
                DeviceGroupID = new ID(data, ++offset);
                offset += DeviceGroupID.Length;

                State = (ActivatorState)data[offset++];

                base.Parse(data);
            }
            catch (ArgumentException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("DoorState/ActivatorStateNotification Data", ex);
            }
        }
    }
}

/*
 * Decodes a handle-state message pushed by the hub. The op-code byte is matched against
 * HandleStateNotification, a group ID is read from index 1, and the byte right after it becomes
 * State. Errors during decoding surface as an ArgumentException.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
    public class HandleStateNotification : Notification<AAIpHub>
    {
        public virtual PDUid PduID
        {
            get { return PDUid.HandleStateNotification; }
        }

        public ID DeviceGroupID { get; private set; }

        public HandleState State { get; private set; }

        public HandleStateNotification(AAIpHub device, byte[] data)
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

                // ++offset reads the ID from index 1; if the ID spans 2 bytes, offset becomes 3
                // and State is read from data[3].
                DeviceGroupID = new ID(data, ++offset);
                offset += DeviceGroupID.Length;

                State = (HandleState)data[offset++];

                base.Parse(data);
            }
            catch (ArgumentException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("DoorState/HandleStateNotification Data", ex);
            }
        }
    }
}

/*
 * Decodes the reply to a handle-state query. It checks the HandleStateResult op-code, reads a
 * group ID from index 1 and takes the byte after it as State. Decoding errors reach the caller as
 * an ArgumentException.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
    public class GetHandleStateResult : Result<AAIpHub>
    {
        public PDUid PduID
        {
            get { return PDUid.HandleStateResult; }
        }

        public ID DeviceGroupID { get; private set; }

        public HandleState State { get; private set; }

        public GetHandleStateResult(AAIpHub device, byte[] data)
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

                int offset = 1;
                DeviceGroupID = new ID(data, offset);
                offset += DeviceGroupID.Length;

                // The cast does not check the value, so a byte with no HandleState name is kept as
                // its number. With a 2-byte ID this byte is data[3].
                State = (HandleState)data[offset++];

                base.Parse(data);
            }
            catch (ArgumentException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("DeviceState/GetHandleStateResult Data", ex);
            }
        }
    }
}

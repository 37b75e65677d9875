/*
 * Decodes the reply to an activator-state query. The op-code byte must equal ActivatorStateResult,
 * the group ID starts at index 1, and the byte after it is State. Failures while decoding,
 * including a wrong op-code, reach the caller as an ArgumentException.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
    public class GetActivatorStateResult : Result<AAIpHub>
    {
        public PDUid PduID
        {
            get { return PDUid.ActivatorStateResult; }
        }

        public ID DeviceGroupID { get; private set; }

        public ActivatorState State { get; private set; }

        public GetActivatorStateResult(AAIpHub device, byte[] data)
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

                // Bytes after the state byte are not read; the post-increment only leaves offset
                // pointing past it.
                State = (ActivatorState)data[offset++];

                base.Parse(data);
            }
            catch (ArgumentException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("DeviceState/GetActivatorStateResult Data", ex);
            }
        }
    }
}

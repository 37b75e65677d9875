/*
 * Decodes the reply to a tamper-state query. The first byte must equal TamperStateResult, a group
 * ID is read from index 1, and the following byte becomes State before the base Parse runs.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
    public class GetTamperStateResult : Result<AAIpHub>
    {
        public PDUid PduID
        {
            get { return PDUid.TamperStateResult; }
        }

        public ID DeviceGroupID { get; private set; }

        public TamperState State { get; private set; }

        public GetTamperStateResult(AAIpHub device, byte[] data)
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

                var offset = 1;
                DeviceGroupID = new ID(data, offset);
                offset += DeviceGroupID.Length;

                // Any bytes after this one are ignored. A short array throws here and reaches the
                // caller as an ArgumentException, not as an index error.
                State = (TamperState)data[offset++];

                base.Parse(data);
            }
            catch (ArgumentException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("DeviceState/GetTamperStateResult Data", ex);
            }
        }
    }
}

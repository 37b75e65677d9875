/*
 * Decodes the reply that lists a group's supported door modes. The op-code is checked, a group ID
 * is read from index 1, and the one byte after it is cast to DoorMode and logged.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
    public class GetSupportedDoorModesResult : Result<AAIpHub>
    {
        public PDUid PduID
        {
            get { return PDUid.GetSupportedDoorModesResult; }
        }

        public ID GroupID { get; private set; }

        public DoorMode Modes { get; private set; }

        
        public GetSupportedDoorModesResult(AAIpHub device, byte[] data)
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

                GroupID = new ID(data, 1);
                // All modes arrive in this single byte; whether it holds several flags depends on
                // how DoorMode is declared. With a 3-byte ID it is data[4].
                Modes = (DoorMode)data[1 + GroupID.Length];

                Log.Debug($"Endgerät {GroupID.Value}, DoorModes {Modes.ToString()}");
                
                base.Parse(data);
            }
            catch (ArgumentException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("DoorControl/GetSupportedDoorModesResult Data", ex);
            }
        }
    }
}

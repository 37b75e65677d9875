using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Die vom Endsystem (On-Module hardware) gesendete Antwortmeldung
    /// auf ZuKo Befehl, Smartphone Öffnung einzuleiten.
    /// </summary>
    public class DoorOpeningResult : Result<AAIpHub>
    {
        public PDUid PduID { get { return PDUid.DoorOpeningResult; } }

        /// <summary>
        /// Device ID, die vom Hub kommt.
        /// </summary>
        public ID GroupID { get; private set; }

        /// <summary>
        /// Success = ok, Anything else = Error
        /// </summary>
        public Status Result { get; private set; }

        public DoorOpeningResult(AAIpHub device, byte[] data) : base(device, data)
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

                // The layout is the op code, the group id, then one status byte. Any bytes after
                // it are ignored.
                GroupID = new ID(data, 1);
                // The cast is unchecked, so values outside Status are kept as they are.
                Result = (Status)data[1 + GroupID.Length];

                Log.Debug($"Endgerät {GroupID.Value}, Result {Result.ToString()}");

                base.Parse(data);
            }
            catch (ArgumentException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("DoorControl/DoopOpeningResult Data", ex);
            }
        }
    }
}

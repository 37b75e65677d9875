using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Die vom Endsystem (On-Module hardware) gesendete Antwortmeldung
    /// auf ZuKo Befehl, all Credentials von dem Endgert zu löschen.
    /// </summary>
    public class DeleteCredentialResult : Result<AAIpHub>
    {
        public PDUid PduID { get { return PDUid.DeleteCredentialResult; } }

        /// <summary>
        /// Device ID, die vom Hub kommt.
        /// </summary>
        public DeviceID DeviceID { get; private set; }

        /// <summary>
        /// Success = ok, Anything else = erroor
        /// </summary>
        public Status Result { get; private set; }

        public DeleteCredentialResult(AAIpHub device, byte[] data) : base(device, data)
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

                // The layout is the op code, the device id, then one status byte. Any bytes after
                // the status are ignored.
                DeviceID = new DeviceID(data, 1);
                // The status cast is unchecked, so values outside Status are kept as they are.
                Result = (Status)data[1 + DeviceID.Length];

                Log.Debug($"Endgerät {DeviceID.ID}, Result {Result.ToString()}");

                base.Parse(data);
            }
            catch (ArgumentException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("DoorControl/DeleteCredentialResult Data", ex);
            }
        }
    }
}

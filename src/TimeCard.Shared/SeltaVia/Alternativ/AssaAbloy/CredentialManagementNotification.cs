using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Meldungs des Endgerätes-Systems nach ZuKo Befehl, Credential zur Schließung zu schreiben.
    /// </summary>
    public class CredentialManagementNotification : Notification<AAIpHub>
    {
        public PDUid PduID { get { return PDUid.CredentialManagementNotification; } }

        /// <summary>
        /// Device ID des Endgerätes.
        /// </summary>
        public DeviceID DeviceID { get; private set; }

        /// <summary>
        /// SequenceNo, die vom SeltaVia bei Anfang definiert wird.
        /// </summary>
        public short SequenceNo { get; private set; }

        /// <summary>
        /// Anfang sowie Zwischenstand zwischen Zukosystem und dem Endgerät.
        /// </summary>
        public CredentialManagementNotificationType MgntNotification { get; private set; }

        public CredentialManagementNotification(AAIpHub device, byte[] data) : base(device, data)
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

                DeviceID = new DeviceID(data, 1);

                // The sequence number starts right after the device id. For example, with a 6-byte
                // device id it starts at index 7.
                int offset = DeviceID.Length + 1;
                // The sequence number is read as a 16-bit value here, and the offset then moves
                // one position.
                SequenceNo = PDU.CheckConvertInt16(data, offset++, true);

                offset++; // unused

                // Together with the skip above, the type byte is read two positions after the
                // start of the sequence number. The cast to the enum is unchecked.
                MgntNotification = (CredentialManagementNotificationType)data[offset++];

                Log.Debug("ZuKo Benachrichtigung: Gerät {0} = {1}", DeviceID.ID, MgntNotification.ToString());

                base.Parse(data);
            }
            catch (ArgumentException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("DoorControl/CredentialManagementNotification Data", ex);
            }
        }
    }
}

/*
 * Builds the outgoing frame that tells a lock to drop credentials: the op-code, the device ID
 * bytes, the sequence number as two bytes in machine byte order, a zero filler byte and the delete
 * mode byte.
 */
using System;
using SeltaVia.Alternativ.AssaAbloy.Credentials;

namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// ZuKo Befehl, alle(oder einzelne) Credential von der Schließung zu löschen.
    /// </summary>
    public class DeleteCredentialCommand : Command<AAIpHub>
    {
        /// <summary>
        /// Pdu Op-Code
        /// </summary>
        public PDUid PduID
        {
            get { return PDUid.DeleteCredentialCommand; }
        }

        public DeleteCredentialCommand(AAIpHub device, DeviceID deviceID, short sequenceNo
                                      , CredentialDeleteMode mode
                                      , BlockArray<CredentialBlock> credentials)
            : base(device)
        {
            bytes.Add((byte)PduID);
            bytes.AddRange(deviceID.ToByteArray());

            bytes.AddRange(BitConverter.GetBytes(sequenceNo));
            bytes.Add(0); // UnusedByte

            bytes.Add((byte)mode);
            // The credential list is appended only in DeleteSingle mode; for every other mode the
            // frame ends after the mode byte and credentials is not read.
            if (mode == CredentialDeleteMode.DeleteSingle)
            {
                bytes.AddRange(credentials.ToByteArray());
            }
        }
    }
}

using System;
using System.Collections.Generic;
using SeltaVia.Alternativ.AssaAbloy.Credentials;

namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Aktualisiert die Credential im Endgerät.
    /// </summary>
    public class SetCredentialCommand : Command<AAIpHub>
    {
        /// <summary>
        /// Pdu Op-Code
        /// </summary>
        public PDUid PduID
        {
            get { return PDUid.SetCredentialCommand; }
        }

        /// <param name="device">IP-ACU</param>
        /// <param name="deviceID">Endmodul-Instanz</param>
        /// <param name="sequenceNo">Laufende Nummer</param> 
        /// <param name="expireType">Credential nach der ersten(Eins) Öffnung löschen.</param>
        /// <param name="expireLimit">        
        /// expireLimit:                     
        /// expireType: 1: Delete credentials       1..17999 Credentials nach dem ersten Malöffnung löschen
        /// expireType: 2,3 Stunden                 1..17999*60 Minuten credential löschen oder in Stunden
        /// expireType: 4: Datum (seit 1.1.2000)    1 .. 496265 credential löschen bis dieses Datum Ablauft  
        /// 
        /// ACHTUNG: Firmware prüft expireType nicht ob er mit expireLimit übereinstimmt. Sollte Firmware Implementiert werden, ist es wichtig Unit-Test anzupassen. 
        /// </param>
        /// <param name="credentials">Bis zu 15 Credentials.</param>
        public SetCredentialCommand(AAIpHub device, DeviceID deviceID, short sequenceNo, ExpireType expireType, UintVar expireLimit
                                   , BlockArray<CredentialBlock> credentials)
            : base(device)
        {
            bytes.Add((byte)PduID);
            bytes.AddRange(deviceID.ToByteArray());

            // The sequence number is written in machine byte order, followed by a zero byte, the
            // same as in DeleteCredentialCommand.
            bytes.AddRange(BitConverter.GetBytes(sequenceNo));
            bytes.Add(0);// UnusedByte

            // The expire type is one byte, followed by the variable-length limit. The two are not
            // checked against each other here.
            bytes.Add((byte)expireType);
            bytes.AddRange(expireLimit.ToByteArray());

            // The credential blocks come last. Their own serialization decides how the list is
            // framed.
            bytes.AddRange(credentials.ToByteArray());
        }
    }
}

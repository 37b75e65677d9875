using System.Text;

namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Diese Nachricht wird von der IP-ACU gesendet, wenn die ZuKo Anwendung 
    /// Informationen über ein drahtloses Gerät benötigt, z.B. für die Konfiguration.
    /// </summary>
    public class GetDeviceParameterCommand : Command<AAIpHub>
    {
        /// <summary>
        /// Op-Code
        /// </summary>
        public  PDUid PduID
        {
            get { return PDUid.GetDeviceParameterCommand; }
        }

        /// <summary>
        /// Erstellt eine GetDeviceParameterCommand Instanz.
        /// </summary>
        /// <param name="device">ACU ZuKo Instanz</param>
        /// <param name="id">MAC Adresse des drahtlosen Gerätes</param>
        /// <param name="names">Die gewünschten Informationen mit GetReply.PropertyName angeben.</param>
        public GetDeviceParameterCommand(AAIpHub device, DeviceID id, BlockEnumArray<PropertyName> names)
            : base(device)
        {
            // The layout is the op code, the device id, one length byte, then the names as ASCII.
            bytes.Add((byte)PduID);
            bytes.AddRange(id.ToByteArray());

            string content = names.ToString();
            // The length is a single byte, so the names string has to stay within 255 characters
            // to match the bytes that follow.
            bytes.Add((byte)content.Length);
            bytes.AddRange(Encoding.ASCII.GetBytes(content));
            Log.Debug(names);
        }
    }
}

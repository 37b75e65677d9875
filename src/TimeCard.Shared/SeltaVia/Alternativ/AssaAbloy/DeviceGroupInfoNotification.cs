using System;
using SeltaVia.Alternativ.AssaAbloy;

namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Diese Nachricht wird von der ACU an das ZuKo Protokoll gesendet, 
    /// um die Geräte einer Gruppe zu informieren, dass es eine Änderung 
    /// in der Gerätegruppe gab.
    /// </summary>
    public class DeviceGroupInfoNotification : Notification<AAIpHub>
    {
        /// <summary>
        /// Device Group IDs
        /// </summary>
        public DeviceGroupInfo Info { get; private set; }

        /// <summary>
        /// Bit Maske zur Auswahl, wer die Änderungen von Gerät bekommt.
        /// </summary>
        public DeviceGroupInfoNotificationType ConfigType { get; private set; }

        /// <summary>
        /// Erstellt eine DeviceGroupInfoNotification Instanz.
        /// </summary>
        /// <param name="device">ACU ZuKo Instanz</param>
        /// <param name="data">Empfangene Nutzdaten (PDU Data).</param>
        public DeviceGroupInfoNotification(AAIpHub device, byte[] data)
            : base(device, data)
        {
        }
        
        /// <param name="data">Empfangene Nutzlast(PDU data).</param>
        /// <exception cref="InvalidOperationException">Wird ausgelöst, wenn die PDU ID nicht stimmt</exception>
        /// <exception cref="ArgumentException">Wird ausgelöst, wenn die Nachricht nicht richtig formatiert ist.</exception>
        public override void Parse(byte[] data)
        {
            try
            {
                // The first byte is the PDU id. This class checks it against the literal 3 rather
                // than a PDUid value, so 3 must stay equal to the id the dispatcher uses for this
                // notification.
                if (data[0] != 3)
                {
                    throw new InvalidOperationException("PDU Id");
                }

                // The group info starts right after the id byte. Its Length decides where the
                // config type byte is read.
                Info = new DeviceGroupInfo(data, 1);
                // The config type is the single byte after the group info. For example, with a
                // 5-byte group info it is read from index 6.
                ConfigType = (DeviceGroupInfoNotificationType)data[1 + Info.Length];
                Log.Debug("{0}: {1}", ConfigType.ToString(), Info);
                
                // Base parsing runs only after Info and ConfigType are set.
                base.Parse(data);
            }
            catch (ArgumentException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Configuration/DeviceGroupInfoNotification Data", ex);
            }
        }
    }
}

using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Diese Nachricht wird von der IP-ACU an die Geräte gesendet, 
    /// wenn die ACU mit ZuKo aus Sicht des Geräts zurückgesetzt (reset) wird.
    /// </summary>
    public class HelloRequest : Request<AAIpHub>
    {
        public PDUid PduID
        {
            get { return PDUid.HelloRequest; }
        }
        public Version Version { get; private set; }

        /// <summary>
        /// Erstellt eine HelloRequest Instanz.
        /// </summary>
        /// <param name="device">ACU ZuKo Instanz</param>
        /// <param name="requestdata">Empfangene Nutzdaten (PDU Data).</param>
        public HelloRequest(AAIpHub device, byte[] requestdata)
            : base(device, requestdata)
        {
        }

        /// <param name="data">Empfangene Nutzlast(PDU data).</param>
        /// <exception cref="InvalidOperationException">Wird ausgelöst, wenn die PDU ID nicht stimmt</exception>
        /// <exception cref="ArgumentException">Wird ausgelöst, wenn die Nachricht nicht richtig formatiert ist.</exception>
        public override void Parse(byte[] data)
        {
            // This check sits outside the try, so a wrong id or null data raises
            // InvalidOperationException without being wrapped.
            if (data == null || data[0] != (byte)PduID)
            {
                throw new InvalidOperationException("Invalid PDU Id");
            }
            try
            {
                // The version starts after the id byte. If it fails to parse, Device.Version keeps
                // its previous value.
                Version = new Version(data, 1);

                Device.Version = Version.CreateSystemVersion();

                Log.Debug("{0} Version: {1}", Device.Type.ToString(), Device.Version);
            }
            catch (ArgumentException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                    throw new ArgumentException("Configuration/HelloRequest Data", ex);
            }

            // Base parsing runs only after the version has been parsed successfully.
            base.Parse(data);
        }


        /// <summary>
        /// A hello means the device sees a reset, so the device list is requested again before the
        /// reply is built.
        /// </summary>
        internal override Telegram<AAIpHub> CreateResponse()
        {
            Log.Info("Daten werden verarbeitet...");
            Log.Info("Neue Geräteliste wird angefordert...");
            Device.SendGetDeviceListCommand();

            return new HelloResponse(Device);
        }
    }
}

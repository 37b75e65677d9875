using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Eine Nachricht, mit der ein Gerät (Endmodule, Slot in einem drahtlosen Gerät) 
    /// einer oder mehrere ZuKo Anwendungen (Registration, Config oder Monitoring) 
    /// Statusinformationen übermittelt.
    /// </summary>
    public class DeviceParameterNotification : Notification<AAIpHub>
    {
        /// <summary>
        /// Op-Code
        /// </summary>
        public virtual PDUid PduID
        {
            // This is virtual so GetDeviceParameterResult can reuse the same layout under its own
            // op code.
            get { return PDUid.DeviceParameterNotification; }
        }

        /// <summary>
        /// MAC Adresse des drahtlosen Gerätes oder des Endmodules.
        /// </summary>
        public DeviceID DeviceID { get; private set; }

        /// <summary>
        /// Weitere Statusinformation mit Bezug auf eine Gruppeninformation.
        /// </summary>
        public BlockArray<DeviceParameterNotfBlock> Parameters { get; private set; }

        /// <summary>
        /// Erstellt eine DeviceParameterNotification Instanz.
        /// </summary>
        /// <param name="device">ACU ZuKo Instanz</param>
        /// <param name="data">Empfangene Nutzdaten (PDU Data).</param>
        public DeviceParameterNotification(AAIpHub device, byte[] data)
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
                if (data[0] != (byte)PduID)
                {
                    throw new InvalidOperationException("PDU Id");
                }

                // The layout is the id byte, then the device id, then parameter blocks up to the
                // end of the data. There is no count field.
                int offset = 1;
                DeviceID = new DeviceID(data, offset);
                offset += DeviceID.Length;

                Parameters = new BlockArray<DeviceParameterNotfBlock>();

                // Blocks are read until the data is used up. A block that overruns the array
                // surfaces as ArgumentException. If the data holds only the id byte and the device
                // id, Parameters stays empty.
                while (offset < data.Length)
                {
                    var block = new DeviceParameterNotfBlock(data, offset);
                    Parameters.AddElement(block);
                    // The hook runs once per block, in received order, after the block has been
                    // added to Parameters.
                    ElementAdded(block);
                    offset += block.Length;
                }

                base.Parse(data);
            }
            catch (ArgumentException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Configuration/DeviceParameterNotification Data", ex);
            }
        }

        /// <summary>
        /// This is the override point for reacting to single parameters. The default only logs the
        /// name.
        /// </summary>
        protected virtual void ElementAdded(DeviceParameterNotfBlock element)
        {
            Log.Info("element added, Name = " + element.Name.Value);
        }
    }
}

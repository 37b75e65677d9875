/*
 * Decodes the device's answer to a parameter write. It checks the op-code, reads the device ID
 * from index 1, then reads a UintVar count followed by that many result blocks. Each block is
 * added to Parameters and handed to ElementAdded, which logs it only if the hub already knows a
 * device under that ID's name.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Rückgabewert für ein Gerät, um mitzuteilen, dass gewünschte Einstellung erfolgreich durchgeführt ist.
    /// </summary>
    public class SetDeviceParameterResult : Result<AAIpHub>
    {
        /// <summary>
        /// Op-Code
        /// </summary>
        public PDUid PduID
        {
            get { return PDUid.SetDeviceParameterResult; }
        }

        /// <summary>
        /// Device ID, die vom Hub kommt.
        /// </summary>
        public DeviceID DeviceID { get; private set; }

        /// <summary>
        /// Weitere Informationen.
        /// </summary>
        public BlockArray<DeviceParameterResBlock> Parameters { get; private set; }

        public SetDeviceParameterResult(AAIpHub device, byte[] data)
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

                int offset = 1;
                DeviceID = new DeviceID(data, offset);
                offset += DeviceID.Length;

                Parameters = new BlockArray<DeviceParameterResBlock>();

                // This layout carries an explicit block count instead of reading until the data
                // ends. A count of 0 reads no block and leaves Parameters empty.
                UintVar size = new UintVar(data, offset);
                offset += size.Length;
                for (int i = 0; i < size.Value; i++)
                {
                    var block = new DeviceParameterResBlock(data, offset);
                    // offset moves by each block's own length, so blocks are read back to back.
                    // Too few bytes for the counted blocks make the read throw, and the error is
                    // reported as an ArgumentException.
                    offset += block.Length;

                    Parameters.AddElement(block);
                    ElementAdded(block);
                }

                base.Parse(data);
            }
            catch (ArgumentException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Configuration/SetDeviceParameterResult Data", ex);
            }
        }

        protected virtual void ElementAdded(DeviceParameterResBlock element)
        {
            EndDevice endDevice;
            // Unknown devices are skipped without logging; the EndDevice found is used only for
            // this lookup.
            if (Device.EndDevices.TryGetValue(DeviceID.IdAsName, out endDevice))
            {
                Log.Info("Endmodul {0} meldet {1}={2}", DeviceID.IdAsName, element.Name, element.ResultAsString());
            }
        }
    }
}

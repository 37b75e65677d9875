/*
 * Reuses the parameter-notification parsing under the GetDeviceParameterResult op-code. It hooks
 * each decoded block to pick out a LockVersions byte array, builds an EndDevice from it and passes
 * it to the hub through SetDeviceVersion.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Entspricht DeviceParameterNotification.
    /// </summary>
    public class GetDeviceParameterResult : DeviceParameterNotification
    {
        /// <summary>
        /// Op-Code
        /// </summary>
        public override PDUid PduID
        {
            get { return PDUid.GetDeviceParameterResult; }
        }

        public GetDeviceParameterResult(AAIpHub device, byte[] data)
            : base(device, data)
        {
        }

        protected override void ElementAdded(DeviceParameterNotfBlock element)
        {
            if (element.Name.Value == "LockVersions"
             && element.Result == Status.Ok
             && element.Type == DeviceParameterType.BYTE_ARRAY
                )
            {
                var data = (byte[])element.Value;
                // Only a 13-byte value is used. Bytes 5 to 7 become a six-digit hex string (01,
                // 02, 0A gives "01020A"), byte 12 is stored as Version in decimal, and the device
                // ID is read from index 0.
                if (data.Length == 13)
                {
                    var vVers = $"{data[5]:X02}{data[6]:X02}{data[7]:X02}";
                    var handleStatus = data[12];
                    var id = new DeviceID(data, 0);
                    var ed = new EndDevice(id.ID, EndDeviceClass.LockUnit, vVers);
                    ed.Version = handleStatus.ToString();
                    Device.SetDeviceVersion(ed);
                }
            }
        }
    }
}

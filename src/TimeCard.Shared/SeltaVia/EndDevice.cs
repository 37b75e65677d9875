/*
 * Describes one end device behind a device box, keeping its own copy of the ID, a class defaulting
 * to Unknow and a version that starts empty.
 */
using System;

namespace SeltaVia
{




    /// <summary>
    /// Beschreibt ein End Device eines Device Boxen
    /// </summary>
    public class EndDevice
    {
        public EndDevice(byte[] deviceID, EndDeviceClass classType = EndDeviceClass.Unknow, string name = null)
        {
            this.ClassType = classType;
            this.Name = name;
            this.Version = string.Empty;

            // A null deviceID throws here; the copy keeps later edits to the caller's array out.
            this.DeviceID = new byte[deviceID.Length];
            deviceID.CopyTo(this.DeviceID, 0);
        }

        public string Name { get; set; }
        public byte[] DeviceID { get; private set; }
        public EndDeviceClass ClassType { get; protected set; }
        
        /// <summary>
        /// Device Version
        /// </summary>
        public string Version { get; set; }
            
        public override string ToString()
        {
            return String.Format("{0} ({1})", Name, ClassType.ToString());
        }
    }
}

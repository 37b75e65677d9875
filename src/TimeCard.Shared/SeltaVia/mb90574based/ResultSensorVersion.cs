/*
 * Reads two versions in the constructor from a reply of at least 23 bytes. Bytes 15 and 16 are the
 * major and minor numbers of the external sensor, and bytes 21 and 22 those of the external RFID
 * reader, each with build 0. Bytes 2 and 5 therefore become version 2.5.0.
 */
using System;

namespace SeltaVia.mb90574based
{
    public class ResultSensorVersion : ResultMB90574<MB90574Based, CommandGetSensorVersion_Part2>
    {
        public readonly Version VersionExtSensor;
        public readonly Version VersionRFIDExtern;

        public ResultSensorVersion(CommandGetSensorVersion_Part2 cmd, byte[] data) : base(cmd, data, TargetApp.ID_APPLIC)
        {
            if (data == null || data.Length < 23)
            {
                throw new ArgumentException("invalid telegram data");
            }

            this.VersionExtSensor = new Version($"{(int)data[15]}.{(int)data[16]}.0");
            this.VersionRFIDExtern = new Version($"{(int)data[21]}.{(int)data[22]}.0");
        }
        

        public override string ToString()
        {
            return string.Format("Version ExtSensor: {0}, RFIDSensor: {1}", this.VersionExtSensor, this.VersionRFIDExtern);
        }
    }
}

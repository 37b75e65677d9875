/*
 * Derives the number of RFID sensors from a reply of at least 52 bytes. The reply must start with
 * the four bytes 0x55 0x7C 0xFA 0x76. Bytes 4 to 7 select how byte 51 is read, and any layout
 * other than the three checked here throws.
 */
using System;
using System.Linq;

namespace SeltaVia.mb90574based
{
    public class ResultSensorCount : ResultMB90574<MB90574Based, CommandGetSensorCount>
    {
        public int Count { get; private set; }

        public ResultSensorCount(CommandGetSensorCount cmd, byte[] data) : base(cmd, data, TargetApp.ID_APPLIC)
        {
        }
        
        public override void Parse(byte[] data)
        {
            if(data == null || data.Length < 52)
            {
                throw new AcknowledgeException(Ack.LEN_ERROR, "invalid telegram data");
            }
            if (data[0] != 0x55 || data[1] != 0x7C || data[2] != 0xFA || data[3] != 0x76)
            {
                throw new ArgumentException("invalid telegram data");
            }

            if (data[4] == 0x00 && data[5] == 0x00 && data[6] == 0x09 && data[7] == 0x00 || 
                data[4] == 0x00 && data[5] == 0x01 && data[6] == 0x09 && data[7] == 0x00)
            {
                // In these two layouts byte 51 acts as a flag: 0 gives Count 1, and any other
                // value, such as 5, gives Count 0.
                if (data[51] == 0)
                {
                    this.Count = 1;
                }
                else
                {
                    this.Count = 0;
                }
            }
            else if (data[4] == 0x00 && data[5] == 0x03 && data[6] == 0x09 && data[7] == 0x00)
            {
                // In this layout byte 51 is the count itself, so 5 gives Count 5.
                this.Count = data[51];
            }
            else
            {
                throw new ArgumentException("invalid telegram data");
            } 

            base.Parse(data);
        }

        public override string ToString()
        {
            return string.Format("Anzahl RFIDs: {0}", this.Count);
        }
    }
}

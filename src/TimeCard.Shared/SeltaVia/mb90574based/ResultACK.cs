/*
 * Represents an acknowledge telegram in two wire formats, chosen by the device's UseESC flag. One
 * format is escape byte 27 followed by the code; the other is 0x52, 0x01, the code and 0x00. One
 * constructor builds these bytes for a given Ack, and the other parses received data. In the
 * non-escape format, parsing also recognises the two-byte reply 0xF5 0x01 and raises
 * SignatureErrorException for it.
 */
using System;

namespace SeltaVia.mb90574based
{
    public class ResultACK : TelegramMB90574<MB90574Based>
    {
        public Ack Acknowledge { get; private set; }


        public ResultACK(MB90574Based device, byte[] data) : base(device, TargetApp.ID_APPLIC)
        {
            // Parsing runs inside the constructor, so malformed data throws while the object is
            // being created.
            this.Parse(data);
        }

        public ResultACK(MB90574Based device, Ack ack) : base(device, TargetApp.ID_APPLIC)
        {
            this.Acknowledge = ack;
            if (device.UseESC)
            {
                bytes.Add(27);
                bytes.Add((byte)ack);
            }
            else
            {
                bytes.Add(0x52);
                bytes.Add(0x01);
                bytes.Add((byte)ack);
                bytes.Add(0x00);
            }
        }

        public override void Parse(byte[] data)
        {
            if (this.Device.UseESC)
            {
                if(data == null || data.Length < 2 || data[0] != 27)
                    throw new ArgumentException("Bonobox result acknowledge");
                
                this.Acknowledge = (Ack)data[1];
                
            }
            else
            {
                // This test comes before the length check, because the two-byte reply would
                // otherwise be rejected as too short with an ArgumentException.
                if(data != null && data.Length == 2 && data[0] == 0xF5 && data[1] == 1)
                {
                    throw new SignatureErrorException("ZetBB result acknowledge");
                }
                if (data == null || data.Length < 3)
                    throw new ArgumentException("ZetBB result acknowledge");
                // When parsing, the second byte may be 0x01 or 0x00, while the building
                // constructor writes only 0x01.
                if(data[0] != 0x52 || (data[1] != 0x01 && data[1] != 0x00))
                    throw new ArgumentException("ZetBB result acknowledge");

                this.Acknowledge = (Ack)data[2];
            }
            

            base.Parse(data);
        }

        public override string ToString()
        {
            return this.Acknowledge.ToString();
        }
    }

    /// <summary>
    /// Lets callers tell a signature failure apart from a malformed acknowledge, which raises
    /// ArgumentException instead.
    /// </summary>
    [Serializable]
    internal class SignatureErrorException : Exception
    {
        public SignatureErrorException()
        {
        }

        public SignatureErrorException(string message) : base(message)
        {
        }

        public SignatureErrorException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected SignatureErrorException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}

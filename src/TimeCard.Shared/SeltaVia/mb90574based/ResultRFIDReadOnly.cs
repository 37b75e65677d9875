/*
 * Decides from the reply whether the RFID reader is read-only. A reply that starts with 1, 0 and
 * is shorter than ten bytes means read-only with an empty model. Any other reply is read as an
 * ASCII model name with trailing NULs removed. Only the exact name "RFID-14443" counts as
 * writable.
 */
using System;
using System.Text;

namespace SeltaVia.mb90574based
{
    public class ResultRFIDReadOnly : ResultMB90574<MB90574Based, CommandGetRFIDReadOnly>
    {
        public bool ReadOnly { get; private set; }

        public string Model { get; private set; }

        public ResultRFIDReadOnly(CommandGetRFIDReadOnly cmd, byte[] data) : base(cmd, data, TargetApp.ID_APPLIC)
        {
        }


        public override void Parse(byte[] data)
        {
            if (data == null || data.Length < 2)
            {
                throw new AcknowledgeException (Ack.LEN_ERROR, "invalid telegram data");
            }
            if (data[0] == 1 && data[1] == 0 && data.Length < 10)
            {
                this.ReadOnly = true;
                this.Model = "";
            }
            else
            {
                try
                {
                    this.Model = new ASCIIEncoding().GetString(data).TrimEnd((char)0);
                    this.ReadOnly = !string.Equals(this.Model, "RFID-14443");
                }
                catch
                {
                    // If decoding throws, the reader is treated as read-only and Model stays
                    // unset.
                    this.ReadOnly = true;
                }
            }

            base.Parse(data);
        }

        public override string ToString()
        {
            return string.Format("ReadOnly: {0} Model: {1}", this.ReadOnly, this.Model);
        }
    }
}

/*
 * Interprets a device's reply to a request for its access-control key, comparing the returned
 * bytes with the public key held by the command. A single byte 2, or a leading 0xFF 0xFF 0xFF,
 * marks a key that is not set. For devices that are not access devices this marker is accepted
 * silently; for access devices it sets IsNotInitialized. The key counts as identical only when at
 * least 256 bytes came back and they match the public key exactly. ToString turns the three flags
 * into a status text.
 */
using System;
using System.Linq;
using NLog;

namespace SeltaVia.mb90574based
{
    public class ResultAccCheckKey : ResultMB90574<MB90574Based, CommandGetAccKey>
    {
        public bool IsAccDevice { get; private set; }
        public bool IsNotInitialized { get; private set; }
        public bool IsIdentical { get; private set; }

        public ResultAccCheckKey(CommandGetAccKey cmd, byte[] data) : base(cmd, data, TargetApp.ID_APPLIC)
        {
        }

        public override void Parse(byte[] data)
        {
            // Null data, or the single byte 1, is reported as a length error.
            if (data == null || (data.Length == 1 && data[0] == 1))
            {
                throw new AcknowledgeException(Ack.LEN_ERROR, "Invalid telegram data");
            }

            this.IsAccDevice = this.Command.IsAccDevice;

            // A non-access device that answers with the not-set marker returns here, with
            // IsNotInitialized and IsIdentical left false. Any other reply goes on and needs the
            // command's public key.
            if ((data.Length == 1 && data[0] == 2) || (data[0] == 255 && data[1] == 255 && data[2] == 255))
            {
                if(IsAccDevice == false)
                {
                    return;
                }
            }

            if (this.Command.PublicKey == null)
            {
                throw new ArgumentException("public key to check is not exists");
            }

            if ((data.Length == 1 && data[0] == 2) || (data[0] == 255 && data[1] == 255 && data[2] == 255))
            {
                this.IsNotInitialized = true;
                return; // not initialized
            }

            // SequenceEqual compares length as well as content, so a reply longer or shorter than
            // the stored key is never identical.
            this.IsIdentical = (data.Length >= 256) && this.Command.PublicKey.SequenceEqual(data);

            Log.Trace(Hex.Dump(data, 16, true, true, true));
            Log.Trace(Hex.Dump(this.Command.PublicKey, 16, true, true, true));

            base.Parse(data);
        }

        public override string ToString()
        {
            if (!this.IsAccDevice)
            {
                return "Kein ZuKo Terminal";
            }

            if (this.IsNotInitialized)
            {
                return "ZuKo Schlüssel nicht initialisiert.";
            }

            return string.Format("ZuKo Schlüssel {0}identisch", this.IsIdentical ? "" : "nicht ");
        }
    }
}

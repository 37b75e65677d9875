using System.Collections.Generic;
using Brabenia.TimeCard.EntityFramework;

namespace SeltaVia
{
    /// <summary>
    /// Base of every telegram exchanged with a device: the bytes of the telegram, the device it
    /// belongs to and that device's logger. Outgoing telegrams fill <c>bytes</c> in their
    /// constructor; incoming ones are decoded by <see cref="Parse"/>.
    /// </summary>
    public abstract class Telegram<T> : PDU where T : Device
    {
        /// <summary>
        /// The device the telegram is sent to or was received from.
        /// </summary>
        public T Device { get; private set; }

        /// <summary>
        /// The logger of the device, so each telegram writes to its device's log stream.
        /// </summary>
        protected NLog.Logger Log { get; private set; }

        #region constructor
        protected Telegram(T device)
        {
            Device = device;
            Log = device != null ? device.Log : NLog.LogManager.GetLogger(GetType().Name);
        }

        /// <summary>
        /// Builds a telegram from received data; the data is decoded by Parse.
        /// </summary>
        protected Telegram(T device, byte[] data)
            : this(device)
        {
            Parse(data);
        }
        #endregion

        /// <summary>
        /// Number of bytes of the telegram.
        /// </summary>
        public int Length
        {
            get { return bytes.Count; }
        }

        public byte[] ToArray()
        {
            return bytes.ToArray();
        }

        /// <summary>
        /// Decodes received data. Subclasses decode their fields and then call the base, which
        /// keeps the received bytes as the bytes of the telegram.
        /// </summary>
        public virtual void Parse(byte[] data)
        {
            bytes.Clear();
            if (data != null)
                bytes.AddRange(data);
        }

        /// <summary>
        /// Decodes the device's answer to a command.
        /// </summary>
        internal virtual void ParseResult(byte[] data)
        {
            Parse(data);
        }

        /// <summary>
        /// The telegram to send in reply, or null when nothing is sent.
        /// </summary>
        internal virtual Telegram<T> CreateResponse()
        {
            return null;
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", GetType().Name, System.BitConverter.ToString(bytes.ToArray()));
        }
    }
}

namespace SeltaVia
{
    /// <summary>
    /// A daily window (minutes after midnight) in which the door stays locked, with its weekday
    /// flag: bits 0-6 Sunday..Saturday, bit 7 = in use.
    /// </summary>
    public class CloseTimeWithFlag
    {
        public CloseTimeWithFlag(short from, short to, byte flag)
        {
            From = from;
            To = to;
            Flag = flag;
        }

        public short From { get; private set; }
        public short To { get; private set; }
        public byte Flag { get; private set; }

        /// <summary>
        /// 4 bytes, a little-endian word: from in bits 0-11, to in bits 12-23, flag in bits 24-31.
        /// </summary>
        public byte[] GetBytes()
        {
            int word = (From & 0xFFF) | ((To & 0xFFF) << 12);
            return new byte[] { (byte)word, (byte)(word >> 8), (byte)(word >> 16), Flag };
        }
    }
}

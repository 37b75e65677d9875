using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Helpers for reading PDU fields. Multi-byte fields are read in network order (big-endian),
    /// the order of the frame length and of UintVar; <c>littleEndian</c> reads a field that the
    /// other side writes in the machine order of BitConverter (TimeAA's UTC offset, SHORT
    /// parameters).
    /// </summary>
    public static class PDU
    {
        /// <summary>
        /// The continuation flag of a UintVar byte.
        /// </summary>
        public const byte BIT_7 = 0x80;

        /// <summary>
        /// Reads an Int16 at index; throws ArgumentException when the data ends before it.
        /// </summary>
        public static Int16 CheckConvertInt16(byte[] data, int index, bool littleEndian = false)
        {
            return (Int16)Read(data, index, 2, littleEndian);
        }

        /// <summary>
        /// Reads an Int32 at index; throws ArgumentException when the data ends before it.
        /// </summary>
        public static Int32 CheckConvertInt32(byte[] data, int index, bool littleEndian = false)
        {
            return (Int32)Read(data, index, 4, littleEndian);
        }

        private static long Read(byte[] data, int index, int size, bool littleEndian)
        {
            if (data == null || index < 0 || data.Length - index < size)
                throw new ArgumentException(string.Format("PDU: {0} Byte(s) ab Index {1} nicht vorhanden", size, index));

            long value = 0;
            for (int i = 0; i < size; i++)
            {
                int b = data[index + (littleEndian ? size - 1 - i : i)];
                value = (value << 8) | (uint)b;
            }
            return value;
        }
    }
}

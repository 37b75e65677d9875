/*
 * Static helpers that convert between bytes, hex text, integers and bit lists, and that split,
 * slice, join and reverse byte arrays. They keep no state between calls. Some build on others:
 * GetByteArrayFromInt slices its four bytes with GetBytesWithRange, and the little-endian
 * IntToHEXString formats through ByteArrayToHexString. Hex output comes in three forms: uppercase
 * with a "0x" prefix, uppercase without one, and lowercase without one.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.IO.Ports;

namespace Brabenia.TimeCard.Utilities
{
    /// <summary>
    /// Extension function to byte array
    /// </summary>
    public static class BytesExtensions
    {
        /// <summary>
        /// Converts a sequence of bytes into its hexadecimal string representation
        /// </summary>
        /// <param name="bytes">Bytes sequence to convert</param>
        /// <returns>The hexadecimal string representing the given bytes</returns>
        public static string ToHexadecimalString(this IEnumerable<byte> bytes)
        {
            // An empty sequence gives just "0x".
            return "0x" + string.Concat(bytes.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// "1A 2B" gives {0x1A, 0x2B}; with swap the two digits of each pair change places first,
        /// giving {0xA1, 0xB2}. A character that is not a hex digit makes Convert.ToByte throw.
        /// </summary>
        public static byte[] HexStringToByteArray(String hex, bool swap = false)
        {
            hex = hex.Replace(" ", "");
            // The check comes after the spaces are removed, so only the digits themselves are
            // counted.
            if (hex.Length % 2 == 1) throw new Exception("The binary key cannot have an odd number of digits");

            if (!swap)
            {
                return Enumerable.Range(0, hex.Length)
                     .Where(x => x % 2 == 0)
                     .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                     .ToArray();
            }

            return Enumerable.Range(0, hex.Length)
                     .Where(x => x % 2 == 0)
                     .Select(x => Convert.ToByte(new string(hex.Substring(x, 2).Reverse().ToArray()), 16))
                     .ToArray();

        }

        /// <summary>
        /// Character codes below 58 are taken as '0' to '9', codes below 97 as 'A' to 'F', and the
        /// rest as 'a' to 'f', so 'B' (66) and 'b' (98) both give 11.
        /// </summary>
        public static int GetHexVal(char hex)
        {
            int val = (int)hex;
            return val - (val < 58 ? 48 : (val < 97 ? 55 : 87));
        }

        /// <summary>
        /// Uppercase hex padded with zeros on the left and never shortened, so 255 with padding 4
        /// gives "00FF".
        /// </summary>
        public static string IntToHEXString(int value, int padding)
        {
            string str = value.ToString("X");
            while (str.Length < padding)
                str = "0" + str;

            return str;
        }

        public static string RemoveSpacesFromString(string str)
        {
            // Removes every occurrence of the text "null" as well as every space.
            return (str.Replace(" ", "").Replace("null", ""));
        }

        /// <summary>
        /// Lowercase hex without a prefix; null and empty input both give an empty string.
        /// </summary>
        public static String ByteArrayToHexString(byte[] a)
        {
            if (a == null || a.Length <= 0)
            {
                return "";
            }

            StringBuilder stringBuilder = new StringBuilder(a.Length * 2);
            foreach (byte b in a)
                stringBuilder.AppendFormat("{0:x2}", b);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Ten bytes with a chunk size of 4 give chunks of 4, 4 and 2; eight bytes give two chunks
        /// of 4; empty input gives an empty list. A positive chunk size is expected.
        /// </summary>
        public static List<byte[]> GenerateChunksFromArray(byte[] original_data, int max_chunk_size)
        {
            List<byte> ld = new List<byte>(original_data);
            List<byte[]> result = new List<byte[]>();

            while (ld.Count > max_chunk_size)
            {
                result.Add(ld.GetRange(0, max_chunk_size).ToArray());
                ld.RemoveRange(0, max_chunk_size);
            }

            if (ld.Count > 0)
            {
                result.Add(ld.ToArray());
            }
            return result;
        }

        /// <summary>
        /// Start 1 and length 2 on a four-byte array copies bytes 1 and 2; a range that runs past
        /// the end returns null instead of throwing.
        /// </summary>
        public static byte[] GetBytesWithRange(int start, int lenght, byte[] array)
        {
            byte[] result = new byte[lenght];

            if (array.Length >= (start + lenght))
                //den ganzen Buffer kopieren oder nur den Teil von [1,+lenght)
                System.Array.Copy(array, start, result, 0, lenght);
            else
                return null;

            return result;
        }

        /// <summary>
        /// Keeps the text from two characters after the first "&gt;", skipping that sign and the
        /// one character after it, so "abc&gt; xyz" gives "xyz". Without a "&gt;" the text comes
        /// back unchanged, and when "&gt;" is the last character start is past the end, so the text
        /// is also unchanged.
        /// </summary>
        public static String GetUUIDasStringFromIOSIdentifier(String p)
        {
            String uuid = p;
            int id = uuid.IndexOf(">");
            if (id > -1)
            {
                int start = id + 2;

                if (start <= uuid.Length)
                    uuid = uuid.Substring(start);
            }

            return uuid;
        }

        public static byte[] AppendByteArray(byte[] start, byte[] toAppend)
        {
            byte[] result = new byte[start.Length + toAppend.Length];

            int i = 0;
            foreach (byte b in start)
            {
                result[i] = b;
                i++;
            }

            foreach (byte b in toAppend)
            {
                result[i] = b;
                i++;
            }
            return result;
        }



        /// <summary>
        /// 5 gives "00000101", so the list reads false five times, then true, false, true.
        /// </summary>
        public static List<Boolean> GetBitsFromByte(byte b)
        {
            BitArray placeholder = new BitArray(b);

            Boolean[] bits = new Boolean[8];
            String bitRepresentation = Convert.ToString(b, 2).PadLeft(8, '0'); ;

            List<Boolean> retVal = new List<Boolean>();
            retVal.AddRange(bits);

            int i = 0;
            foreach (Boolean b1 in bits)
            {
                // The list starts with the most significant bit, and each entry is true where that
                // bit is 1.
                retVal[i] = (bitRepresentation[i] == '1');
                i++;
            }

            return retVal;
        }

        /// <summary>
        /// The shifts put the low byte first on any machine, so 0x01020304 with arrayLen 2 gives
        /// {0x04, 0x03}; an arrayLen above 4 makes GetBytesWithRange return null.
        /// </summary>
        public static byte[] GetByteArrayFromInt(int i, int arrayLen)
        {
            byte[] fourByte = new byte[4];
            fourByte[0] = (byte)(i & 0xFF);
            fourByte[1] = (byte)((i >> 8) & 0xFF);
            fourByte[2] = (byte)((i >> 16) & 0xFF);
            fourByte[3] = (byte)((i >> 24) & 0xFF);

            return GetBytesWithRange(0, arrayLen, fourByte);
        }

        /// <summary>
        /// Shorter arrays are padded with zero bytes at the end to the next size BitConverter
        /// reads, and BitConverter reads them in the machine's byte order. Any length outside 1 to
        /// 8, including an empty array, throws.
        /// </summary>
        public static Int64 ByteArrayToLong(byte[] array)
        {
            switch (array.Length)
            {
                case 1:
                    return BitConverter.ToInt16(array.Concat(new byte[1]).ToArray(), 0);
                case 2:
                    return BitConverter.ToInt16(array, 0);
                case 3:
                    return BitConverter.ToInt32(array.Concat(new byte[1]).ToArray(), 0);
                case 4:
                    return BitConverter.ToInt32(array, 0);
                case 5:
                    return BitConverter.ToInt64(array.Concat(new byte[3]).ToArray(), 0);
                case 6:
                    return BitConverter.ToInt64(array.Concat(new byte[2]).ToArray(), 0);
                case 7:
                    return BitConverter.ToInt64(array.Concat(new byte[1]).ToArray(), 0);
                case 8:
                    return BitConverter.ToInt64(array, 0);
                default:
                    throw new Exception("Can't Convert array with array.Lenght larger than 8");
            }
        }

        /// <summary>
        /// With value 0x1234 and padding 4, the normal form gives "1234" and padding 6 gives
        /// "001234"; the little-endian form on a little-endian machine starts from "34120000" and
        /// is cut to "3412".
        /// </summary>
        public static string IntToHEXString(int value, int padding, bool littleEndian)
        {

            // A padding below 2 always switches to the little-endian form.
            if (padding < 2)
                littleEndian = true;


            String result = null;

            byte[] b = BitConverter.GetBytes(value);
            if (!littleEndian)
            {
                // Without littleEndian the normal uppercase hex digits are used; longer values are
                // cut from the left and shorter ones padded with "0" on the left.
                result = value.ToString("X2");
            }
            else
            {
                // The lowercase hex of the bytes in memory order, low byte first on little-endian
                // machines; cut from the right and padded with "0" on the right.
                result = ByteArrayToHexString(b);
            }

            // Cutting happens before padding, so the result always has exactly padding characters.
            while (result.Length > padding)
            {
                if (littleEndian)
                    result = result.Substring(0, (result.Length - 1));
                else
                    result = result.Substring(1);
            }


            while (result.Length < padding)
            {
                if (littleEndian)
                    result += "0";
                else
                    result = "0" + result;
            }
            return result;
        }

        /// <summary>
        /// Swaps from both ends toward the middle in place and returns the same array, so the
        /// caller's array is changed; the middle byte of an odd-length array swaps with itself.
        /// </summary>
        public static byte[] ReverseByteArray(byte[] array)
        {
            int front = 0;
            int back = array.Length - 1;
            while (front <= back)
            {
                byte swapped = array[front];
                array[front] = array[back];
                array[back] = swapped;
                ++front;
                --back;
            }
            return array;
        }
    }
}

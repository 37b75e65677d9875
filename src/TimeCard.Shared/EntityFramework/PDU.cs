using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// A protocol data unit: the bytes of one telegram as they go on the wire, and the text
    /// conversion the device records use.
    /// </summary>
    public abstract class PDU
    {
        public List<byte> bytes = new List<byte>();

        /// <summary>
        /// Converts a text to the ASCII bytes that the terminals display. German umlauts and ß are
        /// written out (ä → ae, ß → ss), other letters lose their accents, and what is left outside
        /// ASCII becomes '?'. A null text gives an empty array.
        /// </summary>
        public static byte[] UTF8toASCIIByteArray(string text)
        {
            if (string.IsNullOrEmpty(text))
                return new byte[0];

            var sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                switch (c)
                {
                    case 'ä': sb.Append("ae"); break;
                    case 'ö': sb.Append("oe"); break;
                    case 'ü': sb.Append("ue"); break;
                    case 'Ä': sb.Append("Ae"); break;
                    case 'Ö': sb.Append("Oe"); break;
                    case 'Ü': sb.Append("Ue"); break;
                    case 'ß': sb.Append("ss"); break;
                    default:
                        if (c < 128)
                        {
                            sb.Append(c);
                            break;
                        }
                        // e.g. é → e: the base letter of the decomposed form, if it is ASCII.
                        string d = c.ToString().Normalize(NormalizationForm.FormD);
                        sb.Append(d.Length > 0 && d[0] < 128 && CharUnicodeInfo.GetUnicodeCategory(d[0]) != UnicodeCategory.NonSpacingMark ? d[0] : '?');
                        break;
                }
            }
            return Encoding.ASCII.GetBytes(sb.ToString());
        }
    }
}

using System.Text;

namespace SeltaVia
{
    /// <summary>
    /// Hex dump of telegram data for the trace log.
    /// </summary>
    public static class Hex
    {
        /// <summary>
        /// Writes bytesPerLine bytes per line as hex pairs. writeLineNo puts the offset of the line
        /// in front, hideZero writes ".." for a zero byte, and writeChar appends the printable
        /// characters of the line (others as '.').
        /// Example (16, true, true, true): "0000: 52 01 .. .. 41  R...A".
        /// </summary>
        public static string Dump(byte[] data, int bytesPerLine, bool writeLineNo = false, bool hideZero = false, bool writeChar = false)
        {
            if (data == null)
                return string.Empty;
            if (bytesPerLine < 1)
                bytesPerLine = 16;

            var sb = new StringBuilder();
            for (int line = 0; line < data.Length; line += bytesPerLine)
            {
                if (line > 0)
                    sb.AppendLine();
                if (writeLineNo)
                    sb.AppendFormat("{0:X4}: ", line);

                int count = System.Math.Min(bytesPerLine, data.Length - line);
                for (int i = 0; i < bytesPerLine; i++)
                {
                    if (i < count)
                        sb.Append(hideZero && data[line + i] == 0 ? ".." : data[line + i].ToString("X2"));
                    else if (writeChar)
                        sb.Append("  ");
                    if (i < bytesPerLine - 1 && (i < count - 1 || writeChar))
                        sb.Append(' ');
                }

                if (writeChar)
                {
                    sb.Append("  ");
                    for (int i = 0; i < count; i++)
                    {
                        byte b = data[line + i];
                        sb.Append(b >= 0x20 && b < 0x7F ? (char)b : '.');
                    }
                }
            }
            return sb.ToString();
        }
    }
}

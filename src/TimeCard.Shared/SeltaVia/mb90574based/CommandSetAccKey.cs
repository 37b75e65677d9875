/*
 * CommandSetAccKey sends five fixed bytes followed by the public key to the kernel;
 * CommandSetFirstLineText builds a zero-terminated 21-character line with the left text at the
 * start and the right text pushed to the end.
 */
using System.Linq;
using System.Text;

namespace SeltaVia.mb90574based
{
  public class CommandSetAccKey : CommandMB90574<MB90574Based>
  {
    public CommandSetAccKey (MB90574Based device, byte[] PublicKey) : base(
      device,
      TargetApp.ID_KERNEL)
    {
      bytes.AddRange (new byte[] {0x8, 0x6, 0x0, 0x0, 0x1}.ToArray ());
      bytes.AddRange (PublicKey);
    }
  }

    public class CommandSetFirstLineText : CommandMB90574<MB90574Based>
    {
        public static readonly ushort LINE_LENGTH = 21;

        public CommandSetFirstLineText(MB90574Based device, string strLeft, string strRight)
            : this(device, strLeft, strRight, Encoding.UTF8)
        { }

        public CommandSetFirstLineText(MB90574Based device, string strLeft, string strRight, Encoding enc) : base(device,
            TargetApp.ID_APPLIC)
        {
            bytes.Add((byte)0x02);
            bytes.Add((byte)0x2C);

            var str = strLeft + " " + strRight; //fill

            // "AB" and "CD" become "AB", 17 spaces, "CD"; a longer text is cut to 21 characters
            // instead.
            while (str.Length<LINE_LENGTH)
                str = str.Insert(strLeft.Length, " ");

            str = str.Substring(0, LINE_LENGTH); //cut

            str = str + '\x000'; //zero terminated

            byte[] tmp;
            // Only Encoding.UTF8 itself, compared by reference, selects UTF-8; any other encoding
            // falls back to ASCII.
            if (enc == Encoding.UTF8)
                tmp = Encoding.UTF8.GetBytes(str);
            else
                tmp = Encoding.ASCII.GetBytes(str);

            bytes.AddRange(tmp);
        }
    }
}

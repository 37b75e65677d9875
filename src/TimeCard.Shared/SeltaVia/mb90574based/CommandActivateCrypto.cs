/*
 * Sends a fixed three-byte kernel command and copies the 256-byte reply into CryptedSession.
 */
using System;

namespace SeltaVia.mb90574based
{
  public class CommandActivateCrypto : CommandMB90574<MB90574Based>
  {
        public readonly byte[] CryptedSession = new byte[256];
        public CommandActivateCrypto (MB90574Based device) : base(device, TargetApp.ID_KERNEL)
    {
      bytes.Add ((byte) 11);
      bytes.Add ((byte) 6);
      bytes.Add ((byte) 0);
    }

    internal override void ParseResult (byte[] data)
        {
            // A null reply, or one not exactly 256 bytes long, throws before the copy, so
            // CryptedSession keeps its previous contents.
            if (data == null || data.Length != CryptedSession.Length)
            {
                throw new ArgumentException ("invalid session decrypt data");
        }
            Array.Copy(data, 0, CryptedSession, 0, CryptedSession.Length);
        }
    }
}

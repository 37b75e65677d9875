/*
 * Builds a random byte array of ASCII character codes, each drawn with SecureRandom from a
 * caller-given or default alphabet.
 */
using Org.BouncyCastle.Security;
using System;

namespace Brabenia.TimeCard.TerminalServer.Controllers.Terminal
{
    public class ByteUtilities
    {
        public static byte[] RandomString(int length, String alphabet = null)
        {
            // A null alphabet falls back to this default, while an empty one makes Next(0, 0)
            // return 0 and the index throw.
            if (alphabet == null) alphabet = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNOPQRSTUVWXYZ0123456789";
            Random random = new SecureRandom();
            byte[] cryptString = new byte[length];
            for (int i = length - 1; i >= 0; i--)
            {
                cryptString[i] = (byte)alphabet[random.Next(0, alphabet.Length)];
            }
            return cryptString;
        }
    }
}

/*
 * Encrypts and decrypts byte arrays with AES in CBC mode through BouncyCastle. The key is the
 * SHA-256 hash of the PIN's first 16 bytes, and every call uses the same fixed IV. Encryption
 * first pads the input with zeros to a power-of-two length, so the unpadded block cipher always
 * gets whole 16-byte blocks. Decryption returns that padded length unchanged, so trailing zero
 * bytes stay in the result.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Brabenia.TimeCard.TerminalServer.Controllers.Terminal
{
    public class AES : IAES
    {
        /// <summary>
        /// Its UTF-8 bytes serve as the CBC IV for both directions, so this string must stay 16
        /// bytes long and be identical on both sides.
        /// </summary>
        private static readonly String IV = "ichbineininizial";

        public byte[] BCEncrypt(String input, String pin)
        {
            return BCEncrypt(Encoding.UTF8.GetBytes(input), Encoding.UTF8.GetBytes(pin));
        }

        public byte[] BCDecrypt(byte[] input, String pin)
        {
            return BCDecryptsTATIC(input, Encoding.UTF8.GetBytes(pin));
        }

        public static byte[] BCEncrypt(byte[] input, byte[] pin)
        {
            var secureRandom = new SecureRandom();
            var iv = Encoding.UTF8.GetBytes(IV);
            var engine = new AesEngine();
            // Empty input skips padding and gives an empty result, and lengths that are already a
            // power of two of at least 16, such as 32 or 64, pass through unchanged.
            if (input.Length > 0 && (Math.Log(input.Length, 2) % 1 != 0 || input.Length < 16))
            {
                // Rounds up to the next power of two, with a minimum of 16. For example, 20 bytes
                // gives ceil(log2 20) = 5, so 32 bytes, and 10 bytes gives 16. The extra bytes are
                // zero.
                var size = Math.Max(16, Math.Pow(2, Math.Ceiling(Math.Log(input.Length) / Math.Log(2))));
                var tempinput = new byte[(int)size];
                Array.Copy(input, 0, tempinput, 0, input.Length);
                input = tempinput;
            }
            using (var sha256 = SHA256.Create())
            {
                // Only the first 16 PIN bytes count, so PINs sharing that prefix give the same
                // key. The 32-byte hash makes this AES-256.
                byte[] key = sha256.ComputeHash(pin.ToArray().Take(16).ToArray());
                // There is no padding scheme, so input whose length is not a multiple of 16 makes
                // DoFinal fail.
                var cipher = new BufferedBlockCipher(new CbcBlockCipher(engine));
                var keyParam = new KeyParameter(key);

                var keyParamWithIV = new ParametersWithIV(keyParam, iv, 0, iv.Length);
                cipher.Init(true, keyParamWithIV);

                return byteOperations(cipher, input);
            }
        }

        public static byte[] BCDecryptsTATIC(byte[] input, byte[] pin)
        {
            var secureRandom = new SecureRandom();
            var iv = Encoding.UTF8.GetBytes(IV);
            var engine = new AesEngine();
            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] key = sha256.ComputeHash(pin.ToArray().Take(16).ToArray());

                var cipher = new BufferedBlockCipher(new CbcBlockCipher(engine));
                var keyParam = new KeyParameter(key);

                var keyParamWithIV = new ParametersWithIV(keyParam, iv, 0, iv.Length);
                cipher.Init(false, keyParamWithIV);
                return byteOperations(cipher, input);
            }
        }

        /// <summary>
        /// The output has the input's length because no padding is added or removed. ProcessBytes
        /// returns how many bytes it wrote, and DoFinal writes any remaining block after them.
        /// </summary>
        private static byte[] byteOperations(BufferedBlockCipher cipher, byte[] input)
        {
            var outputBytes = new byte[input.Length];

            var length = cipher.ProcessBytes(input, outputBytes, 0);

            cipher.DoFinal(outputBytes, length);

            return outputBytes;
        }

        /// <summary>
        /// Returns the ASCII codes of characters drawn uniformly from the alphabet, one per
        /// position. A negative length throws when the array is created.
        /// </summary>
        public static byte[] RandomString(int length)
        {
            Random random = new SecureRandom();
            string str = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNOPQRSTUVWXYZ0123456789";
            byte[] crypted = new byte[length];
            for (int i = length - 1; i >= 0; i--)
            {
                crypted[i] = (byte)str[random.Next(0, str.Length)];
            }
            return crypted;
        }
    }
}

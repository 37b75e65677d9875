using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Brabenia.TimeCard.Core
{
    public abstract class CryptoUtils
    {
        // placeholder value: set the real 16-byte key
        public static readonly byte[] OBFUSCATING_SECRET = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Result is uppercase hex with no spaces, two characters per ciphertext byte. For example,
        /// a 5-character ASCII string pads to one 16-byte block and gives 32 hex characters.
        /// </summary>
        public static string EncryptString(string plainText)
        {
            return ByteArrayToHexString(EncryptStringToBytes(plainText, OBFUSCATING_SECRET));
        }

        public static byte[] EncryptString(string plainText, byte[] key)
        {
            return EncryptStringToBytes(plainText, key);
        }

        /// <summary>
        /// Throws ArgumentNullException for a null or empty input or key. The key must be 16, 24 or
        /// 32 bytes, or the Key setter throws. Output is the input length rounded up to the next
        /// multiple of 16, with a full extra block when the input is already a multiple: 5 bytes
        /// give 16, and 16 bytes give 32.
        /// </summary>
        public static byte[] EncryptBytes(byte[] plainText, byte[] Key, byte[] IV = null)
        {
            // Check arguments. 
            if (plainText == null || plainText.Length <= 0 || Key == null || Key.Length <= 0)
                throw new ArgumentNullException("input parameter");

            // An empty IV array is treated like null. A non-empty IV whose length is not 16 bytes
            // is rejected by the IV setter.
            if (IV == null || IV.Length <= 0)
            {
                // for compatability reason set to 16 * 0 bytes
                IV = new byte[16];
            }

            byte[] encrypted;
            // Create an RijndaelManaged object 
            // with the specified key and IV.
            using (System.Security.Cryptography.RijndaelManaged rijAlg = new System.Security.Cryptography.RijndaelManaged())
            {
                rijAlg.Mode = System.Security.Cryptography.CipherMode.CBC;

                rijAlg.Key = Key;
                rijAlg.IV = IV;
                rijAlg.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

                // Create an encryptor to perform the stream transform.
                System.Security.Cryptography.ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for encryption. 
                using (System.IO.MemoryStream msEncrypt = new System.IO.MemoryStream())
                {
                    using (System.Security.Cryptography.CryptoStream csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        //Write all data to the stream.
                        csEncrypt.Write(plainText, 0, plainText.Length);
                        // FlushFinalBlock writes the padded last block into msEncrypt; calling
                        // ToArray before it would miss that block.
                        csEncrypt.FlushFinalBlock();
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }


            // Return the encrypted bytes from the memory stream. 
            return encrypted;
        }

        /// <summary>
        /// Reverses EncryptBytes with the same key and IV. Padding is left at the library default,
        /// PKCS7, and is stripped while reading. Under C# overload rules, a two-argument call
        /// DecryptBytes(cipher, key) binds to the string-returning overload below, so this one is
        /// reached only when an IV is passed.
        /// </summary>
        public static byte[] DecryptBytes(byte[] cipherText, byte[] Key, byte[] IV = null)
        {
            // Check arguments. 
            if (cipherText == null || cipherText.Length <= 0 || Key == null || Key.Length <= 0)
                throw new ArgumentNullException("input parameter");

            if (IV == null || IV.Length <= 0)
            {
                // for compatability reason set to 16 * 0 bytes
                IV = new byte[16];
            }

            // Declare the array used to hold 
            // the decrypted bytes.
            byte[] decBytes = null;

            // Create an RijndaelManaged object 
            // with the specified key and IV.
            using (System.Security.Cryptography.RijndaelManaged rijAlg = new System.Security.Cryptography.RijndaelManaged())
            {
                rijAlg.Mode = System.Security.Cryptography.CipherMode.CBC;
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create a decrytor to perform the stream transform.
                System.Security.Cryptography.ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for decryption. 
                using (System.IO.MemoryStream msDecrypt = new System.IO.MemoryStream(cipherText))
                {
                    using (System.Security.Cryptography.CryptoStream csDecrypt = new System.Security.Cryptography.CryptoStream(msDecrypt, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
                    {
                        using (System.IO.MemoryStream msPlain = new System.IO.MemoryStream())
                        {
                            // CopyTo drains the decrypting stream. A wrong key or IV usually
                            // surfaces here as a CryptographicException about invalid padding.
                            csDecrypt.CopyTo(msPlain);
                            decBytes = msPlain.ToArray();
                        }
                    }
                }
            }

            return decBytes;
        }

        /// <summary>
        /// Same scheme as EncryptBytes, but the text goes through a StreamWriter whose default
        /// encoding is UTF-8 without a byte order mark. DecryptStringFromBytes therefore reads it
        /// back unchanged. An empty string is rejected rather than encrypted.
        /// </summary>
        public static byte[] EncryptStringToBytes(string plainText, byte[] Key, byte[] IV = null)
        {
            // Check arguments. 
            if (plainText == null || plainText.Length <= 0 || Key == null || Key.Length <= 0)
                throw new ArgumentNullException("input parameter");

            if (IV == null || IV.Length <= 0)
            {
                // for compatability reason set to 16 * 0 bytes
                IV = new byte[16];
            }

            byte[] encrypted;
            // Create an RijndaelManaged object 
            // with the specified key and IV.
            using (System.Security.Cryptography.RijndaelManaged rijAlg = new System.Security.Cryptography.RijndaelManaged())
            {
                rijAlg.Mode = System.Security.Cryptography.CipherMode.CBC;

                rijAlg.Key = Key;
                rijAlg.IV = IV;
                rijAlg.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

                // Create an encryptor to perform the stream transform.
                System.Security.Cryptography.ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for encryption. 
                using (System.IO.MemoryStream msEncrypt = new System.IO.MemoryStream())
                {
                    using (System.Security.Cryptography.CryptoStream csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        // Disposing the writer flushes it and closes csEncrypt, which writes the
                        // final padded block. It also closes msEncrypt, but MemoryStream.ToArray
                        // still works after closing, so the ToArray call must stay after this
                        // block.
                        using (System.IO.StreamWriter swEncrypt = new System.IO.StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }


            // Return the encrypted bytes from the memory stream. 
            return encrypted;
        }


        /// <summary>
        /// Expects hex as produced by ByteArrayToHexString; spaces and lowercase are accepted, as
        /// HexStringToByteArray normalises them.
        /// </summary>
        public static string DecryptString(string cipherText, byte[] key)
        {
            byte[] cipherArray = HexStringToByteArray(cipherText);
            return DecryptStringFromBytes(cipherArray, key);
        }

        public static string DecryptString(string cipherText)
        {
            return DecryptStringFromBytes(HexStringToByteArray(cipherText), OBFUSCATING_SECRET);
        }

        /// <summary>
        /// Parses hex pairs like HexStringToByteArray, but returns null for null, empty or
        /// odd-length input. The length test runs before Trim.
        /// </summary>
        public static byte[] StringToByteArray(string str)
        {
            if (str == null || str.Length % 2 != 0 || str.Length == 0)
                return null;

            str = str.Trim();

            byte[] data_array = new byte[str.Length / 2];

            int i = 0;

            for (int c = 0; c < str.Length; c = c + 2)
            {
                string hex_number = str.Substring(c, 2);

                int outInt = System.Convert.ToInt32(hex_number, 16);
                // Values above 127 pass through their signed form and are cast back, which keeps
                // the same bits. "FF" gives 255, then -((255 - 255) + 1) = -1, and (byte)(sbyte)-1
                // is 0xFF. "7F" stays 127.
                if (outInt > 127)
                    outInt = (-1) * (((255 - outInt) + 1));

                string number = outInt.ToString();

                data_array[i++] = (byte)System.Convert.ToSByte(number);
            }

            return data_array;
        }

        /// <summary>
        /// Returns the decrypted text using the default IV, exactly as DecryptStringFromBytes does.
        /// </summary>
        public static string DecryptBytes(byte[] cipherText, byte[] key)
        {
            return DecryptStringFromBytes(cipherText, key);
        }

        /// <summary>
        /// Counterpart of EncryptStringToBytes, with the same key and IV rules. PKCS7 padding is
        /// removed, and the StreamReader decodes the bytes as UTF-8, honouring a byte order mark if
        /// present.
        /// </summary>
        public static string DecryptStringFromBytes(byte[] cipherText, byte[] Key, byte[] IV = null)
        {
            // Check arguments. 
            if (cipherText == null || cipherText.Length <= 0 || Key == null || Key.Length <= 0)
                throw new ArgumentNullException("input parameter");

            if (IV == null || IV.Length <= 0)
            {
                // for compatability reason set to 16 * 0 bytes
                IV = new byte[16];
            }

            // Declare the string used to hold 
            // the decrypted text.
            string plaintext = null;

            // Create an RijndaelManaged object 
            // with the specified key and IV.
            using (System.Security.Cryptography.RijndaelManaged rijAlg = new System.Security.Cryptography.RijndaelManaged())
            {
                rijAlg.Mode = System.Security.Cryptography.CipherMode.CBC;
                rijAlg.Key = Key;
                rijAlg.IV = IV;
                rijAlg.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

                // Create a decrytor to perform the stream transform.
                System.Security.Cryptography.ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for decryption. 
                using (System.IO.MemoryStream msDecrypt = new System.IO.MemoryStream(cipherText))
                {
                    using (System.Security.Cryptography.CryptoStream csDecrypt = new System.Security.Cryptography.CryptoStream(msDecrypt, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
                    {
                        using (System.IO.StreamReader srDecrypt = new System.IO.StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }

        /// <summary>
        /// Trims, uppercases and removes inner spaces, so "0a 1B" becomes "0A1B" and yields {0x0A,
        /// 0x1B}. Null throws on Trim, an odd length throws ArgumentOutOfRangeException on the last
        /// pair, and a non-hex pair throws FormatException.
        /// </summary>
        public static byte[] HexStringToByteArray(string hexString)
        {
            // remove all spaces
            hexString = hexString.Trim().ToUpper().Replace(" ", "");

            byte[] data_array = new byte[hexString.Length / 2];

            for (int i = 0; i < hexString.Length; i = i + 2)
            {
                data_array[i / 2] = System.Convert.ToByte(hexString.Substring(i, 2), 16);
            }

            return data_array;
        }

        public static string ByteArrayToHexString(byte[] bytes)
        {
            return ByteArrayToHexString(bytes, false);
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte, with one space between bytes but none after
        /// the last. {0x0A, 0xFF} gives "0A FF" or "0AFF". A null or empty array gives an empty
        /// string.
        /// </summary>
        public static string ByteArrayToHexString(byte[] bytes, bool useSpace)
        {
            string output = "";
            for (int i = 0; (bytes != null) && (i < bytes.Length); i++)
            {
                output += string.Format("{0:X02}{1}", bytes[i], ((i + 1) < bytes.Length && useSpace) ? " " : "");
            }
            return output;
        }


        /// <summary>
        /// Encrypts a file using Rijndael algorithm.
        /// </summary>
        public static void EncryptFile(string inputFile, string outputFile, string password, string init)
        {
            // The password's UTF-8 bytes form the key and must total 16, 24 or 32 bytes. The init
            // string must encode to 16 bytes for the IV, or CreateEncryptor throws. Mode and
            // padding stay at their defaults, CBC and PKCS7.
            byte[] key = Encoding.UTF8.GetBytes(password);
            byte[] iv = Encoding.UTF8.GetBytes(init);

            System.IO.FileStream fsCrypt = null;
            System.IO.FileStream fsIn = null;
            System.Security.Cryptography.CryptoStream cs = null;

            try
            {

                // The output file is created or overwritten before the input is opened, so a
                // missing input file still leaves a file at outputFile.
                fsCrypt = new System.IO.FileStream(outputFile, System.IO.FileMode.Create);

                using (System.Security.Cryptography.RijndaelManaged RMCrypto = new System.Security.Cryptography.RijndaelManaged())
                {


                    cs = new System.Security.Cryptography.CryptoStream(fsCrypt,
                        RMCrypto.CreateEncryptor(key, iv), System.Security.Cryptography.CryptoStreamMode.Write);

                    fsIn = new System.IO.FileStream(inputFile, System.IO.FileMode.Open);

                    int data;
                    while ((data = fsIn.ReadByte()) != -1)
                        cs.WriteByte((byte)data);
                }
            }
            finally
            {
                // Close order matters: cs must close before fsCrypt so its final padded block
                // reaches the file. Closing cs also closes fsCrypt, which makes the later Close a
                // no-op.
                if (fsIn != null)
                    fsIn.Close();
                if (cs != null)
                    cs.Close();
                if (fsCrypt != null)
                    fsCrypt.Close();
            }
        }

        /// <summary>
        /// Builds a password of the given length from 59 characters: digits, A–Z and a–w. Each
        /// character takes four bytes from the cryptographic generator and uses their UInt32 value
        /// modulo 59. A length of zero or less returns an empty string.
        /// </summary>
        public static string GeneratePwd(int length)
        {
            string chars = "1234567890ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvw";
            StringBuilder pwd = new System.Text.StringBuilder();

            using (System.Security.Cryptography.RNGCryptoServiceProvider random = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];

                for (int i = 0; i < length; i++)
                {
                    random.GetBytes(buffer);
                    pwd.Append(chars[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)chars.Length)]);
                }
            }

            return pwd.ToString();
        }


        /// <summary>
        /// Decrypts a file using Rijndael algorithm.
        /// </summary>
        public static void DecryptFile(string inputFile, string outputFile, string password, string init)
        {
            // Needs the same password and init strings that EncryptFile used, with the same length
            // rules.
            byte[] key = Encoding.UTF8.GetBytes(password);
            byte[] iv = Encoding.UTF8.GetBytes(init);

            System.IO.FileStream fsCrypt = null;
            System.IO.FileStream fsOut = null;
            System.Security.Cryptography.CryptoStream cs = null;

            try
            {

                // The input is opened first, so a missing input throws before any output file is
                // created.
                fsCrypt = new System.IO.FileStream(inputFile, System.IO.FileMode.Open);

                using (System.Security.Cryptography.RijndaelManaged RMCrypto = new System.Security.Cryptography.RijndaelManaged())
                {


                    cs = new System.Security.Cryptography.CryptoStream(fsCrypt,
                        RMCrypto.CreateDecryptor(key, iv), System.Security.Cryptography.CryptoStreamMode.Read);

                    fsOut = new System.IO.FileStream(outputFile, System.IO.FileMode.Create);

                    int data;
                    // Reading through cs strips the PKCS7 padding at the end. A wrong key usually
                    // throws here, after part of the output has already been written.
                    while ((data = cs.ReadByte()) != -1)
                        fsOut.WriteByte((byte)data);
                }
            }
            finally
            {
                // fsOut closes first so its buffered bytes are flushed; closing cs also closes
                // fsCrypt.
                if (fsOut != null)
                    fsOut.Close();
                if (cs != null)
                    cs.Close();
                if (fsCrypt != null)
                    fsCrypt.Close();
            }
        }
    }
}

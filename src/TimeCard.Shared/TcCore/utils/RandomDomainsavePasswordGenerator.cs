using System;
using System.Security.Cryptography;
using System.Text;

namespace TcCore.utils
{
    /// <summary>
    /// Random passwords for the SQL logins, the application role and the administrator: they
    /// meet a Windows domain's complexity rule (upper and lower case letters, digits and a
    /// special character) and hold no character that would break a connection string or a
    /// quoted SQL literal (no quotes, semicolons, braces or equals signs).
    /// </summary>
    public static class RandomDomainsavePasswordGenerator
    {
        private const string Upper = "ABCDEFGHJKLMNPQRSTUVWXYZ";
        private const string Lower = "abcdefghijkmnopqrstuvwxyz";
        private const string Digits = "23456789";
        private const string Special = "!#%*+-_.";

        public static string GetSavePassword(int length)
        {
            if (length < 4)
                throw new ArgumentOutOfRangeException("length", "A password needs at least four characters.");

            string all = Upper + Lower + Digits + Special;
            char[] password = new char[length];
            using (var rng = new RNGCryptoServiceProvider())
            {
                // One of each class first, the rest from all classes, then shuffled.
                password[0] = Pick(rng, Upper);
                password[1] = Pick(rng, Lower);
                password[2] = Pick(rng, Digits);
                password[3] = Pick(rng, Special);
                for (int i = 4; i < length; i++)
                    password[i] = Pick(rng, all);

                for (int i = length - 1; i > 0; i--)
                {
                    int j = Next(rng, i + 1);
                    char c = password[i];
                    password[i] = password[j];
                    password[j] = c;
                }
            }
            return new string(password);
        }

        private static char Pick(RandomNumberGenerator rng, string chars)
        {
            return chars[Next(rng, chars.Length)];
        }

        /// <summary>A uniform random number from 0 to max - 1.</summary>
        private static int Next(RandomNumberGenerator rng, int max)
        {
            byte[] buffer = new byte[4];
            uint limit = uint.MaxValue - (uint.MaxValue % (uint)max);
            uint value;
            do
            {
                rng.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            } while (value >= limit);
            return (int)(value % (uint)max);
        }
    }
}

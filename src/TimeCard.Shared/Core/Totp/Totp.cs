using System;
using System.Security.Cryptography;
using System.Text;

namespace Brabenia.TimeCard.Core.Totp
{
    /// <summary>
    /// The hash function of a one-time password.
    /// </summary>
    public enum Digest
    {
        SHA1,
        SHA256,
        SHA512,
    }

    /// <summary>
    /// Time-based one-time passwords (RFC 6238) over a Base32 secret, as authenticator apps make
    /// them: the number of time steps since the Unix epoch, hashed with the secret (HMAC, RFC
    /// 4226), truncated to the given number of digits.
    /// </summary>
    public class Totp
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private const string Base32Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        private readonly byte[] key;

        public string Issuer { get; private set; }

        /// <summary>The length of one time step in seconds.</summary>
        public int Period { get; private set; }

        public Digest Digest { get; private set; }

        public int Digits { get; private set; }

        public Totp(string secret, string issuer, int period = 30, Digest digest = Digest.SHA1, int digits = 6)
        {
            if (string.IsNullOrWhiteSpace(secret))
                throw new ArgumentNullException("secret");
            if (period <= 0)
                throw new ArgumentOutOfRangeException("period");
            if (digits < 6 || digits > 8)
                throw new ArgumentOutOfRangeException("digits");

            key = FromBase32(secret);
            Issuer = issuer;
            Period = period;
            Digest = digest;
            Digits = digits;
        }

        /// <summary>
        /// The code of the time step that holds the given moment (a local time is taken as such
        /// and converted to UTC).
        /// </summary>
        public string At(DateTime time)
        {
            DateTime utc = time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : DateTime.SpecifyKind(time, DateTimeKind.Utc);
            long counter = (long)Math.Floor((utc - UnixEpoch).TotalSeconds / Period);
            return Compute(counter);
        }

        private string Compute(long counter)
        {
            byte[] message = BitConverter.GetBytes(counter);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(message);

            byte[] hash;
            using (HMAC hmac = CreateHmac())
            {
                hash = hmac.ComputeHash(message);
            }

            int offset = hash[hash.Length - 1] & 0x0F;
            int binary = ((hash[offset] & 0x7F) << 24)
                | (hash[offset + 1] << 16)
                | (hash[offset + 2] << 8)
                | hash[offset + 3];

            int code = binary % (int)Math.Pow(10, Digits);
            return code.ToString().PadLeft(Digits, '0');
        }

        private HMAC CreateHmac()
        {
            switch (Digest)
            {
                case Digest.SHA256:
                    return new HMACSHA256(key);
                case Digest.SHA512:
                    return new HMACSHA512(key);
                default:
                    return new HMACSHA1(key);
            }
        }

        /// <summary>
        /// Decodes Base32 (RFC 4648); case, spaces, dashes and '=' padding are ignored.
        /// </summary>
        private static byte[] FromBase32(string secret)
        {
            StringBuilder clean = new StringBuilder();
            foreach (char c in secret.ToUpperInvariant())
            {
                if (c == ' ' || c == '-' || c == '=')
                    continue;
                if (Base32Alphabet.IndexOf(c) < 0)
                    throw new FormatException("The secret is not Base32: '" + c + "'.");
                clean.Append(c);
            }

            byte[] result = new byte[clean.Length * 5 / 8];
            int buffer = 0, bits = 0, index = 0;
            foreach (char c in clean.ToString())
            {
                buffer = (buffer << 5) | Base32Alphabet.IndexOf(c);
                bits += 5;
                if (bits >= 8)
                {
                    result[index++] = (byte)(buffer >> (bits - 8));
                    bits -= 8;
                }
            }
            return result;
        }
    }
}

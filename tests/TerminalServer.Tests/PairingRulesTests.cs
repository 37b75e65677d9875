using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Brabenia.TimeCard.TerminalServer.Controllers.Terminal;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace TerminalServer.Tests
{
    /// <summary>
    /// The cipher of the pairing: the terminal answers the server's challenge with it encrypted
    /// by the PIN the administrator entered (AES-CBC without padding, the key the SHA-256 of the
    /// PIN's first 16 bytes, the fixed IV), and pins the server's certificate by its thumbprint
    /// encrypted the same way (PairingTests play both through the controller).
    /// </summary>
    public class PairingRulesTests
    {
        private static readonly byte[] Iv = Encoding.ASCII.GetBytes("ichbineininizial");

        /// <summary>What a terminal computes with the platform's AES.</summary>
        internal static byte[] TerminalEncrypt(byte[] data, string pin)
        {
            using (var aes = Aes.Create())
            using (var sha = SHA256.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.None;
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(pin).Take(16).ToArray());
                aes.IV = Iv;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    return encryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }

        [Fact]
        public void ChallengeAnswer_MatchesOnlyWithTheSamePin()
        {
            byte[] challenge = new byte[16];
            new Random(7).NextBytes(challenge);

            byte[] server = AES.BCEncrypt(challenge, Encoding.UTF8.GetBytes("4711"));

            Assert.Equal(TerminalEncrypt(challenge, "4711"), server);
            Assert.NotEqual(TerminalEncrypt(challenge, "4712"), server);
            // Only the PIN's first 16 bytes make the key.
            Assert.Equal(AES.BCEncrypt(challenge, Encoding.UTF8.GetBytes("0123456789abcdefXY")), AES.BCEncrypt(challenge, Encoding.UTF8.GetBytes("0123456789abcdefZZ")));
        }

        [Fact]
        public void Thumbprint_IsZeroPaddedToAPowerOfTwoAndDecryptsBack()
        {
            byte[] thumb = Enumerable.Range(1, 20).Select(i => (byte)i).ToArray();

            byte[] encrypted = AES.BCEncrypt(thumb, Encoding.UTF8.GetBytes("4711"));

            Assert.Equal(32, encrypted.Length);
            Assert.Equal(TerminalEncrypt(thumb.Concat(new byte[12]).ToArray(), "4711"), encrypted);
            Assert.Equal(thumb.Concat(new byte[12]), AES.BCDecryptsTATIC(encrypted, Encoding.UTF8.GetBytes("4711")));
        }

        internal static X509Certificate2 SelfSigned()
        {
            var keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            AsymmetricCipherKeyPair pair = keys.GenerateKeyPair();
            var generator = new X509V3CertificateGenerator();
            var name = new X509Name("CN=TerminalServer Test " + Guid.NewGuid().ToString("N"));
            generator.SetSerialNumber(BigInteger.ValueOf(DateTime.Now.Ticks));
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(pair.Public);
            return new X509Certificate2(generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private)).GetEncoded());
        }
    }
}

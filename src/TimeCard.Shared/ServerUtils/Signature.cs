using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace ServerUtils
{
    /// <summary>
    /// RSA signatures (PKCS #1 v1.5, SHA-256) over the UTF-8 bytes of a licence or token string:
    /// the licence server signs with its private key, timeCard verifies with the public
    /// certificate.
    /// </summary>
    public static class Signature
    {
        public static byte[] Sign(string data, X509Certificate2 privateCert)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (privateCert == null || !privateCert.HasPrivateKey)
                throw new ArgumentException("A certificate with a private key is needed to sign.", "privateCert");

            using (RSA rsa = privateCert.GetRSAPrivateKey())
            {
                return rsa.SignData(Encoding.UTF8.GetBytes(data), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }

        /// <summary>
        /// False for a missing certificate, a missing signature or one that does not match.
        /// </summary>
        public static bool Verify(string data, byte[] signature, X509Certificate2 publicCert)
        {
            if (data == null || signature == null || signature.Length == 0 || publicCert == null)
                return false;

            using (RSA rsa = publicCert.GetRSAPublicKey())
            {
                if (rsa == null)
                    return false;
                return rsa.VerifyData(Encoding.UTF8.GetBytes(data), signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }
    }
}

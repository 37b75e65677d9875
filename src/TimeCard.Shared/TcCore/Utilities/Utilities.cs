using System;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace TcCore.Utilities
{
    /// <summary>
    /// Extensions of the crypto classes that the agent and its device data source use for the
    /// access-control key pair (kept as XML in tblSETTINGS, timecard.zuko.privatekey).
    /// </summary>
    public static class RsaExtensions
    {
        /// <summary>
        /// Loads a key pair from its XML form (RSAKeyValue with Modulus, Exponent, P, Q, DP, DQ,
        /// InverseQ and D in base64). The private parameters are required: a public-only key
        /// throws, as the key is used to decrypt and sign.
        /// </summary>
        public static void FromXmlPrivateString(this RSACryptoServiceProvider rsa, string xml)
        {
            if (rsa == null)
                throw new ArgumentNullException(nameof(rsa));
            if (string.IsNullOrWhiteSpace(xml))
                throw new ArgumentException("Kein RSA-Schlüssel angegeben.", nameof(xml));

            XElement root = XElement.Parse(xml);
            if (root.Name.LocalName != "RSAKeyValue")
                throw new CryptographicException("Ungültiges RSA-Schlüsselformat.");

            var parameters = new RSAParameters
            {
                Modulus = Value(root, "Modulus"),
                Exponent = Value(root, "Exponent"),
                P = Value(root, "P"),
                Q = Value(root, "Q"),
                DP = Value(root, "DP"),
                DQ = Value(root, "DQ"),
                InverseQ = Value(root, "InverseQ"),
                D = Value(root, "D"),
            };
            rsa.ImportParameters(parameters);
        }

        private static byte[] Value(XElement root, string name)
        {
            XElement element = root.Element(name);
            if (element == null || string.IsNullOrWhiteSpace(element.Value))
                throw new CryptographicException("Der RSA-Schlüssel enthält kein Element " + name + ".");
            return Convert.FromBase64String(element.Value.Trim());
        }
    }
}

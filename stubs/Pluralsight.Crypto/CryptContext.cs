// Stand-in for Pluralsight.Crypto (CryptContext, SelfSignedCertProperties), which NuGet does not
// serve: makes a self-signed RSA certificate with its private key, through BouncyCastle.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Pluralsight.Crypto
{
    public class SelfSignedCertProperties
    {
        public X500DistinguishedName Name { get; set; }

        public int KeyBitLength { get; set; }

        public DateTime ValidFrom { get; set; }

        public DateTime ValidTo { get; set; }

        public bool IsPrivateKeyExportable { get; set; }
    }

    public class CryptContext : IDisposable
    {
        private SecureRandom random;

        /// <summary>Prepares the random source of the keys; needed before a certificate is made.</summary>
        public void Open()
        {
            random = new SecureRandom();
        }

        /// <summary>A certificate for Name, signed with its own new RSA key (SHA-256), holding that key.</summary>
        public X509Certificate2 CreateSelfSignedCertificate(SelfSignedCertProperties properties)
        {
            if (random == null)
                throw new InvalidOperationException("Open the context first.");
            if (properties?.Name == null)
                throw new ArgumentException("The certificate needs a name.", nameof(properties));
            if (properties.ValidTo <= properties.ValidFrom)
                throw new ArgumentException("ValidTo must come after ValidFrom.", nameof(properties));

            var keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(random, properties.KeyBitLength));
            AsymmetricCipherKeyPair pair = keys.GenerateKeyPair();

            X509Name name = X509Name.GetInstance(Asn1Object.FromByteArray(properties.Name.RawData));
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(new BigInteger(64, random).Add(BigInteger.One));
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            generator.SetNotBefore(properties.ValidFrom.ToUniversalTime());
            generator.SetNotAfter(properties.ValidTo.ToUniversalTime());
            generator.SetPublicKey(pair.Public);
            Org.BouncyCastle.X509.X509Certificate certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private, random));

            // The certificate and its key travel to .NET as PKCS#12, under a password used once.
            var store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("key", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(certificate) });
            string password = Convert.ToBase64String(SecureRandom.GetNextBytes(random, 18));
            using (var pfx = new MemoryStream())
            {
                store.Save(pfx, password.ToCharArray(), random);
                X509KeyStorageFlags flags = X509KeyStorageFlags.PersistKeySet;
                if (properties.IsPrivateKeyExportable)
                    flags |= X509KeyStorageFlags.Exportable;
                return new X509Certificate2(pfx.ToArray(), password, flags);
            }
        }

        public void Dispose()
        {
            random = null;
        }
    }
}

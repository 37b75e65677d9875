/*
 * Creates a self-signed RSA 2048 certificate for CN=localhost once per process, on the first read
 * of ServerP12. It writes the certificate with its private key as a PKCS#12 file in the temp
 * folder, under the alias "server", and deletes the file when the process exits.
 */
using System;
using System.IO;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace SeltaViaTests
{
    /// <summary>
    /// The Agent's TLS certificate for the hub listener (server.p12, password "changeit"), made
    /// self-signed for the tests.
    /// </summary>
    public static class TestCertificate
    {
        /// <summary>
        /// Lazy runs Create at most once even under concurrent first access, so all test classes
        /// share one file and one key.
        /// </summary>
        private static readonly Lazy<string> path = new Lazy<string>(Create);

        public static string ServerP12 { get { return path.Value; } }

        private static string Create()
        {
            var random = new SecureRandom();
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(random, 2048));
            var keys = generator.GenerateKeyPair();

            var name = new X509Name("CN=localhost");
            var cg = new X509V3CertificateGenerator();
            // Uses the current tick count as the serial number, which keeps it positive.
            cg.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            cg.SetIssuerDN(name);
            cg.SetSubjectDN(name);
            // Valid from one day ago to 30 days ahead, so the certificate is already in force when
            // the listener loads it.
            cg.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            cg.SetNotAfter(DateTime.UtcNow.AddDays(30));
            cg.SetPublicKey(keys.Public);
            var cert = cg.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private, random));

            var store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("server", new AsymmetricKeyEntry(keys.Private), new[] { new X509CertificateEntry(cert) });
            var file = Path.Combine(Path.GetTempPath(), "seltavia-tests-server.p12");
            using (var fs = File.Create(file))
                store.Save(fs, "changeit".ToCharArray(), random);
            // The file is removed only at process exit, because later tests may still open it.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => File.Delete(file);
            return file;
        }
    }
}

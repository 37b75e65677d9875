using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.Core.Licence;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using Microsoft.Web.Administration;
using StandIns.Https;
using TcCore.Utilities;
using Xunit;

namespace Brabenia.TimeCard.Agent.Tests
{
    /// <summary>
    /// The hosts the Agent's tasks reach beside the database: the licence server (its stand-in
    /// refuses), the web terminal's hub for the change notifications, and the access-control key
    /// the device manager loads.
    /// </summary>
    [Collection("Registry")]
    public class OutsideHostsTests
    {
        private readonly AgentFixture fixture;

        public OutsideHostsTests(AgentFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void TheLicenceServerRefusesTheTokenRenewalAndTheClientReportsTheRefusal()
        {
            int port = AgentFixture.FreePort();
            using (var server = AgentFixture.StartStandIn("LicenceServer", "--port " + port))
            {
                fixture.Set(Settings.LicenceServerUrl, "http://127.0.0.1:" + port + "/");
                try
                {
                    var input = new LicenceDataContracts.RenewTokenInput5 { tokens = new System.Collections.Generic.List<Guid> { Guid.NewGuid() }, maschineName = "test" };
                    var ex = Assert.ThrowsAny<Exception>(() => LicenceHttpClient.RenewTokenAsync(input).GetAwaiter().GetResult());
                    Assert.IsType<TcCore.Licence.Http409ConfictException>(ex);
                    Assert.NotNull(server.WaitFor(l => l.StartsWith("POST /DefaultApi/Token/Renew6 user=PublicLicenceUser"), TimeSpan.FromSeconds(10)));
                }
                finally
                {
                    fixture.Set(Settings.LicenceServerUrl, null);
                }
            }
        }

        [Fact]
        public void AChangeNotificationReachesTheWebTerminalsHubTrustedByTheCertificateOfItsBinding()
        {
            var hub = new TimeCardHubStandIn.Hub();
            string received = null;
            var got = new ManualResetEventSlim();
            hub.Print = line => { if (line.StartsWith("invoke ")) { received = line; got.Set(); } };
            var certificate = HttpsServer.LoadOrCreateCertificate(null, "pw");
            using (var server = new HttpsServer(0, certificate, hub.Handle))
            {
                server.Start();
                string iisDir = Path.Combine(fixture.DataDir, "iis-hub");
                Directory.CreateDirectory(iisDir);
                Environment.SetEnvironmentVariable("IIS_CONFIG_DIR", iisDir);
                using (var manager = new ServerManager())
                {
                    manager.Sites.Add("WebTerminal", "*:" + server.Port + ":", iisDir, certificate.GetCertHash(), "My", SslFlags.None);
                    manager.CommitChanges();
                }

                using (var ctx = new ContextTIMECARD(Agent.App.ConnectionString, true))
                    ctx.NotifyClients(typeof(tblPERSONMESSAGE), 42);

                Assert.True(got.Wait(TimeSpan.FromSeconds(40)));
                hub.Stopped = true;
            }
            Assert.Equal("invoke TimeCardHub.Send [\"belsatixservice\",\"[\\\"Brabenia.TimeCard.EntityFramework.tblPERSONMESSAGE#refPerson=42\\\"]\"]", received);
        }

        [Fact]
        public void TheAccessControlKeyPairIsLoadedFromItsXmlFormAndAPublicKeyAloneIsRefused()
        {
            string xml;
            byte[] encrypted;
            using (var original = new RSACryptoServiceProvider(1024))
            {
                xml = original.ToXmlString(true);
                encrypted = original.Encrypt(new byte[] { 1, 2, 3, 4 }, false);

                var loaded = new RSACryptoServiceProvider();
                loaded.FromXmlPrivateString(xml);
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, loaded.Decrypt(encrypted, false));

                Assert.Throws<CryptographicException>(() => new RSACryptoServiceProvider().FromXmlPrivateString(original.ToXmlString(false)));
            }
        }
    }
}

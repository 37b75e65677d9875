using System;
using Brabenia.TimeCard.Core.Totp;
using Xunit;

namespace Brabenia.TimeCard.Tests.Core
{
    /// <summary>
    /// The one-time codes of the token login (ContextTIMECARD.SetUser) and the eAU manager:
    /// the test values of RFC 6238, secrets given in Base32.
    /// </summary>
    public class TotpTests
    {
        // "12345678901234567890" and "12345678901234567890123456789012" in Base32.
        private const string Sha1Secret = "GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQ";
        private const string Sha256Secret = "GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQGEZA";

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void CodesMatchTheRfcValuesAndChangeWithTheTimeStep()
        {
            var totp = new Totp(Sha1Secret, "timeCard");
            Assert.Equal("287082", totp.At(Epoch.AddSeconds(59)));
            Assert.Equal("081804", totp.At(Epoch.AddSeconds(1111111109)));
            // Same 30-second step, same code; the next step, another one.
            Assert.Equal(totp.At(Epoch.AddSeconds(1111111080)), totp.At(Epoch.AddSeconds(1111111109)));
            Assert.NotEqual(totp.At(Epoch.AddSeconds(1111111109)), totp.At(Epoch.AddSeconds(1111111110)));

            Assert.Equal("46119246", new Totp(Sha256Secret, "timeCard", 30, Digest.SHA256, 8).At(Epoch.AddSeconds(59)));
            // A local time is the same moment as its UTC time.
            DateTime utc = Epoch.AddSeconds(1111111109);
            Assert.Equal(totp.At(utc), totp.At(utc.ToLocalTime()));
        }

        [Fact]
        public void ASecretThatIsNotBase32IsRefused()
        {
            Assert.Throws<FormatException>(() => new Totp("not-base32-1!", "timeCard"));
            Assert.Throws<ArgumentNullException>(() => new Totp(null, "timeCard"));
        }
    }
}

/*
 * Checks licence signature strings and partner codes. The signature tests show that, with no
 * certificate loaded, every verification returns false. The partner-code tests map sample codes to
 * each TokenCheck result.
 */
using System;
using Brabenia.TimeCard.Core;
using LicenceDataContracts.Crypto;
using Xunit;

namespace Brabenia.TimeCard.Tests.Core
{
    public class LicenceTests
    {
        [Fact]
        public void LicenceSignaturesAreRefusedWithoutTheLicenceServersCertificate()
        {
            // The repository carries no licence certificate, so no stored licence passes.
            Assert.Null(Brabenia.TimeCard.Core.Licence.Licence.cert);
            // The signed data is code, product, count and both dates as ticks, joined by
            // semicolons.
            string data = TcLicenceSignature.GenerateSignatureStringForLicence("ABC", "Timerecording", 5, new DateTime(2025, 1, 1), new DateTime(2026, 1, 1));
            Assert.Equal("ABC;Timerecording;5;" + new DateTime(2025, 1, 1).Ticks + ";" + new DateTime(2026, 1, 1).Ticks, data);
            // With cert null, VerifyLic returns false instead of throwing.
            Assert.False(TcLicenceSignature.VerifyLic(data, new byte[256], Brabenia.TimeCard.Core.Licence.Licence.cert));
            // VerifyToken also returns false when both signature and certificate are null.
            Assert.False(TcLicenceSignature.VerifyToken(TcLicenceSignature.GenerateSignatureStringForToken("ABC", Guid.NewGuid(), DateTime.Today), null, null));
        }

        [Fact]
        public void PartnerCodesAreCheckedByLengthCharactersAndCheckDigit()
        {
            Assert.Equal(TokenCheck.OK, Partner.CheckToken("TC7PAW"));
            // Lowercase letters and an inner space are expected to pass.
            Assert.Equal(TokenCheck.OK, Partner.CheckToken("ab12 xa"));
            // Changing only the last character of a valid code gives a checksum error, not a
            // length or character error.
            Assert.Equal(TokenCheck.InvalidCheckSum, Partner.CheckToken("TC7PAX"));
            Assert.Equal(TokenCheck.WrongLength, Partner.CheckToken("TC7PA"));
            // Null counts as wrong length rather than throwing.
            Assert.Equal(TokenCheck.WrongLength, Partner.CheckToken(null));
            Assert.Equal(TokenCheck.InvalidChar, Partner.CheckToken("TC7P#W"));
        }
    }
}

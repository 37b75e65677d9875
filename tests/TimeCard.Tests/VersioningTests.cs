/*
 * Checks that Versioning writes a four-part version as dot-separated two-digit parts and reads
 * that string back as one integer, so a later version always gives a larger number.
 */
using TcCore.utils;
using Xunit;

namespace Brabenia.TimeCard.Tests
{
    public class VersioningTests
    {
        [Fact]
        public void VersionStringsCompareAsNumbersOnceTwoDigitParts()
        {
            // The database update compares versions as the number of their two-digit parts.
            Assert.Equal("26.02.08.00", Versioning.GetVersionAsString(new System.Version(26, 2, 8, 0)));
            Assert.Equal(26020800, Versioning.GetVersionAsInt(Versioning.GetVersionAsString(Versioning.GetVersion())));
            // 26020800 against 25123199: the year part leads, so even the highest parts of an
            // earlier year compare lower.
            Assert.True(Versioning.GetVersionAsInt("26.02.08.00") > Versioning.GetVersionAsInt("25.12.31.99"));
            Assert.Equal(new System.Version(26, 2, 8, 0), Versioning.GetVersion(Versioning.Version));
        }
    }
}

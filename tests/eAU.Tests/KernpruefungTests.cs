/*
 * Tests the static core checks of Kernpruefung and the check-digit helpers of EAUHelper. Each DXAU
 * check returns quietly on a good value and throws an EAUException whose message begins with its
 * own code. One valid employee is run through every check, then one faulty value per code is
 * refused. Checks that compare two fields or judge dates are covered after that, and last the
 * check digits of the Versicherungsnummer and the company number.
 */
using System;
using eAU_Manager.core;
using Xunit;

namespace eAU.Tests
{
    /// <summary>
    /// The core checks of the request fields and the check digits of the numbers: a complete,
    /// well-formed employee passes all of them; each faulty value is refused under its number.
    /// </summary>
    public class KernpruefungTests
    {
        /// <summary>
        /// The valid names cover the hard cases at once: a hyphenated first name, an apostrophe and
        /// an umlaut in the surname, and parentheses in the place of birth.
        /// </summary>
        [Fact]
        public void AWellFormedEmployeePassesEveryCheck()
        {
            string vorname = "Anna-Lena", familienname = "O'Neill-Müller", geburtsname = "Neumann", geburtsort = "Frankfurt (Oder)";
            // Its letter N matches the initial of the birth name Neumann, which DXAU_269 compares
            // further down.
            string vsnr = "15070649N106";

            Kernpruefung.DXAU_100("personal@example.de");
            // The single-field checks share the signature Action<string>, so one loop runs them
            // all; any throw fails the test with that check's message.
            foreach (Action<string> check in new Action<string>[] { Kernpruefung.DXAU_200, Kernpruefung.DXAU_202, Kernpruefung.DXAU_204, Kernpruefung.DXAU_206, Kernpruefung.DXAU_208, Kernpruefung.DXAU_210, Kernpruefung.DXAU_216 })
                check(vorname);
            // DXAU_212 and DXAU_214 compare the first name with the family name; the failing cases
            // in ChecksBetweenFieldsAndDates show what they refuse.
            Kernpruefung.DXAU_212(vorname, familienname);
            Kernpruefung.DXAU_214(vorname, familienname);
            foreach (Action<string> check in new Action<string>[] { Kernpruefung.DXAU_220, Kernpruefung.DXAU_222, Kernpruefung.DXAU_224, Kernpruefung.DXAU_226, Kernpruefung.DXAU_228, Kernpruefung.DXAU_230, Kernpruefung.DXAU_232, Kernpruefung.DXAU_234, Kernpruefung.DXAU_236 })
                check(familienname);
            foreach (Action<string> check in new Action<string>[] { Kernpruefung.DXAU_250, Kernpruefung.DXAU_252, Kernpruefung.DXAU_254, Kernpruefung.DXAU_256, Kernpruefung.DXAU_258, Kernpruefung.DXAU_260, Kernpruefung.DXAU_262, Kernpruefung.DXAU_264, Kernpruefung.DXAU_266 })
                check(geburtsname);
            Kernpruefung.DXAU_268(vorname, geburtsname);
            Kernpruefung.DXAU_269(vsnr, geburtsname);
            foreach (Action<string> check in new Action<string>[] { Kernpruefung.DXAU_280, Kernpruefung.DXAU_282, Kernpruefung.DXAU_284, Kernpruefung.DXAU_286, Kernpruefung.DXAU_288, Kernpruefung.DXAU_290 })
                check(geburtsort);
            // An empty Versicherungsnummer means the place of birth must stand alone as a place
            // name, which "Frankfurt (Oder)" does.
            Kernpruefung.DXAU_292(string.Empty, geburtsort);
            Kernpruefung.DXAU_242(vsnr);
            Kernpruefung.DXAU_300(DateTime.Today.AddDays(-3));
            // DXAU_410 takes a nullable date: a null or a future birth date is refused, as the
            // later test shows.
            Kernpruefung.DXAU_410(new DateTime(1949, 7, 15));

            // The birth name and the place of birth are optional.
            Kernpruefung.DXAU_252(string.Empty);
            // A null passes like an empty string, so an absent optional value is not checked
            // further.
            Kernpruefung.DXAU_282(null);
        }

        /// <summary>
        /// Each row pairs a code with a value only that check should refuse; DXAU100 and DXAU242
        /// get two differently faulty values each.
        /// </summary>
        [Theory]
        [InlineData("DXAU100", "personal@example")]
        [InlineData("DXAU100", "personal at example.de")]
        [InlineData("DXAU200", " ")]
        [InlineData("DXAU202", "Aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa")]
        [InlineData("DXAU204", "Max2")]
        [InlineData("DXAU206", "-Max")]
        [InlineData("DXAU208", "Max-")]
        [InlineData("DXAU210", "Max--Otto")]
        [InlineData("DXAU216", "M.")]
        [InlineData("DXAU220", "")]
        [InlineData("DXAU224", "Müller_Lüdenscheidt")]
        [InlineData("DXAU232", "Dr. Müller")]
        [InlineData("DXAU234", "unbekannt")]
        [InlineData("DXAU236", "Müller geb. Schmidt")]
        [InlineData("DXAU242", "15070649C104")]
        [InlineData("DXAU242", "15073349C103")]
        [InlineData("DXAU264", "N")]
        [InlineData("DXAU282", "Halle, Saale")]
        public void FaultyFieldsAreRefusedUnderTheirNumber(string code, string value)
        {
            // InlineData can only carry constants, so the code string picks the method here, and
            // the lambda delays the call until Assert.Throws can catch it.
            Action check;
            switch (code)
            {
                case "DXAU100": check = () => Kernpruefung.DXAU_100(value); break;
                case "DXAU200": check = () => Kernpruefung.DXAU_200(value); break;
                case "DXAU202": check = () => Kernpruefung.DXAU_202(value); break;
                case "DXAU204": check = () => Kernpruefung.DXAU_204(value); break;
                case "DXAU206": check = () => Kernpruefung.DXAU_206(value); break;
                case "DXAU208": check = () => Kernpruefung.DXAU_208(value); break;
                case "DXAU210": check = () => Kernpruefung.DXAU_210(value); break;
                case "DXAU216": check = () => Kernpruefung.DXAU_216(value); break;
                case "DXAU220": check = () => Kernpruefung.DXAU_220(value); break;
                case "DXAU224": check = () => Kernpruefung.DXAU_224(value); break;
                case "DXAU232": check = () => Kernpruefung.DXAU_232(value); break;
                case "DXAU234": check = () => Kernpruefung.DXAU_234(value); break;
                case "DXAU236": check = () => Kernpruefung.DXAU_236(value); break;
                case "DXAU242": check = () => Kernpruefung.DXAU_242(value); break;
                case "DXAU264": check = () => Kernpruefung.DXAU_264(value); break;
                // The default stands for DXAU282, the one code left in the data; a new code added
                // to InlineData needs its own case.
                default: check = () => Kernpruefung.DXAU_282(value); break;
            }
            EAUException e = Assert.Throws<EAUException>(check);
            // The colon keeps a near code from matching: "DXAU20" would prefix "DXAU202:",
            // "DXAU20:" does not.
            Assert.StartsWith(code + ":", e.Message);
        }

        [Fact]
        public void ChecksBetweenFieldsAndDates()
        {
            // "Thomas" against "thomas" shows the comparison ignores case.
            Assert.StartsWith("DXAU212", Assert.Throws<EAUException>(() => Kernpruefung.DXAU_212("Thomas", "thomas")).Message);
            Assert.StartsWith("DXAU214", Assert.Throws<EAUException>(() => Kernpruefung.DXAU_214("Max Mustermann", "Mustermann")).Message);
            Assert.StartsWith("DXAU268", Assert.Throws<EAUException>(() => Kernpruefung.DXAU_268("Rose", "Rose")).Message);
            // The letter of the Versicherungsnummer is the birth name's initial (an umlaut as its vowel) ...
            Assert.StartsWith("DXAU269", Assert.Throws<EAUException>(() => Kernpruefung.DXAU_269("15070649C103", "Müller")).Message);
            Kernpruefung.DXAU_269("15070649O103", "Öztürk");
            // ... and only a Versicherungsnummer is compared: a twelve-letter name is not one.
            Kernpruefung.DXAU_269("Schwarzkopfs", "Müller");
            // Without a Versicherungsnummer the place of birth must name a place.
            Assert.StartsWith("DXAU292", Assert.Throws<EAUException>(() => Kernpruefung.DXAU_292(null, "K.")).Message);
            // With a Versicherungsnummer given, the same "K." is accepted.
            Kernpruefung.DXAU_292("15070649C103", "K.");

            // Both tomorrow and 30 September 2021 are refused, so the date must not lie ahead of
            // today and must not be that early.
            Assert.StartsWith("DXAU300", Assert.Throws<EAUException>(() => Kernpruefung.DXAU_300(DateTime.Today.AddDays(1))).Message);
            Assert.StartsWith("DXAU300", Assert.Throws<EAUException>(() => Kernpruefung.DXAU_300(new DateTime(2021, 9, 30))).Message);
            Assert.StartsWith("DXAU410", Assert.Throws<EAUException>(() => Kernpruefung.DXAU_410(null)).Message);
            Assert.StartsWith("DXAU410", Assert.Throws<EAUException>(() => Kernpruefung.DXAU_410(DateTime.Today.AddDays(1))).Message);
        }

        [Fact]
        public void CheckDigitsOfTheNumbers()
        {
            // A lowercase letter is accepted; a number one character short, or with digits where
            // the letter belongs, is not.
            Assert.True(EAUHelper.CheckSVNumber("15070649C103"));
            Assert.True(EAUHelper.CheckSVNumber("15070649c103"));
            Assert.False(EAUHelper.CheckSVNumber("15070649C10"));
            Assert.False(EAUHelper.CheckSVNumber("1507064913103"));

            // 15027366 differs from the valid 15027365 only in its last digit, which therefore
            // carries the check; seven digits or a letter also fail.
            Assert.True(EAUHelper.CheckCompanyNumber("15451439"));
            Assert.True(EAUHelper.CheckCompanyNumber("15027365"));
            Assert.False(EAUHelper.CheckCompanyNumber("15027366"));
            Assert.False(EAUHelper.CheckCompanyNumber("1502736"));
            Assert.False(EAUHelper.CheckCompanyNumber("1502736A"));
        }
    }
}

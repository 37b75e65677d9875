using System;
using System.Linq;

namespace eAU_Manager.core
{
    /// <summary>
    /// The core checks (Kernprüfungen) of the fields of an eAU request, as the data acceptance
    /// offices apply them: each check throws an EAUException whose message starts with its
    /// number (DXAUnnn) when the value would make the office reject the record, and returns
    /// otherwise. Names may hold letters, blanks, hyphens, apostrophes and dots (place names also
    /// brackets and slashes); the Geburtsname and the Geburtsort are optional, so their checks
    /// accept an empty value.
    /// </summary>
    public static class Kernpruefung
    {
        private const string NameSpecials = " -'.";
        private const string PlaceSpecials = " -'./()";
        private static readonly string[] Placeholders = { "unbekannt", "nn", "n.n.", "n. n.", "xxx", "x", "?", "-", "keine angabe", "ohne" };
        private static readonly string[] Titles = { "dr.", "dr ", "prof.", "prof ", "dipl.", "dipl-", "ing." };

        private static void Fail(string code, string text)
        {
            throw new EAUException(code + ": " + text);
        }

        private static int LetterCount(string value)
        {
            return value.Count(char.IsLetter);
        }

        private static void MaxLength(string value, int max, string code, string field)
        {
            if (!string.IsNullOrEmpty(value) && value.Length > max)
                Fail(code, field + " ist länger als " + max + " Zeichen: " + value);
        }

        private static void AllowedCharacters(string value, string specials, string code, string field)
        {
            if (!string.IsNullOrEmpty(value) && value.Any(c => !char.IsLetter(c) && specials.IndexOf(c) < 0))
                Fail(code, field + " enthält unzulässige Zeichen (zulässig sind Buchstaben und \"" + specials.Trim() + "\" sowie Leerzeichen): " + value);
        }

        private static void FirstIsLetter(string value, string code, string field)
        {
            if (!string.IsNullOrEmpty(value) && !char.IsLetter(value[0]))
                Fail(code, field + " muss mit einem Buchstaben beginnen: " + value);
        }

        private static void LastIsNoSeparator(string value, string code, string field)
        {
            if (!string.IsNullOrEmpty(value) && " -'/(".IndexOf(value[value.Length - 1]) >= 0)
                Fail(code, field + " darf nicht mit einem Leer- oder Trennzeichen enden: " + value);
        }

        private static void NoSeparatorsInARow(string value, string specials, string code, string field)
        {
            if (string.IsNullOrEmpty(value))
                return;
            for (int i = 1; i < value.Length; i++)
            {
                char previous = value[i - 1];
                char current = value[i];
                // A dot may be followed by a blank ("St. Georgen") or a hyphen ("Hans-J.-Peter").
                bool allowed = previous == '.' && (current == ' ' || current == '-') || previous == ')' || current == '(';
                if (specials.IndexOf(previous) >= 0 && specials.IndexOf(current) >= 0 && !allowed)
                    Fail(code, field + " enthält mehrere Leer- oder Trennzeichen hintereinander: " + value);
            }
        }

        private static void NoPlaceholder(string value, string code, string field)
        {
            if (!string.IsNullOrEmpty(value) && Placeholders.Contains(value.Trim().ToLowerInvariant()))
                Fail(code, field + " ist ein Platzhalter und kein Name: " + value);
        }

        private static void NoTitle(string value, string code, string field)
        {
            if (!string.IsNullOrEmpty(value) && Titles.Any(t => value.ToLowerInvariant().StartsWith(t)))
                Fail(code, field + " darf keinen akademischen Grad oder Titel enthalten (dieser gehört in das Feld Titel): " + value);
        }

        private static void AtLeastTwoLetters(string value, string code, string field)
        {
            if (!string.IsNullOrEmpty(value) && LetterCount(value) < 2)
                Fail(code, field + " darf nicht nur aus einem Anfangsbuchstaben bestehen: " + value);
        }

        private static void NoBirthNameAddition(string value, string code, string field)
        {
            if (!string.IsNullOrEmpty(value) && (" " + value.ToLowerInvariant() + " ").Contains(" geb. "))
                Fail(code, field + " darf keinen Zusatz \"geb.\" enthalten (der Geburtsname gehört in das Feld Geburtsname): " + value);
        }

        private static bool SameName(string a, string b)
        {
            return !string.IsNullOrWhiteSpace(a) && !string.IsNullOrWhiteSpace(b) && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>E-mail address of a contact: given, at most 70 characters, of the form name@domain.tld.</summary>
        public static void DXAU_100(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                Fail("DXAU100", "Die E-Mail-Adresse des Ansprechpartners muss angegeben sein.");
            MaxLength(email, 70, "DXAU100", "Die E-Mail-Adresse");
            int at = email.IndexOf('@');
            string domain = at > 0 ? email.Substring(at + 1) : string.Empty;
            if (at <= 0 || email.LastIndexOf('@') != at || email.Any(char.IsWhiteSpace)
                || domain.IndexOf('.') <= 0 || domain.EndsWith(".") || domain.Contains(".."))
                Fail("DXAU100", "Die E-Mail-Adresse des Ansprechpartners ist ungültig: " + email);
        }

        // Vorname (first name)

        public static void DXAU_200(string vorname)
        {
            if (string.IsNullOrWhiteSpace(vorname))
                Fail("DXAU200", "Der Vorname muss angegeben sein.");
        }

        public static void DXAU_202(string vorname) { MaxLength(vorname, 45, "DXAU202", "Der Vorname"); }

        public static void DXAU_204(string vorname) { AllowedCharacters(vorname, NameSpecials, "DXAU204", "Der Vorname"); }

        public static void DXAU_206(string vorname) { FirstIsLetter(vorname, "DXAU206", "Der Vorname"); }

        public static void DXAU_208(string vorname) { LastIsNoSeparator(vorname, "DXAU208", "Der Vorname"); }

        public static void DXAU_210(string vorname) { NoSeparatorsInARow(vorname, NameSpecials, "DXAU210", "Der Vorname"); }

        /// <summary>The first name is not the family name repeated.</summary>
        public static void DXAU_212(string vorname, string familienname)
        {
            if (SameName(vorname, familienname))
                Fail("DXAU212", "Vorname und Familienname sind gleich: " + vorname);
        }

        /// <summary>The first name field does not hold the whole name ("Max Mustermann").</summary>
        public static void DXAU_214(string vorname, string familienname)
        {
            if (string.IsNullOrWhiteSpace(vorname) || string.IsNullOrWhiteSpace(familienname) || SameName(vorname, familienname))
                return;
            string[] words = vorname.Split(new[] { ' ', '-', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Any(w => SameName(w, familienname)))
                Fail("DXAU214", "Der Vorname enthält den Familiennamen: " + vorname);
        }

        public static void DXAU_216(string vorname)
        {
            NoPlaceholder(vorname, "DXAU216", "Der Vorname");
            AtLeastTwoLetters(vorname, "DXAU216", "Der Vorname");
        }

        // Familienname (family name)

        public static void DXAU_220(string familienname)
        {
            if (string.IsNullOrWhiteSpace(familienname))
                Fail("DXAU220", "Der Familienname muss angegeben sein.");
        }

        public static void DXAU_222(string familienname) { MaxLength(familienname, 45, "DXAU222", "Der Familienname"); }

        public static void DXAU_224(string familienname) { AllowedCharacters(familienname, NameSpecials, "DXAU224", "Der Familienname"); }

        public static void DXAU_226(string familienname) { FirstIsLetter(familienname, "DXAU226", "Der Familienname"); }

        public static void DXAU_228(string familienname) { LastIsNoSeparator(familienname, "DXAU228", "Der Familienname"); }

        public static void DXAU_230(string familienname) { NoSeparatorsInARow(familienname, NameSpecials, "DXAU230", "Der Familienname"); }

        public static void DXAU_232(string familienname) { NoTitle(familienname, "DXAU232", "Der Familienname"); }

        public static void DXAU_234(string familienname) { NoPlaceholder(familienname, "DXAU234", "Der Familienname"); }

        public static void DXAU_236(string familienname) { NoBirthNameAddition(familienname, "DXAU236", "Der Familienname"); }

        /// <summary>The Versicherungsnummer: format and check digit (EAUHelper.CheckSVNumber).</summary>
        public static void DXAU_242(string vsnr)
        {
            if (!EAUHelper.CheckSVNumber(vsnr))
                Fail("DXAU242", "Die Versicherungsnummer ist ungültig (Aufbau oder Prüfziffer): " + vsnr);
        }

        // Geburtsname (birth name, optional)

        public static void DXAU_250(string geburtsname) { MaxLength(geburtsname, 45, "DXAU250", "Der Geburtsname"); }

        public static void DXAU_252(string geburtsname) { AllowedCharacters(geburtsname, NameSpecials, "DXAU252", "Der Geburtsname"); }

        public static void DXAU_254(string geburtsname) { FirstIsLetter(geburtsname, "DXAU254", "Der Geburtsname"); }

        public static void DXAU_256(string geburtsname) { LastIsNoSeparator(geburtsname, "DXAU256", "Der Geburtsname"); }

        public static void DXAU_258(string geburtsname) { NoSeparatorsInARow(geburtsname, NameSpecials, "DXAU258", "Der Geburtsname"); }

        public static void DXAU_260(string geburtsname) { NoTitle(geburtsname, "DXAU260", "Der Geburtsname"); }

        public static void DXAU_262(string geburtsname) { NoPlaceholder(geburtsname, "DXAU262", "Der Geburtsname"); }

        public static void DXAU_264(string geburtsname) { AtLeastTwoLetters(geburtsname, "DXAU264", "Der Geburtsname"); }

        public static void DXAU_266(string geburtsname) { NoBirthNameAddition(geburtsname, "DXAU266", "Der Geburtsname"); }

        /// <summary>The birth name is not the first name.</summary>
        public static void DXAU_268(string vorname, string geburtsname)
        {
            if (SameName(vorname, geburtsname))
                Fail("DXAU268", "Vorname und Geburtsname sind gleich: " + geburtsname);
        }

        /// <summary>
        /// The letter of a Versicherungsnummer is the first letter of the birth name (an umlaut
        /// as its vowel). Checked only when a Versicherungsnummer (eight digits, a letter, three
        /// digits) and a birth name are given.
        /// </summary>
        public static void DXAU_269(string vsnr, string geburtsname)
        {
            if (string.IsNullOrWhiteSpace(vsnr) || vsnr.Length != 12 || !vsnr.Take(8).All(char.IsDigit) || !char.IsLetter(vsnr[8]) || string.IsNullOrWhiteSpace(geburtsname))
                return;
            char initial = char.ToUpperInvariant(geburtsname.Trim()[0]);
            switch (initial)
            {
                case 'Ä': initial = 'A'; break;
                case 'Ö': initial = 'O'; break;
                case 'Ü': initial = 'U'; break;
            }
            if (char.ToUpperInvariant(vsnr[8]) != initial)
                Fail("DXAU269", "Der Anfangsbuchstabe des Geburtsnamens (" + geburtsname + ") passt nicht zur Versicherungsnummer " + vsnr + ".");
        }

        // Geburtsort (place of birth, optional)

        public static void DXAU_280(string geburtsort) { MaxLength(geburtsort, 34, "DXAU280", "Der Geburtsort"); }

        public static void DXAU_282(string geburtsort) { AllowedCharacters(geburtsort, PlaceSpecials, "DXAU282", "Der Geburtsort"); }

        public static void DXAU_284(string geburtsort) { FirstIsLetter(geburtsort, "DXAU284", "Der Geburtsort"); }

        public static void DXAU_286(string geburtsort) { LastIsNoSeparator(geburtsort, "DXAU286", "Der Geburtsort"); }

        public static void DXAU_288(string geburtsort) { NoSeparatorsInARow(geburtsort, PlaceSpecials, "DXAU288", "Der Geburtsort"); }

        public static void DXAU_290(string geburtsort) { NoPlaceholder(geburtsort, "DXAU290", "Der Geburtsort"); }

        /// <summary>
        /// Without a Versicherungsnummer the place of birth identifies the employee, so it must
        /// name a place (two letters at least) when it is given.
        /// </summary>
        public static void DXAU_292(string vsnr, string geburtsort)
        {
            if (string.IsNullOrWhiteSpace(geburtsort) || (vsnr != null && vsnr.Trim().Length == 12))
                return;
            AtLeastTwoLetters(geburtsort, "DXAU292", "Der Geburtsort (ohne Versicherungsnummer)");
        }

        /// <summary>
        /// The first day of the incapacity: not before the eAU procedure (1 October 2021) and not
        /// in the future.
        /// </summary>
        public static void DXAU_300(DateTime beginn)
        {
            if (beginn.Date < new DateTime(2021, 10, 1))
                Fail("DXAU300", "Der Beginn der Arbeitsunfähigkeit liegt vor dem 01.10.2021: " + beginn.ToString("dd.MM.yyyy"));
            if (beginn.Date > DateTime.Today)
                Fail("DXAU300", "Der Beginn der Arbeitsunfähigkeit liegt in der Zukunft: " + beginn.ToString("dd.MM.yyyy"));
        }

        /// <summary>The birth date: given, not before 1900 and not in the future.</summary>
        public static void DXAU_410(DateTime? geburtsdatum)
        {
            if (geburtsdatum == null)
                Fail("DXAU410", "Das Geburtsdatum muss angegeben sein.");
            if (geburtsdatum.Value.Date < new DateTime(1900, 1, 1) || geburtsdatum.Value.Date > DateTime.Today)
                Fail("DXAU410", "Das Geburtsdatum ist ungültig: " + geburtsdatum.Value.ToString("dd.MM.yyyy"));
        }
    }
}

/*
 * Validates six-character partner tokens. Spaces are removed, letters are uppercased and
 * characters are limited to 0–9, A–Z and *. The sixth character must equal a check digit computed
 * from the first five.
 */
using System;

namespace Brabenia.TimeCard.Core
{
    public class Partner
    {
        public static TokenCheck CheckToken(string token)
        {
            // check len
            if (string.IsNullOrEmpty(token)) return TokenCheck.WrongLength;

            token = token.Replace(" ", string.Empty);
            // Length is checked after spaces are removed, so "AB C12 3" counts as six characters.
            if (token.Length != 6) return TokenCheck.WrongLength;

            // case
            token = token.ToUpperInvariant();

            // check char
            char[] tokenChars = token.ToCharArray();
            for (int i = 0; i < 6; i++)
            {
                char c = tokenChars[i];

                if ((c >= '0' && c <= '9') ||
                    (c >= 'A' && c <= 'Z') ||
                    (c == '*'))
                {
                    // ok
                }
                else
                {
                    return TokenCheck.InvalidChar;
                }
            }

            try
            {
                // Prüfziffer berechen und vergleichen
                if (CheckLastChar(token))
                    return TokenCheck.OK;
                else
                    return TokenCheck.InvalidCheckSum;
            }
            catch (ArgumentException)
            {
                // Maps the ArgumentException that the check-digit calculation raises for a
                // character outside its alphabet to InvalidChar.
                return TokenCheck.InvalidChar;
            }
        }

        private static bool CheckLastChar(string token)
        {
            // Prüfziffer berechen und vergleichen
            char csToken = CalculateMod37_2CheckDigit(token);
            if (csToken == token[5])
            {
                return true;
            }
            return false;
        }
        private static char CalculateMod37_2CheckDigit(string input)
        {
            int q = 36;

            // nur die ersten 5 stellen berechnen
            String inputCalc = input.Substring(0, 5);

            string i = inputCalc.ToUpperInvariant();
            for (int n = 0; n < i.Length; n++)
            {
                char c = i[n];

                int pos = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ*".IndexOf(c);
                if (pos < 0)
                    throw new ArgumentException(string.Format("Ungültiges Zeichen '{0}'. Erlaubt sind 0-9, A-Z und *.", c));

                q = ((q + pos) * 2) % 37;
            }


            // Alphabet indexes run from 0 to 36, with * as 36. For "00000", q goes 36, 35, 33, 29,
            // 21, 5, so the index is (38 - 5) % 37 = 33. That is the letter X, so "00000X" is OK.
            int checkdigit = (38 - q) % 37;

            return ("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ*"[checkdigit]);
        }
    }
}

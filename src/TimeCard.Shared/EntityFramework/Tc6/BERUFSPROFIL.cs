/*
 * Entity class whose fields, except PK_BERUFSPROFIL and KEY_PERSON_EX, are all byte arrays,
 * including Von and Bis pairs such as ProbezeitVon and ProbezeitBis.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class BERUFSPROFIL
    {
        public int PK_BERUFSPROFIL { get; set; }
        public int KEY_PERSON_EX { get; set; }
        public byte[] ErlernterBeruf { get; set; }
        public byte[] Position { get; set; }
        public byte[] Kostenstelle { get; set; }
        public byte[] Optionen { get; set; }
        /// <summary>
        /// The Von/Bis pairs here and below are byte arrays, not DateTime, so no range check is
        /// possible without converting them first.
        /// </summary>
        public byte[] ProbezeitVon { get; set; }
        public byte[] ProbezeitBis { get; set; }
        public byte[] ArbeitserlVon { get; set; }
        public byte[] ArbeitserlBis { get; set; }
        public byte[] AufenthgVon { get; set; }
        public byte[] AufenthgBis { get; set; }
        public byte[] BefristetAb { get; set; }
        public byte[] BefristetBis { get; set; }
        public byte[] SchuleVon { get; set; }
        public byte[] SchuleBis { get; set; }
        public byte[] Finanzamt { get; set; }
        public byte[] Steuerklasse { get; set; }
        public byte[] Kinder { get; set; }
        public byte[] Freibetrag { get; set; }
        public byte[] Krankenkasse { get; set; }
        /// <summary>
        /// Flag is a byte array too, so any bit test needs the bytes read into a number first.
        /// </summary>
        public byte[] Flag { get; set; }
        public byte[] UrlaubVorjahr { get; set; }
        public byte[] UrlaubProJahr { get; set; }
        public byte[] Sonderurlaub { get; set; }
        public byte[] Urlaub { get; set; }
    }
}

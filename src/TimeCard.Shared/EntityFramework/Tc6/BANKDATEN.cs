/*
 * Entity class whose fields besides the two ints are byte arrays, so values like IBAN come back as
 * raw bytes.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class BANKDATEN
    {
        public int PK_BANKDATEN { get; set; }
        public int KEY_PERSON_EX { get; set; }
        public byte[] AbwZahlArt { get; set; }
        public byte[] Bank { get; set; }
        public byte[] IBAN { get; set; }
        public byte[] BIC_SWIFT { get; set; }
        public byte[] AbwInhaber { get; set; }
    }
}

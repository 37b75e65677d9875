/*
 * Entity class linking a KEY_BUCHUNG value to a PFAD string.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class BUCHUNG_BILD
    {
        public int PK_BUCHUNG_BILD { get; set; }
        public int KEY_BUCHUNG { get; set; }
        public string PFAD { get; set; }
    }
}

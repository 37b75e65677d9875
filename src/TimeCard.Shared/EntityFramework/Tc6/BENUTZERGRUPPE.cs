/*
 * Entity class with a BEZEICHNUNG, a KEY_ABTEILUNG value, a ZUORDNUNG int and a ROOT boolean.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class BENUTZERGRUPPE
    {
        public int PK_BENUTZERGRUPPE { get; set; }
        public string BEZEICHNUNG { get; set; }
        public int KEY_ABTEILUNG { get; set; }
        public int ZUORDNUNG { get; set; }
        public bool ROOT { get; set; }
    }
}

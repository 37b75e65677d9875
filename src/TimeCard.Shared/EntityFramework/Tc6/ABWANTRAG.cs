/*
 * Entity class of plain int and string properties; every KEY_ field is a non-nullable int, so an
 * unset KEY_ value reads as 0 rather than null.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ABWANTRAG
    {
        public int PK_ABWANTRAG { get; set; }
        public int KEY_MITARBEITER { get; set; }
        public int KEY_AZKONTO { get; set; }
        public string BESCHREIBUNG { get; set; }
        public int OPTION { get; set; }
        public int STATUS { get; set; }
        public int ART { get; set; }
        public int NUMMER { get; set; }
        public int KEY_NIEDERLASSUNG { get; set; }
    }
}

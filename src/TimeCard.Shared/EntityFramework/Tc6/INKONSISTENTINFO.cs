/*
 * Entity class shaped like ABWANTRAGINFO, but with KEY_MITARBEITER in place of KEY_ABWANTRAG.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class INKONSISTENTINFO
    {
        public int PK_INKONSISTENTINFO { get; set; }
        public int KEY_MITARBEITER { get; set; }
        public int KEY_BENUTZER { get; set; }
        public int ART { get; set; }
        public string EMAIL { get; set; }
    }
}

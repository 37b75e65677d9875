/*
 * Entity class pairing KEY_ABWANTRAG and KEY_BENUTZER int values with an ART code and an EMAIL
 * string.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ABWANTRAGINFO
    {
        public int PK_ABWANTRAGINFO { get; set; }
        public int KEY_ABWANTRAG { get; set; }
        public int KEY_BENUTZER { get; set; }
        public int ART { get; set; }
        public string EMAIL { get; set; }
    }
}

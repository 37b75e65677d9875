/*
 * Entity class pairing a KEY_BENUTZER value with a KEY_BENUTZERGRUPPE value.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class BENUTZERRECHT
    {
        public int PK_BENUTZERRECHT { get; set; }
        public int KEY_BENUTZER { get; set; }
        public int KEY_BENUTZERGRUPPE { get; set; }
    }
}

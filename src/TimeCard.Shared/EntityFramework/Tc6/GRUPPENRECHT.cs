/*
 * Entity class pairing a KEY_BENUTZERGRUPPE value with a KEY_FUNKTION value.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class GRUPPENRECHT
    {
        public int PK_GRUPPENRECHT { get; set; }
        public int KEY_BENUTZERGRUPPE { get; set; }
        public int KEY_FUNKTION { get; set; }
    }
}

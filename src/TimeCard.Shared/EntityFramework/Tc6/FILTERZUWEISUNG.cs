/*
 * Entity class pairing a KEY_BENUTZER value with a KEY_FILTERPROFIL value.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class FILTERZUWEISUNG
    {
        public int PK_FILTERZUWEISUNG { get; set; }
        public int KEY_BENUTZER { get; set; }
        public int KEY_FILTERPROFIL { get; set; }
    }
}

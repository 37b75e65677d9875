/*
 * Entity class holding only a BEZEICHNUNG and a BESCHREIBUNG string.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class FEIERTAGSPROFIL
    {
        public int PK_FEIERTAGSPROFIL { get; set; }
        public string BEZEICHNUNG { get; set; }
        public string BESCHREIBUNG { get; set; }
    }
}

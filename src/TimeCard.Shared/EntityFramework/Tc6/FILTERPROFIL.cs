/*
 * Entity class with a BEZEICHNUNG, an ID separate from PK_FILTERPROFIL, and AKTIV.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class FILTERPROFIL
    {
        public int PK_FILTERPROFIL { get; set; }
        public string BEZEICHNUNG { get; set; }
        public int ID { get; set; }
        public bool AKTIV { get; set; }
    }
}

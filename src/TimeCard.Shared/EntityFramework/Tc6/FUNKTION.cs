/*
 * Entity class of int codes NUMMER, ZUORDNUNGSART, BEREICH and SORTID, plus nullable LIZENZTYP and
 * BEREICHPCTERMINAL that may hold null.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class FUNKTION
    {
        public int PK_FUNKTION { get; set; }
        public int NUMMER { get; set; }
        public int ZUORDNUNGSART { get; set; }
        public int BEREICH { get; set; }
        public int SORTID { get; set; }
        public int? LIZENZTYP { get; set; }
        public int? BEREICHPCTERMINAL { get; set; }
    }
}

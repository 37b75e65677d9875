/*
 * Entity class of five ints: a TABELLENID and KEY pair, a DATENVERSION number and a TYP code.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class AENDERUNGSLOG
    {
        public int PK_AENDERUNGSLOG { get; set; }
        public int TABELLENID { get; set; }
        public int KEY { get; set; }
        public int DATENVERSION { get; set; }
        public int TYP { get; set; }
    }
}

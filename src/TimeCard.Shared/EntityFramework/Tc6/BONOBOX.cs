/*
 * Entity class for one row with strings such as INSTANZ, NAME and SERIENNR, ints COMPORT and
 * LANPORT, a long IP, and fields ZEILE1 to ZEILE4.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class BONOBOX
    {
        public int PK_BONOBOX { get; set; }
        public string INSTANZ { get; set; }
        public string NAME { get; set; }
        public int COMPORT { get; set; }
        /// <summary>
        /// IP is a 64-bit long, not a string, so any text form must be built when it is shown or
        /// parsed.
        /// </summary>
        public long IP { get; set; }
        public bool AKTIV { get; set; }
        public int TYP { get; set; }
        public bool ONLINE { get; set; }
        public int ADDTIME { get; set; }
        public int IGNORETIME { get; set; }
        public int OWTO { get; set; }
        public int ORTO { get; set; }
        public int KEY_NIEDERLASSUNG { get; set; }
        public int LANPORT { get; set; }
        public string PASSWORT { get; set; }
        public string SERIENNR { get; set; }
        public string CREDENTIAL1 { get; set; }
        public string CREDENTIAL2 { get; set; }
        public string SPRACHE { get; set; }
        /// <summary>
        /// ZEILE1 and ZEILE2 are strings while ZEILE3 and ZEILE4 are ints, despite the shared
        /// naming.
        /// </summary>
        public string ZEILE1 { get; set; }
        public string ZEILE2 { get; set; }
        public int ZEILE3 { get; set; }
        public int ZEILE4 { get; set; }
        public int Id_Db_7 { get; set; }
    }
}

/*
 * Entity class with ANMELDENAME, PASSWORT and EMAIL strings, an AKTIV switch, a FLAG int, and a
 * VERTVON/VERTBIS pair with KEY_VERTRETUNG.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class BENUTZER
    {
        public int PK_BENUTZER { get; set; }
        public int KEY_PERSON { get; set; }
        public int ORDNNR { get; set; }
        public string ANMELDENAME { get; set; }
        public string PASSWORT { get; set; }
        public bool AKTIV { get; set; }
        public int FLAG { get; set; }
        public string EMAIL { get; set; }
        public System.DateTime VERTVON { get; set; }
        public System.DateTime VERTBIS { get; set; }
        public int KEY_VERTRETUNG { get; set; }
        public int KEY_NIEDERLASSUNG { get; set; }
        /// <summary>
        /// The only nullable field here, so null stays distinct from the 0 the other ints default
        /// to.
        /// </summary>
        public int? DAFLAG { get; set; }
        public int Id_Db_7 { get; set; }
    }
}

/*
 * Entity class for one row with BUCHUNGSZEIT, BUCHUNGSTEXT and DAUER, several KEY_ int values,
 * status ints and booleans, and an AENDERUNGSART, KEY_BENUTZER and AENDERUNGSZEIT group.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class BUCHUNG
    {
        public int PK_BUCHUNG { get; set; }
        public int KEY_MITARBEITER { get; set; }
        public int KEY_BUCHUNGSART { get; set; }
        public int KEY_AZKONTO { get; set; }
        public DateTime BUCHUNGSZEIT { get; set; }
        public string BUCHUNGSTEXT { get; set; }
        public int DAUER { get; set; }
        public int STATUS { get; set; }
        public bool EXPORTIERT { get; set; }
        public bool TERMINAL { get; set; }
        public int KEY_BONOBOX { get; set; }
        public int SOLLPROZENT { get; set; }
        public int KEY_ABWANTRAG { get; set; }
        public int KEY_NIEDERLASSUNG { get; set; }
        public int AENDERUNGSART { get; set; }
        public int KEY_BENUTZER { get; set; }
        /// <summary>
        /// Non-nullable, so a row built in code without setting it holds DateTime.MinValue.
        /// </summary>
        public DateTime AENDERUNGSZEIT { get; set; }
        public int Id_Db_7 { get; set; }
    }
}

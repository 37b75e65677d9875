/*
 * Entity class for one row of fields, mixing non-nullable values with four nullable ones.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ABWANTRAGBUCHUNG
    {
        public int PK_ABWANTRAGBUCHUNG { get; set; }
        public int KEY_ABWANTRAG { get; set; }
        public int KEY_BENUTZER { get; set; }
        public DateTime BUCHUNGSZEIT { get; set; }
        public int AKTION { get; set; }
        public string TEXT { get; set; }
        public int ART { get; set; }
        public int ANZEIGESTATUS { get; set; }
        /// <summary>
        /// This field and the three below are nullable, so null can mean no value, unlike the 0,
        /// false or DateTime.MinValue the other fields hold when unset.
        /// </summary>
        public int? KEY_ZWEITER_BENUTZER { get; set; }
        public bool? ANTRAG_GENEHMIGT_ERSTER_VORGESETZER { get; set; }
        public bool? ANTRAG_GENEHMIGT_ZWEITER_VORGESETZTER { get; set; }
        public DateTime? BUCHUNGSZEIT_ERSTER_VORGESETZTER { get; set; }
    }
}

/*
 * Entity class with one DATUM per row, a BEZEICHNUNG, a FEST boolean and an ANTEIL int, grouped by
 * KEY_FEIERTAGSPROFIL.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class FEIERTAG
    {
        public int PK_FEIERTAG { get; set; }
        public int KEY_FEIERTAGSPROFIL { get; set; }
        public bool FEST { get; set; }
        public int ANTEIL { get; set; }
        public DateTime DATUM { get; set; }
        public string BEZEICHNUNG { get; set; }
    }
}

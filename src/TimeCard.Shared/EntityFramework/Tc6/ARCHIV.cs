/*
 * Entity class for one row with ERSTELLZEIT and BISDATUM timestamps, a BESCHREIBUNG text, a
 * GELADEN boolean and a VERSION int.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ARCHIV
    {
        public int PK_ARCHIV { get; set; }
        public DateTime ERSTELLZEIT { get; set; }
        public DateTime BISDATUM { get; set; }
        public string BESCHREIBUNG { get; set; }
        public bool GELADEN { get; set; }
        public int VERSION { get; set; }
    }
}

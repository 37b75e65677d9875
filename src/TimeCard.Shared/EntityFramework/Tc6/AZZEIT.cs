/*
 * Entity class with BEGIN and ENDE DateTimes plus a separate DAUER int that nothing here keeps
 * matched to them, an AKTIV switch, and four KEY_ values.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class AZZEIT
    {
        public int PK_AZZEIT { get; set; }
        public int KEY_AZPROFIL { get; set; }
        public int KEY_AZART { get; set; }
        public int KEY_TAG { get; set; }
        public int ART { get; set; }
        public DateTime BEGIN { get; set; }
        public DateTime ENDE { get; set; }
        public int DAUER { get; set; }
        public bool AKTIV { get; set; }
        public int KEY_UVT { get; set; }
    }
}

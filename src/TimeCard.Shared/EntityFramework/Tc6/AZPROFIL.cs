/*
 * Entity class with NAME and KUERZEL strings, RUNDUNG, RGB and SORTID ints, the booleans DISABLED,
 * MONATSSOLL and INVERWENDUNG, and a KEY_ABTEILUNG value.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class AZPROFIL
    {
        public int PK_AZPROFIL { get; set; }
        public string NAME { get; set; }
        public bool DISABLED { get; set; }
        public int RUNDUNG { get; set; }
        public bool MONATSSOLL { get; set; }
        public int KEY_ABTEILUNG { get; set; }
        public string KUERZEL { get; set; }
        public int RGB { get; set; }
        public int SORTID { get; set; }
        public bool INVERWENDUNG { get; set; }
    }
}

/*
 * Entity class with a JAHRESDATUM per KEY_MITARBEITER, int GLEITZEITUEBERTRAG, URLAUB and
 * URLAUBSUEBERTRAG values, a STATUS code and a BERECHNEN switch.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class JAHRESSALDO
    {
        public int PK_JAHRESSALDO { get; set; }
        public int KEY_MITARBEITER { get; set; }
        public DateTime JAHRESDATUM { get; set; }
        public int GLEITZEITUEBERTRAG { get; set; }
        public int URLAUB { get; set; }
        public int URLAUBSUEBERTRAG { get; set; }
        public int STATUS { get; set; }
        public bool BERECHNEN { get; set; }
    }
}

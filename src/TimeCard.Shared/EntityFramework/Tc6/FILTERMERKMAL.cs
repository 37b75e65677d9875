/*
 * Entity class with generic value slots of each type, two ints, two dates, a bool and a string,
 * alongside an ART code and KEY_FILTERPROFIL.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class FILTERMERKMAL
    {
        public int PK_FILTERMERKMAL { get; set; }
        public int KEY_FILTERPROFIL { get; set; }
        public int ART { get; set; }
        public int INTVALUE1 { get; set; }
        public int INTVALUE2 { get; set; }
        public DateTime DATEVALUE1 { get; set; }
        public DateTime DATEVALUE2 { get; set; }
        public bool BOOLVALUE { get; set; }
        public string STRVALUE { get; set; }
    }
}

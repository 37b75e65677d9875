/*
 * Entity class pairing a KEY_FEIERTAGSPROFIL value with a KEY_PERSON value and a VONDATUM.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class FEIERTAGSZUWEISUNG
    {
        public int PK_FEIERTAGSZUWEISUNG { get; set; }
        public int KEY_PERSON { get; set; }
        public int KEY_FEIERTAGSPROFIL { get; set; }
        public DateTime VONDATUM { get; set; }
    }
}

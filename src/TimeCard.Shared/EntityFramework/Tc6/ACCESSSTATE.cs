/*
 * Entity class recording an ENTRYTIME for a KEY_PERSON value within a KEY_ACCESSGROUP value.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ACCESSSTATE
    {
        public int PK_ACCESSSTATE { get; set; }
        public int KEY_ACCESSGROUP { get; set; }
        public int KEY_PERSON { get; set; }
        public DateTime ENTRYTIME { get; set; }
    }
}

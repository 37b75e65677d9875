/*
 * Entity class with one DATUM per row plus OPTION and DAUER ints, alongside a KEY_ABWANTRAG value.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ABWANTRAGTAG
    {
        public int PK_ABWANTRAGTAG { get; set; }
        public int KEY_ABWANTRAG { get; set; }
        public DateTime DATUM { get; set; }
        public int OPTION { get; set; }
        public int DAUER { get; set; }
    }
}

/*
 * Entity class storing a MODE, STATE and INFO text for an ACCESSKEY number, together with two
 * non-nullable DateTime values.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ACCESSKEYMODE
    {
        public int PK_ACCESSKEYMODE { get; set; }
        public int ACCESSKEY { get; set; }
        public int MODE { get; set; }
        public int STATE { get; set; }
        public string INFO { get; set; }
        public DateTime DATE1 { get; set; }
        public DateTime DATE2 { get; set; }
    }
}

/*
 * Entity class recording a LOGTIME, a PERSON_COUNTER int, NAME_PERSON and NAME_USER strings, and a
 * STATE code.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class BILLING
    {
        public int PK_BILLING { get; set; }
        public DateTime LOGTIME { get; set; }
        public int PERSON_COUNTER { get; set; }
        public string NAME_PERSON { get; set; }
        public string NAME_USER { get; set; }
        public int STATE { get; set; }
    }
}

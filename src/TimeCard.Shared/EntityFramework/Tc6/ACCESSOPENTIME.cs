/*
 * Entity class shaped like ACCESSCLOSETIME, with START and END DateTimes and a FLAG, plus an extra
 * MODE int.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ACCESSOPENTIME
    {
        public int PK_ACCESSOPENTIME { get; set; }
        public int KEY_ACCESS { get; set; }
        public DateTime START { get; set; }
        public DateTime END { get; set; }
        public int MODE { get; set; }
        public int FLAG { get; set; }
    }
}

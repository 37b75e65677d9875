/*
 * Entity class giving a START and END DateTime with a FLAG for a KEY_ACCESS value.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ACCESSCLOSETIME
    {
        public int PK_ACCESSCLOSETIME { get; set; }
        public int KEY_ACCESS { get; set; }
        public DateTime START { get; set; }
        public DateTime END { get; set; }
        public int FLAG { get; set; }
    }
}

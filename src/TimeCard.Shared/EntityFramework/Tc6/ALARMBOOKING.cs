/*
 * Entity class recording a START time and REASON code together with KEY_ACCESS, ACCESSKEY and
 * KEY_BONOBOX int values.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ALARMBOOKING
    {
        public int PK_ALARMBOOKING { get; set; }
        public int KEY_ACCESS { get; set; }
        public DateTime START { get; set; }
        public int REASON { get; set; }
        public int ACCESSKEY { get; set; }
        public int KEY_BONOBOX { get; set; }
    }
}

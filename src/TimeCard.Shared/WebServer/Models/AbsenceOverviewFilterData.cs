/*
 * Plain data holder for one filter entry: integer key, order and value, plus text.
 */
using System;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class AbsenceOverviewFilterData
    {
        public int Key { get; set; }
        public String Text { get; set; }
        public int Order { get; set; }
        public int Value { get; set; }
    }
}

/*
 * For one person and date, says whether a correction request is possible and which booking time
 * window applies, with flags for a shifted range, a closed month and a date before recording
 * began.
 */
using System;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class CorrAppDateView
    {
        public int personId { get; set; }
        public DateTime Date { get; set; }
        public bool IsCorrAppAvailable { get; set; }  
        public bool IsBookingtimeRangeShifted { get; set; }                                        
        public bool IsMonthClosed { get; set; }       
        public bool IsBeforeRecordingBegin { get; set; }
        public DateTime BookingtimeStart { get; set; }
        public DateTime BookingtimeEnd { get; set; }
    }
}

/*
 * Reports a balance calculation's progress: whether it runs, when it started, and Count out of
 * Total.
 */
using System;


namespace Brabenia.TimeCard.WebServer.Models
{
    public class CalculateBalanceProgessView
    {    
        public bool IsRunning { get; set; }
        public DateTime StartTime { get; set; }
        public Int32 Count { get; set; }
        public Int32 Total { get; set; }
    }
}

/*
 * One carry-over line for a day: name, account, output format code and a float duration.
 */
using System;
namespace Brabenia.TimeCard.WebServer.Models
{
    public class DailyCarryOverView
    {
        public string Name { get; set; }
        public string CalcAccount { get; set; }
        public Int32 OutputFormat { get; set; }
        public float Duration { get; set; }
    }
}

/*
 * A plain data shape for a booking row with its raw time and type, optional evaluated and rounded
 * times, a description, a daily-balance reference, two durations in seconds, an optional object
 * reference and a user-change flag.
 */
using System;

using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class viewSYSTEM_BOOKING
    {
        public int Id { get; set; }

        public int eSubSystem { get; set; }

        public int refPerson { get; set; }

        public DateTime BookingTime { get; set; }

        public int eType { get; set; }

        /// <summary>
        /// EvaluatedTime and RoundedTime may be null, while BookingTime always holds a value.
        /// </summary>
        public DateTime? EvaluatedTime { get; set; }

        public DateTime? RoundedTime { get; set; }

        public string Description { get; set; }

        public int refDailyBalance { get; set; }

        public int DurationInSec { get; set; }

        public int AutoBreakInSec { get; set; }

        public int? refObject { get; set; }

        public bool IsUserChange { get; set; }
    }
}

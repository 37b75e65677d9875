/*
 * Holds one project booking of a daily balance with its project and optional work-operation
 * reference, start and end times, break and duration.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewDAILY_PROJECTS
        {
            public int Id { get; set; }
            public int refDailyBalance { get; set; }
            public int refProject { get; set; }
            /// <summary>
            /// refWorkOperation is nullable, so a booking can have a project but no work operation.
            /// </summary>
            public Nullable<int> refWorkOperation { get; set; }
            public System.DateTime BookingTime { get; set; }
            public System.DateTime BookingEndTime { get; set; }
            /// <summary>
            /// BreakInSec and DurationInSec are stored as given; nothing here computes them from
            /// BookingTime and BookingEndTime.
            /// </summary>
            public int BreakInSec { get; set; }
            public int DurationInSec { get; set; }
            public string Token { get; set; }
            public Nullable<int> Number { get; set; }
            public string Name { get; set; }
        }
    
}

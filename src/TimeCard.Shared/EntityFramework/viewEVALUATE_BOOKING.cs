/*
 * Holds one booking with its subsystem, person, booking time, type and optional evaluated and
 * rounded times.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewEVALUATE_BOOKING
        {
            public int Id { get; set; }
            public int eSubSystem { get; set; }
            public int refPerson { get; set; }
            public System.DateTime BookingTime { get; set; }
            public int eType { get; set; }
            /// <summary>
            /// EvaluatedTime and RoundedTime are nullable, so an unprocessed booking reads null for
            /// both.
            /// </summary>
            public Nullable<System.DateTime> EvaluatedTime { get; set; }
            public Nullable<System.DateTime> RoundedTime { get; set; }
        }
    
}

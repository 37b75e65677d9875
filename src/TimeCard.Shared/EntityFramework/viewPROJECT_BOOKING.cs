/*
 * Has the same property names and types as viewPRJFREE_BOOKING, with no shared code between them.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewPROJECT_BOOKING
        {
            public int Id { get; set; }
            public int eSubSystem { get; set; }
            public int refPerson { get; set; }
            public System.DateTime BookingTime { get; set; }
            public int eType { get; set; }
            /// <summary>
            /// EvaluatedTime and RoundedTime are nullable and may be absent on any booking.
            /// </summary>
            public Nullable<System.DateTime> EvaluatedTime { get; set; }
            public Nullable<System.DateTime> RoundedTime { get; set; }
            public string Description { get; set; }
            public int refProject { get; set; }
            /// <summary>
            /// refWorkOperations may be null; WorkOperationName is a string and may be null as
            /// well.
            /// </summary>
            public Nullable<int> refWorkOperations { get; set; }
            public bool Begin { get; set; }
            public string ProjectName { get; set; }
            public string WorkOperationName { get; set; }
        }
    
}

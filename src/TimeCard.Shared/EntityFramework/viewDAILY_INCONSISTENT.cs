/*
 * Has the same layout as viewDAILY_COREVIOLATION, with an extra nullable refTypeObject among the
 * leading columns.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewDAILY_INCONSISTENT
        {
            /// <summary>
            /// t1Id identifies the leading record and Id the balance record; they are separate
            /// values.
            /// </summary>
            public int t1Id { get; set; }
            public int refDailyBalance { get; set; }
            /// <summary>
            /// refTypeObject is nullable, so a row may carry no object reference.
            /// </summary>
            public Nullable<int> refTypeObject { get; set; }
            public int eType { get; set; }
            public int Id { get; set; }
            public int refPerson { get; set; }
            public int refWorkingProfile { get; set; }
            public System.DateTime BalanceDate { get; set; }
            public System.DateTime Calculated { get; set; }
            public bool Changed { get; set; }
            /// <summary>
            /// Begin, End, FirstCO, LastGO and TargetTimeInSec can be null; the remaining balance
            /// columns always have a value.
            /// </summary>
            public Nullable<System.DateTime> Begin { get; set; }
            public Nullable<System.DateTime> End { get; set; }
            public Nullable<System.DateTime> FirstCO { get; set; }
            public Nullable<System.DateTime> LastGO { get; set; }
            public Nullable<int> TargetTimeInSec { get; set; }
            public int refScheduleCalc { get; set; }
        }
    
}

/*
 * Combines a leading t1Id, refDailyBalance and eType with the daily balance columns from Id
 * through refScheduleCalc in one flat row.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewDAILY_COREVIOLATION
        {
            /// <summary>
            /// t1Id and Id are separate keys: t1Id belongs to the leading columns and Id to the
            /// balance columns, so the two must not be swapped when matching rows.
            /// </summary>
            public int t1Id { get; set; }
            public int refDailyBalance { get; set; }
            public int eType { get; set; }
            public int Id { get; set; }
            public int refPerson { get; set; }
            public int refWorkingProfile { get; set; }
            public System.DateTime BalanceDate { get; set; }
            public System.DateTime Calculated { get; set; }
            public bool Changed { get; set; }
            /// <summary>
            /// The boundary times and TargetTimeInSec are nullable; refScheduleCalc is not and
            /// defaults to 0.
            /// </summary>
            public Nullable<System.DateTime> Begin { get; set; }
            public Nullable<System.DateTime> End { get; set; }
            public Nullable<System.DateTime> FirstCO { get; set; }
            public Nullable<System.DateTime> LastGO { get; set; }
            public Nullable<int> TargetTimeInSec { get; set; }
            public int refScheduleCalc { get; set; }
        }
    
}

/*
 * Holds the same kind of account-with-schedule row as viewCALC_ACC_WITH_SCHEDULE, but with
 * PersonTrec in place of GroupTrec and an extra CalcDate column.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewCALC_ACC_WITH_SCHEDULE_INDV
        {
            public int Id { get; set; }
            public int refCalculation { get; set; }
            public int refPerson { get; set; }
            public System.DateTime CalculateDate { get; set; }
            public System.DateTime RangeMax { get; set; }
            public System.DateTime RangeMin { get; set; }
            public float StartValue { get; set; }
            public float TargetValue { get; set; }
            public float TotalValue { get; set; }
            /// <summary>
            /// CalcDate is a separate non-nullable DateTime beside CalculateDate; neither is set
            /// from the other, and both default to DateTime.MinValue when unset.
            /// </summary>
            public System.DateTime CalcDate { get; set; }
            public float CalcValue { get; set; }
            public float BeforeLimitValue { get; set; }
            public float CalcThreshold { get; set; }
            public string Name { get; set; }
            public Nullable<int> Calculation_eType { get; set; }
            public Nullable<int> ePeriodType { get; set; }
            public Nullable<int> eTargetType { get; set; }
            public Nullable<int> eOutputFormat { get; set; }
            /// <summary>
            /// PersonTrec is nullable, like the other int settings columns here, so absence reads
            /// as null.
            /// </summary>
            public Nullable<int> PersonTrec { get; set; }
            public System.DateTime ValidFrom { get; set; }
            /// <summary>
            /// ValidTo may be null for an open end; no check ties it to ValidFrom.
            /// </summary>
            public Nullable<System.DateTime> ValidTo { get; set; }
            public bool Show { get; set; }
        }
    
}

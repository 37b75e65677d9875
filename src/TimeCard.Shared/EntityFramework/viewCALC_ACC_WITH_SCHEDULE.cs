/*
 * Combines calculation account values for a person with validity dates, output and display
 * settings in one flat row of auto-properties. Unlike the plain account classes, its range bounds
 * and float values are non-nullable.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewCALC_ACC_WITH_SCHEDULE
        {
            public int Id { get; set; }
            public int refCalculation { get; set; }
            public int refPerson { get; set; }
            public System.DateTime CalculateDate { get; set; }
            /// <summary>
            /// RangeMax, RangeMin and the float values cannot hold null; when unset they default to
            /// DateTime.MinValue and 0.
            /// </summary>
            public System.DateTime RangeMax { get; set; }
            public System.DateTime RangeMin { get; set; }
            public float StartValue { get; set; }
            public float TargetValue { get; set; }
            public float TotalValue { get; set; }
            public float CalcValue { get; set; }
            public float BeforeLimitValue { get; set; }
            public float CalcThreshold { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// The type, period, target, output and GroupTrec columns are nullable ints, so they
            /// read as null rather than 0 when absent.
            /// </summary>
            public Nullable<int> Calculation_eType { get; set; }
            public Nullable<int> ePeriodType { get; set; }
            public Nullable<int> eTargetType { get; set; }
            public Nullable<int> eOutputFormat { get; set; }
            public Nullable<int> GroupTrec { get; set; }
            public System.DateTime ValidFrom { get; set; }
            /// <summary>
            /// ValidTo is nullable while ValidFrom is not, so a row can be open-ended; nothing here
            /// checks that ValidFrom comes before ValidTo.
            /// </summary>
            public Nullable<System.DateTime> ValidTo { get; set; }
            public bool Show { get; set; }
        }
    
}

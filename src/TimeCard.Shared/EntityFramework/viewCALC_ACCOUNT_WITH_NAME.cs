/*
 * Carries the same property names and types as viewCALC_ACCOUNT_CURRENT, but no base type or
 * shared code links the two classes, so editing one does not change the other.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewCALC_ACCOUNT_WITH_NAME
        {
            public int Id { get; set; }
            public int refCalculation { get; set; }
            public int refPerson { get; set; }
            public System.DateTime CalculateDate { get; set; }
            public Nullable<int> refPeriod { get; set; }
            public Nullable<System.DateTime> RangeMin { get; set; }
            public Nullable<System.DateTime> RangeMax { get; set; }
            public Nullable<float> StartValue { get; set; }
            public Nullable<float> TotalValue { get; set; }
            public Nullable<float> CalcValue { get; set; }
            public Nullable<float> BeforeLimitValue { get; set; }
            public Nullable<float> CalcThreshold { get; set; }
            /// <summary>
            /// Name is the only reference-type column and may be null.
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// The e-prefixed columns are plain int, not enum types, so any integer is accepted and
            /// nothing casts or range-checks them here.
            /// </summary>
            public int ePeriodType { get; set; }
            public int eType { get; set; }
            public int eTargetType { get; set; }
        }
    
}

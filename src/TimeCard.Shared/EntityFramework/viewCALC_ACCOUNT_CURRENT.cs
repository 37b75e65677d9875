/*
 * Holds one calculation account row for a person as plain auto-properties with no logic, so
 * nothing here checks ranges, order or consistency between the values.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewCALC_ACCOUNT_CURRENT
        {
            public int Id { get; set; }
            public int refCalculation { get; set; }
            public int refPerson { get; set; }
            public System.DateTime CalculateDate { get; set; }
            /// <summary>
            /// refPeriod, RangeMin and RangeMax are nullable, so a reader must handle rows that
            /// have no period or no range bounds.
            /// </summary>
            public Nullable<int> refPeriod { get; set; }
            public Nullable<System.DateTime> RangeMin { get; set; }
            public Nullable<System.DateTime> RangeMax { get; set; }
            /// <summary>
            /// These values are single-precision floats, so large values are rounded: 123456789 is
            /// stored as 123456792.
            /// </summary>
            public Nullable<float> StartValue { get; set; }
            public Nullable<float> TotalValue { get; set; }
            public Nullable<float> CalcValue { get; set; }
            public Nullable<float> BeforeLimitValue { get; set; }
            public Nullable<float> CalcThreshold { get; set; }
            public string Name { get; set; }
            public int ePeriodType { get; set; }
            public int eType { get; set; }
            public int eTargetType { get; set; }
        }
    
}

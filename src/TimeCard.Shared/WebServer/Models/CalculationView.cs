/*
 * Carries one calculation account's values for a range: start, target, total, carry-over,
 * calculated, available and taken amounts, most as a float with a matching text form.
 * CalculationViewForTerminal extends it with the calculation and target types.
 */
using System;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Core.UtilityClasses;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class CalculationView // CalcAccount
    {
        /// <summary>
        /// The empty constructor leaves every number at 0, every string null and every date at
        /// DateTime.MinValue.
        /// </summary>
        public CalculationView()
        {

        }

        public int Id { get; set; }
        public int OrderNo { get; set; }
        public string Name { get; set; }
        public PeriodType Period { get; set; }
        public int OutputFormat { get; set; }
        public bool IsHoliday { get; set; } // kept for backward compatibility

        public string AbsenceName { get; set; }  // kept for backward compatibility

        public DateTime RangeMin { get; set; }
        public DateTime RangeMax { get; set; }
        public string RangeText { get; set; }

        public float StartValue { get; set; }
        public float TargetValue { get; set; }
        public float TotalValue { get; set; }
        public float CarryOver { get; set; }

        public float CalcValue { get; set; }
        public string CalcText { get; set; }
        public float CalcRangeValue { get; set; }
        public string CalcRangeText { get; set; }

        public float AvailableValue { get; set; }
        public string AvailableText { get; set; }

        public float BeforeLimitValue { get; set; }
        public float CalcThreshold { get; set; }

        public float TakenValue { get; set; }
        public float RequestedValue { get; set; }
        public float ApprovedValue { get; set; }
        public float CancelModifyValue { get; set; }
    }
}

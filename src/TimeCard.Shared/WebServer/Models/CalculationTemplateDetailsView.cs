/*
 * Holds every editable setting of one calculation template, from its type, period and limits to
 * the accounts, absence, project, surcharges and script it draws on. Each related record is
 * carried as an id plus a display name, or as an id array plus one joined name string.
 */
using System;
using Brabenia.TimeCard.EntityFramework;
using System.ComponentModel.DataAnnotations;
using Brabenia.TimeCard.Core.UtilityClasses;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class CalculationTemplateDetailsView
    {
        /// <summary>
        /// firstUsedDate starts as DateTime.MinValue written in the current culture's short date
        /// format, so its text depends on that culture and is not fixed.
        /// </summary>
        public CalculationTemplateDetailsView()
        {
            firstUsedDate = DateTime.MinValue.ToShortDateString();
        }

        public int Id { get; set; }
        public bool IsImport { get; set; }
        public Int32 OrderNo { get; set; }               
        public String Name { get; set; }
        public int[] ClassIds { get; set; }             
        public String ClassNames { get; set; }
        public CalculationType Type { get; set; }
        public PeriodType Period { get; set; }
        public CalculationTargetType TargetType { get; set; }
        /// <summary>
        /// Nullable, so LimitMin, LimitMax and Threshold can be left without a value instead of
        /// holding 0.
        /// </summary>
        public Nullable<Int32> LimitMin { get; set; }
        public Nullable<Int32> LimitMax { get; set; }
        public bool DynamicLimitMax { get; set; }
        public Nullable<Int32> Threshold { get; set; }
        /// <summary>
        /// Three separate flags, so any combination of less, equal and more can be set together.
        /// </summary>
        public bool SubtractIfLess { get; set; }
        public bool SubtractIfEqual { get; set; }
        public bool SubtractIfMore { get; set; }
        /// <summary>
        /// Unlike the members around it, this is a public field, not a property, so anything that
        /// reads or binds only properties passes over it.
        /// </summary>
        public string firstUsedDate;
        public bool IsActive { get; set; }
        public bool IsUsed { get; set; }
        public bool DefaultMonthOverview { get; set; }
        public bool IsSystem { get; set; }
        public bool IsClosed { get; set; }
        public bool IsSystemAccount { get; set; }
        public bool IsHidden { get; set; }
        public bool HasCarry { get; set; }
        public CalcExtPeriodValue OutputPeriodValue { get; set; }
        public Int32 OutputCalculationId { get; set; }
        public String OutputCalculationName { get; set; }
        public Int32 BalanceDateAdd { get; set; }
        public bool BalanceAddToTotal { get; set; }
        public bool NegativValue { get; set; }
        public Int32? AbsenceId { get; set; }
        public String AbsenceName { get; set; }
        public CalcOutputFormat OutputFormat { get; set; }
        public Nullable<Single> AbsenceTargetValue { get; set; }
        public Int32? ProjectId { get; set; }
        public String ProjectName { get; set; }
        public Int32? WorkOperationId { get; set; }
        public String WorkOperationName { get; set; }
        public Nullable<Single> ProjectTargetValue { get; set; }
        public int[] SurchargeIds { get; set; }
        public String SurchargeNames { get; set; }
        public Nullable<Int32> InputCalculationId { get; set; }
        public String InputCalculationName { get; set; }
        public CalcExtPeriodValue PeriodValue { get; set; }
        public bool IsFactorPercent { get; set; }
        public Single Factor { get; set; }
        public bool UseScript { get; set; } = false;
        public String Script { get; set; }
        public FreeFieldEntryView[] FreeFields { get; set; }

    }
}

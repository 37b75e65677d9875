/*
 * Carries one person's day as plain settable properties with no logic, so every value, the nested
 * arrays included, is whatever the code that fills it assigns.
 */
using System;
using Brabenia.TimeCard.WebServer.Models;

namespace Brabenia.TimeCard.EntityFramework.Calatogs
{
    /// <summary>
    /// The daily overview of one person and day that DbHelper.GetDailyBalanceView builds: the
    /// day's bookings summed up (first come, last go, times in seconds), the flags of the day
    /// (0/1 and true/false), its absences, carry-overs, projects and calculation accounts. Id is
    /// the person, -1 for an empty view.
    /// </summary>
    public class DailyBalanceView
    {
        public int Id { get; set; }
        public DateTime Date { get; set; }
        public bool UseLicence { get; set; }
        public bool Available { get; set; }
        /// <summary>
        /// FirstCO and LastGO are nullable, so a day can have neither; callers must check HasValue
        /// before using them.
        /// </summary>
        public DateTime? FirstCO { get; set; }
        public DateTime? LastGO { get; set; }
        /// <summary>
        /// TargetTimeInSec, TotalTime and DailyBreakTime are nullable ints, while WorkingTimeInSec
        /// is a plain int that stays 0 when nothing sets it.
        /// </summary>
        public int? TargetTimeInSec { get; set; }
        public int? TotalTime { get; set; }
        public int? DailyBreakTime { get; set; }
        public int WorkingTimeInSec { get; set; }
        public string WorkingProfile { get; set; }
        /// <summary>
        /// The day's flags are ints, not bools, so they are tested against a value, e.g.
        /// Inconsistent == 1, rather than used directly as conditions.
        /// </summary>
        public int Inconsistent { get; set; }
        public string InconsistentReason { get; set; }
        public int MissingBookings { get; set; }
        public int CoreTimeViolation { get; set; }
        public int AllowedTime { get; set; }
        public int IgnoreAutoBreaks { get; set; }
        public string IgnoreAutoBreaksReason { get; set; }
        public int IgnoreEvaluation { get; set; }
        public string IgnoreEvaluationPeriod { get; set; }
        public string IgnoreEvaluationReason { get; set; }
        public int IgnoreProfileRecognition { get; set; }
        public int HasProfileRecognition { get; set; }
        public int HolidayBan { get; set; }
        public bool IsToday { get; set; }
        public bool HasCarryOverToday { get; set; }
        public int Notifications { get; set; }
        public string[] NotificationsText { get; set; }
        public int MonthClosed { get; set; }
        public bool IsBeforeRecordingBegin { get; set; }
        public bool HasOpenCorrApp { get; set; }
        public bool IsTimeRecordingProfileMissing { get; set; }
        public bool IsWorkingProfileMissing { get; set; }
        public bool IsBookingtimeRangeShifted { get; set; }
        public DateTime BookingtimeStart { get; set; }
        public DateTime BookingtimeEnd { get; set; }
        public bool IsOptionalWorkingProfile { get; set; }
        public bool IsMonatssoll { get; set; }
        public bool IsTRecProfileFromGroup { get; set; }
        public int Interruption { get; set; }
        /// <summary>
        /// The five arrays have no initializer and stay null until assigned; ManualCarryOvers and
        /// SystemCarryOvers share the element type DailyCarryOverView.
        /// </summary>
        public DailyAbsenceView[] Absences { get; set; }
        public DailyCarryOverView[] ManualCarryOvers { get; set; }
        public DailyCarryOverView[] SystemCarryOvers { get; set; }
        public DailyProjectsView[] Projects { get; set; }
        public CalculationView[] Calculations { get; set; }
    }
}

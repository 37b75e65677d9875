/*
 * Entity row for one absence within a daily balance, with optional Color, a BookingTime, two
 * flags, and durations in seconds and in days.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblDAILY_ABSENCES
    {
        public int Id { get; set; }
        public int refDailyBalance { get; set; }
        public int refAbsence { get; set; }
        public int? Color { get; set; }
        public System.DateTime BookingTime { get; set; }
        public bool IsWorkingTime { get; set; }
        public bool IsPeriod { get; set; }
        public int AutoBreakInSec { get; set; }
        public int DurationInSec { get; set; }
        /// <summary>
        /// A float day count kept beside DurationInSec; nothing in this class keeps the two in
        /// step.
        /// </summary>
        public float DurationInDays { get; set; }

        public virtual tblABSENCE tblABSENCE { get; set; }
        public virtual tblDAILY_BALANCE tblDAILY_BALANCE { get; set; }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.EntityFramework.Calatogs;
using Brabenia.TimeCard.WebServer.Models;

namespace Brabenia.TimeCard.WebServer.Data.Models
{
    /// <summary>
    /// The half of DbHelper that the daily overview and the terminals call: the day's bookings as
    /// rows, the overview of today, and the days off that a days-off account counts.
    /// </summary>
    public partial class DbHelper
    {
        /// <summary>Info of a row whose time or duration is not known.</summary>
        public const string NoTimeInfo = "-:--:--";

        /// <summary>
        /// The daily overview of a person for one day, as the terminals show it: no period end,
        /// the accounts of the period before on the first day of a month, no system accounts.
        /// </summary>
        public static DailyBalanceView GetDailyBalanceView(TIMECARDEntities timecardDB, int personID, DateTime dt)
        {
            return GetDailyBalanceView(timecardDB, personID, dt, null, dt.Day == 1, false);
        }

        /// <summary>
        /// The bookings of a person on one day as rows of a booking list, in time order: Type is
        /// the booking type, Time the time of day (HH:mm), Info the time in timeFormat (for the
        /// system breaks and the end of day their duration, NoTimeInfo where none is known), with
        /// the absence, project and work operation of the booking and its comment. The temporary
        /// bookings of absence applications and the marker bookings that only steer the
        /// evaluation (ignore autobreak, profile recognition or evaluation, holiday ban) are left
        /// out unless asked for.
        /// </summary>
        public static List<BookingView> GetBookingsForUI(TIMECARDEntities timecardDB, int personId, DateTime day, string timeFormat, bool withAbsenceApplications, bool withEvaluationMarkers)
        {
            DateTime from = day.Date;
            DateTime to = from.AddDays(1);
            var markers = new List<int> { (int)BookingType.IgnoreAutoB, (int)BookingType.IgnoreProRec, (int)BookingType.IgnoreEval, (int)BookingType.HolidayBan };
            int absApp = (int)BookingType.AbsApp;

            var bookings = timecardDB.tblBOOKING.AsNoTracking()
                .Where(b => b.refPerson == personId && b.BookingTime >= from && b.BookingTime < to)
                .Where(b => withAbsenceApplications || b.eType != absApp)
                .Where(b => withEvaluationMarkers || !markers.Contains(b.eType))
                .OrderBy(b => b.BookingTime).ThenBy(b => b.Id)
                .Select(b => new
                {
                    b.Id,
                    b.BookingTime,
                    b.eType,
                    Absence = b.tblABSENCE_BOOKING.Select(a => new { a.refAbsence, a.Duration, a.eDurationState }).FirstOrDefault(),
                    Project = b.tblPROJECT_BOOKING.Select(p => new { p.refProject, p.refWorkOperations }).FirstOrDefault(),
                    Duration = b.tblSYSTEM_BOOKING.Select(s => (int?)s.DurationInSec).FirstOrDefault(),
                    Comment = b.tblBOOKING_EXT.Select(e => e.Description).FirstOrDefault(),
                })
                .ToList();

            var rows = new List<BookingView>();
            foreach (var b in bookings)
            {
                bool hasDuration = b.eType == (int)BookingType.sysAutoB || b.eType == (int)BookingType.sysBreak
                    || b.eType == (int)BookingType.sysMinB || b.eType == (int)BookingType.sysStop;
                string info;
                if (hasDuration)
                    info = b.Duration.HasValue ? DurationText(b.Duration.Value) : NoTimeInfo;
                else
                    info = b.BookingTime.ToString(string.IsNullOrEmpty(timeFormat) ? "HH:mm:ss" : timeFormat);

                rows.Add(new BookingView()
                {
                    ID = b.Id,
                    Timestamp = new DateTimeOffset(b.BookingTime),
                    Type = b.eType,
                    Time = b.BookingTime.ToString("HH:mm"),
                    Info = info,
                    Comment = b.Comment,
                    AbsenceId = b.Absence?.refAbsence ?? 0,
                    ProjectId = b.Project?.refProject ?? 0,
                    WorkoperationId = b.Project?.refWorkOperations ?? 0,
                    Valid = true
                });
            }
            return rows;
        }

        /// <summary>A duration in seconds as H:mm:ss (negative with a leading minus).</summary>
        private static string DurationText(int seconds)
        {
            TimeSpan span = TimeSpan.FromSeconds(Math.Abs(seconds));
            return (seconds < 0 ? "-" : "") + string.Format("{0}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
        }

        /// <summary>
        /// What the given bookings of days off count for the absence refAbsence (every absence
        /// when it is negative), in days (outputFormat Days) or seconds (Hours): approved counts
        /// the bookings made, requested the temporary bookings of new applications, cancelModify
        /// those of change and cancellation applications. A whole day counts one day (its target
        /// time in seconds), a half day half of it, a percent booking its share, a booking in
        /// seconds its duration (its share of the day's target time in days).
        /// </summary>
        private static void GetHolidays(TIMECARDEntities timecardDB, tblPERSON person, int refAbsence, List<tblBOOKING> bookings, int outputFormat, out float approved, out float requested, out float cancelModify)
        {
            approved = 0.0f;
            requested = 0.0f;
            cancelModify = 0.0f;
            if (bookings == null || bookings.Count == 0)
                return;

            List<int> bookingIds = bookings.Select(b => b.Id).ToList();
            var absenceBookings = timecardDB.tblABSENCE_BOOKING.AsNoTracking()
                .Where(a => bookingIds.Contains(a.refBooking) && (refAbsence < 0 || a.refAbsence == refAbsence))
                .Select(a => new
                {
                    a.Id,
                    a.refBooking,
                    a.Duration,
                    a.eDurationState,
                    AppType = a.tblABSAPP_BOOKING.Where(ab => ab.Temporary).Select(ab => (int?)ab.tblABSAPP_DETAILS.eType).FirstOrDefault()
                })
                .ToList();

            bool inDays = outputFormat == (int)CalcOutputFormat.Days;
            foreach (var absence in absenceBookings)
            {
                tblBOOKING booking = bookings.First(b => b.Id == absence.refBooking);
                float value = AbsenceValue(timecardDB, person, booking.BookingTime.Date, absence.eDurationState, absence.Duration, inDays);

                if (booking.eType == (int)BookingType.IncompleteHoliday || absence.AppType.HasValue)
                {
                    if (absence.AppType == (int)AbsAppType.Modification || absence.AppType == (int)AbsAppType.Cancelation)
                        cancelModify += value;
                    else
                        requested += value;
                }
                else
                {
                    approved += value;
                }
            }
        }

        private static float AbsenceValue(TIMECARDEntities timecardDB, tblPERSON person, DateTime day, int durationState, int duration, bool inDays)
        {
            float dayShare;
            switch ((BookingDuration)durationState)
            {
                case BookingDuration.FullTime:
                    dayShare = 1.0f;
                    break;
                case BookingDuration.HalfDay:
                    dayShare = 0.5f;
                    break;
                case BookingDuration.Percent:
                    dayShare = duration / 100.0f;
                    break;
                default:
                    // A duration in seconds: in seconds as it is, in days as its share of the
                    // day's target time.
                    if (!inDays)
                        return duration;
                    int target = TargetTimeInSec(timecardDB, person, day);
                    return target > 0 ? (float)duration / target : 0.0f;
            }
            return inDays ? dayShare : dayShare * TargetTimeInSec(timecardDB, person, day);
        }

        private static int TargetTimeInSec(TIMECARDEntities timecardDB, tblPERSON person, DateTime day)
        {
            int personId = person.Id;
            return timecardDB.viewDAILY_BALANCE.AsNoTracking()
                .Where(d => d.refPerson == personId && d.BalanceDate == day)
                .Select(d => d.TargetTimeInSec).FirstOrDefault() ?? 0;
        }
    }
}

/*
 * Static database helpers for the web server's time-card pages: they read people, profiles,
 * schedules, bookings and settings through the Entity Framework context, and turn them into
 * display strings, flags and view models. The second DeleteAbsences overload and GetLimitDate walk
 * day by day from a start date. On each day they ask IsWorkingDayOrHoliday whether the day counts,
 * and they match that day's Holiday booking against the absence data of a reference booking.
 * GetDailyBalanceView builds one DailyBalanceView from GetTRecProfile, GetLastCreatedSchedule,
 * GetBookingTimeLimits, GetNotificationText, GetRangeText and GetHolidays.
 * GetAllCalculationForTerminal repeats its account part in reduced form. Deletions and edits only
 * change the context; the SaveChanges wrappers persist them and report failures through an
 * ErrorResultView.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;

using Brabenia.TimeCard.AbsenceApplication;
using Brabenia.TimeCard.CorrectionApplication;
using Brabenia.TimeCard.Timerecording;
using Brabenia.TimeCard.EntityFramework.Calatogs;
using Brabenia.TimeCard.WebServer.Models;

namespace Brabenia.TimeCard.WebServer.Data.Models
{

    public partial class DbHelper
    {

        /// <summary>
        /// NLog logger object
        /// </summary>
        private static NLog.ILogger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// delete absences for an full year absencees
        /// </summary>
        /// <param name="timecardDB"></param>
        /// <param name="from"></param>
        /// <param name="personID"></param>
        /// <param name="booking"></param>
        /// <param name="pTo"></param>
        public static void DeleteAbsences(ContextTIMECARD timecardDB, DateTime from, int personID, tblBOOKING booking, DateTime pTo)
        {
            // The absence id, duration state and duration of the booking's first absence link form
            // the match key. A booking without any absence link has nothing to match, so the
            // method returns without removing anything.
            var bab = booking.tblABSENCE_BOOKING.FirstOrDefault();
            if (bab == null)
                return;

            var absenceId = bab.tblABSENCE.Id;
            var durationState = bab.eDurationState;
            var duration = bab.Duration;

            var person = timecardDB.tblPERSON.Where(t => t.Id == personID).FirstOrDefault();

            // Truncating the start to midnight puts Holiday bookings made at any time on the first
            // day inside the range. The upper bound is one day after pTo and exclusive, so
            // bookings on pTo's own day are included when pTo is a midnight value.
            from = from.Date;

            var toplusone = pTo.AddDays(1);

            // Selects the person's Holiday bookings in the range whose absence link matches all
            // three key values. A day booked with another absence, duration state or duration
            // keeps its booking. The person filter uses booking.refPerson, and days are not
            // checked against the working-day calendar, unlike in the day-walking overload.
            var sql = from b in timecardDB.tblBOOKING
                      join absb in timecardDB.tblABSENCE_BOOKING on b.Id equals absb.refBooking
                      where b.refPerson == booking.refPerson && b.BookingTime >= @from && b.BookingTime < toplusone && b.eType == (int)BookingType.Holiday &&
                      absb.refAbsence == absenceId && absb.eDurationState == durationState && absb.Duration == duration
                      select new
                      {
                          b = b,
                          absb = absb

                      };

            // The query runs when RemoveRange enumerates it, and the matched bookings are only
            // marked as deleted in the context. Nothing reaches the database until the context is
            // saved, for example through one of the SaveChanges wrappers.
            timecardDB.tblBOOKING.RemoveRange(sql.Select(b => b.b));

        }

        /// <summary>
        /// delete absences if absence over days off
        /// </summary>
        /// <param name="timecardDB"></param>
        /// <param name="checkDate"></param>
        /// <param name="personID"></param>
        /// <param name="booking"></param>
        /// <param name="addDays"></param>
        /// <returns></returns>
        public static DateTime DeleteAbsences(ContextTIMECARD timecardDB, DateTime checkDate, int personID, tblBOOKING booking, int addDays)
        {
            // Uses the same match key as the range overload: the absence id, duration state and
            // duration of the first absence link. A booking without a link returns checkDate
            // unchanged, including its time part.
            var bab = booking.tblABSENCE_BOOKING.FirstOrDefault();
            if (bab == null)
                return checkDate;

            var absenceId = bab.tblABSENCE.Id;
            var durationState = bab.eDurationState;
            var duration = bab.Duration;

            var person = timecardDB.tblPERSON.Where(t => t.Id == personID).FirstOrDefault();

            // limitDate starts at the truncated start date and moves to each day whose booking
            // gets removed. The result is therefore the last removed day, or the start day when
            // the first counted day already fails to match.
            checkDate = checkDate.Date;

            var limitDate = checkDate;

            // The start day itself is never examined: the walk begins one step of addDays away,
            // and a negative addDays walks backwards. Example: with a Wednesday start and addDays
            // 1, Thursday is the first day checked.
            checkDate = checkDate.AddDays(addDays);

            // At most 365 steps are taken. Days that IsWorkingDayOrHoliday rejects are skipped
            // without ending the walk, so an absence spanning a weekend continues on the next
            // working day. If the person is not found, every day is rejected, nothing is removed
            // and the start date comes back.
            for (int i = 0; i < 365; ++i)
            {
                if (DbHelper.IsWorkingDayOrHoliday(timecardDB, person, checkDate))
                {
                    var nextDay = checkDate.AddDays(1);


                    // Only the first Holiday booking of the person inside the window from this
                    // midnight to the next is compared. A counted day without one ends the walk.
                    var b = timecardDB.tblBOOKING.Where(t => t.refPerson == booking.refPerson
                        && t.BookingTime >= checkDate
                        && t.BookingTime < nextDay
                        && t.eType == (int)BookingType.Holiday).FirstOrDefault();

                    if (b == null)
                        break;

                    var existingBookingAbsence = b.tblABSENCE_BOOKING.FirstOrDefault();

                    if (existingBookingAbsence == null
                        || absenceId != existingBookingAbsence.tblABSENCE.Id
                        || durationState != existingBookingAbsence.eDurationState
                        || duration != existingBookingAbsence.Duration)
                        break;

                    // The removal is only tracked by the context until it is saved. The booking is
                    // still in the database while later days are queried.
                    timecardDB.tblBOOKING.Remove(b);

                    limitDate = checkDate;
                }

                checkDate = checkDate.AddDays(addDays);
            }

            return limitDate;
        }


        /// <summary>
        /// check if date is working day (excluding holidates and commonholidays) or holidate or commonholiday
        /// </summary>
        /// <param name="timecardDB"></param>
        /// <param name="person"></param>
        /// <param name="date"></param>
        /// <returns>true if working day (excluding holidates and commonholidays) false otherwise (f.ex. wkend)</returns>
        public static bool IsWorkingDayOrHoliday(ContextTIMECARD timecardDB, tblPERSON person, DateTime date)
        {
            // A missing person makes every date a non-counted day, so both day-walking callers
            // skip all of their 365 steps.
            if (person == null)
                return false;

            // Maps the date's weekday to its single WeekDayMask flag, so it can be ANDed with each
            // working-day row's mask. One row's mask may cover several weekdays.
            byte dayMask = 0;
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    dayMask = (byte)WeekDayMask.Monday;
                    break;
                case DayOfWeek.Tuesday:
                    dayMask = (byte)WeekDayMask.Tuesday;
                    break;
                case DayOfWeek.Wednesday:
                    dayMask = (byte)WeekDayMask.Wednesday;
                    break;
                case DayOfWeek.Thursday:
                    dayMask = (byte)WeekDayMask.Thursday;
                    break;
                case DayOfWeek.Friday:
                    dayMask = (byte)WeekDayMask.Friday;
                    break;
                case DayOfWeek.Saturday:
                    dayMask = (byte)WeekDayMask.Saturday;
                    break;
                case DayOfWeek.Sunday:
                    dayMask = (byte)WeekDayMask.Sunday;
                    break;
            }


            // The default is true. With no time-recording profile, no working schedule for the
            // date, or a schedule without a working profile, every date counts, weekends included.
            var isWorkingday = true;

            //selects the record in tblTRec_Profile where refPerson == person.Id OR refGroup is in the groups of person (ltblPersonGroups) where dtpDate.Value.Day falls in.
            var trecprofile = DbHelper.GetTRecProfile(timecardDB, person, date);

            if (trecprofile != null)
            {
                //Select last created working profile
                var scheduleWorking = DbHelper.GetLastCreatedSchedule(timecardDB, trecprofile.Id, date, (int)ScheduleType.Working);

                if (scheduleWorking != null)
                {
                    var workingProfile = scheduleWorking.tblWORKING_PROFILE.FirstOrDefault();

                    if (workingProfile != null)
                    {

                        // Once a working profile exists, the date counts only if some working-day
                        // row covers this weekday and is not marked IsDayOff. One such row is
                        // enough.
                        isWorkingday = false;

                        //from working profile select all working days from ltblWorkingDay where dayMask falls in
                        foreach (var workingday in workingProfile.tblWORKING_DAY)
                        {
                            if ((workingday.WeekDayMask & dayMask) != 0 && !workingday.IsDayOff)
                            {
                                isWorkingday = true;
                                break;
                            }
                        }


                        if (!isWorkingday)
                            return false;

                        //Select last created holiday profile
                        var scheduleHoliday = DbHelper.GetLastCreatedSchedule(timecardDB, trecprofile.Id, date, (int)ScheduleType.Holiday);
                        if (scheduleHoliday != null)
                        {
                            var holidayprofile = scheduleHoliday.tblHOLIDAY_PROFILE.FirstOrDefault();
                            // A working weekday still returns false when the first profile of the
                            // holiday schedule lists this date with one of the five checked
                            // holiday types. CalendarDate is compared with the full DateTime, so a
                            // date with a time part matches no holiday entry. Both day-walking
                            // callers pass midnight values.
                            if (holidayprofile != null && holidayprofile.tblHOLIDAY.Where(t => t.CalendarDate == date && (t.eType ==
                                (int)HolidayType.SpecialHoliday ||
                                t.eType == (int)HolidayType.PublicHoliday ||
                                t.eType == (int)HolidayType.Onice ||
                                t.eType == (int)HolidayType.Holiday ||
                                t.eType == (int)HolidayType.CorporateHoliday)).Any())
                                return false;
                        }
                    }
                }
            }

            // Reached for working days without a matching holiday entry, and in every case where
            // profile, schedule or working profile data is absent.
            return true;
        }

        /// <summary>
        /// get validTo for selected group/person and days off
        /// </summary>
        /// <param name="timecardDB"></param>
        /// <param name="checkDate"></param>
        /// <param name="personID"></param>
        /// <param name="booking"></param>
        /// <param name="addDays"></param>
        /// <param name="deleteBookings"></param>
        /// <param name="setComment"></param>
        /// <param name="comment"></param>
        /// <param name="startTime"></param>
        /// <returns></returns>
        public static DateTime GetLimitDate(ContextTIMECARD timecardDB, DateTime checkDate, int personID, tblBOOKING booking, int addDays, bool deleteBookings, bool setComment, string comment, TimeSpan? startTime)
        {
            // With deleteBookings set, the method is exactly the day-walking DeleteAbsences, and
            // the comment and start-time arguments are ignored.
            if (deleteBookings)
                return DeleteAbsences(timecardDB, checkDate, personID, booking, addDays);

            // The reference booking gets the comment in its first extension row, and a row is
            // created when it has none. An empty comment leaves the extensions untouched.
            if (setComment && !string.IsNullOrEmpty(comment))
            {
                if (booking.tblBOOKING_EXT.Count() == 0)
                {
                    tblBOOKING_EXT bookingext = new tblBOOKING_EXT();
                    booking.tblBOOKING_EXT.Add(bookingext);
                }

                var beFirst = booking.tblBOOKING_EXT.FirstOrDefault();
                if (beFirst != null)
                {
                    beFirst.Description = comment;
                }
            }

            // The start time is written to the reference booking's first absence link whenever
            // setComment is set, even with an empty comment. A null startTime clears the stored
            // value.
            if (setComment)
            {
                var abFirst = booking.tblABSENCE_BOOKING.FirstOrDefault();
                if (abFirst != null)
                {
                    abFirst.StartTime = startTime;
                }
            }

            var person = timecardDB.tblPERSON.Where(t => t.Id == personID).FirstOrDefault();

            // From here the walk mirrors the deleting overload: the same 365-step cap, the same
            // skipping of non-counted days, and limitDate tracking the last matching day. Example
            // with addDays 1 from a Thursday, when the profile marks Saturday and Sunday as days
            // off: Friday matches, the weekend is skipped, Monday matches and Tuesday has no
            // Holiday booking, so Monday is returned.
            checkDate = checkDate.Date;

            var limitDate = checkDate;

            checkDate = checkDate.AddDays(addDays);

            for (int i = 0; i < 365; ++i)
            {
                if (DbHelper.IsWorkingDayOrHoliday(timecardDB, person, checkDate))
                {
                    var nextDay = checkDate.AddDays(1);

                    var b = timecardDB.tblBOOKING.Where(t => t.refPerson == booking.refPerson
                        && t.BookingTime >= checkDate
                        && t.BookingTime < nextDay
                        && t.eType == (int)BookingType.Holiday).FirstOrDefault();

                    if (b == null)
                        break;

                    var existingBookingAbsence = b.tblABSENCE_BOOKING.FirstOrDefault();

                    // The key is read from the reference booking's first absence link rather than
                    // captured beforehand. If the reference booking has no link, the walk stops at
                    // the first counted day that has a Holiday booking, and the truncated start
                    // date is returned.
                    var newBookingAbsence = booking.tblABSENCE_BOOKING.FirstOrDefault();

                    if (existingBookingAbsence == null || newBookingAbsence == null
                        || existingBookingAbsence.tblABSENCE.Id != newBookingAbsence.tblABSENCE.Id
                        || existingBookingAbsence.eDurationState != newBookingAbsence.eDurationState
                        || existingBookingAbsence.Duration != newBookingAbsence.Duration)
                        break;

                    // Matching bookings receive the reference booking's start time and comment,
                    // and an extension row is created where needed. This happens only with a
                    // non-empty comment, although the reference booking's own start time is set
                    // even without one.
                    if (setComment && !string.IsNullOrEmpty(comment))
                    {
                        existingBookingAbsence.StartTime = startTime;
                        if (b.tblBOOKING_EXT.Count() == 0)
                        {
                            tblBOOKING_EXT bookingext = new tblBOOKING_EXT();
                            b.tblBOOKING_EXT.Add(bookingext);
                        }

                        var beFirstExt = b.tblBOOKING_EXT.FirstOrDefault();
                        if (beFirstExt != null)
                        {
                            beFirstExt.Description = comment;
                        }
                    }

                    limitDate = checkDate;
                }

                checkDate = checkDate.AddDays(addDays);
            }
            return limitDate;
        }

        /// <summary>
        /// convert seconds to time string
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static string ConvertSecondsToString(int seconds)
        {
            // Negative input shows as 0:00:00. Hours are neither wrapped at 24 nor padded, while
            // minutes and seconds always have two digits. Example: 3725 gives 1 hour, (3725 −
            // 3600) / 60 = 2 minutes and 5 seconds, so "1:02:05"; 90000 gives "25:00:00".
            if (seconds < 0)
                seconds = 0;
            var hours = seconds / 3600;
            var mins = (seconds - hours * 3600) / 60;
            seconds = seconds - hours * 3600 - mins * 60;

            return string.Format("{0}:{1:00}:{2:00}", hours, mins, seconds);
        }

        public static string GetProjectText(ContextTIMECARD timecardDB, int bookingId)
        {
            // Returns an empty string when the booking has no project link. Otherwise it uses the
            // first link: the localized project label and project name, then the work operation
            // label and name only when a work operation is attached.
            var s = string.Empty;
            var project = timecardDB.tblPROJECT_BOOKING.Where(t => t.refBooking == bookingId).FirstOrDefault();
            if (project != null)
            {
                s = Brabenia.TimeCard.Timerecording.Timerecording.Project + ": " + project.tblPROJECT.Name;
                if (project.tblWORK_OPERATIONS != null)
                {
                    s = s + ", " + Brabenia.TimeCard.Timerecording.Timerecording.Workoperation + ": " + project.tblWORK_OPERATIONS.Name;
                }
            }
            return s;
        }

        /// <summary>
        /// Gets the current person's name of the currently logged in person
        /// </summary>
        /// <param name="timecardDB"></param>
        /// <returns></returns>
        public static string GetCurrentPersonName(ContextTIMECARD timecardDB)
        {
            // The first viewLOGINDATA row is taken as the current login, and no row gives an empty
            // string. The name shown is the logged-in person's. When a deputy id above zero is
            // set, " für " and the deputy's name are appended, whereas GetCurrentPersonId returns
            // the deputy's id in that case.
            var s = string.Empty;
            var loginData = timecardDB.viewLOGINDATA.AsNoTracking().FirstOrDefault();
            if (loginData != null)
            {
                var person = timecardDB.tblPERSON.AsNoTracking().Where(t => t.Id == loginData.PersonId).FirstOrDefault();

                // A login row that points to a missing person yields the fixed German text instead
                // of an empty name.
                if (person == null)
                {
                    return "Unbekannte Person";
                }
                // Name parts are joined by single spaces and only the ends are trimmed. An empty
                // title disappears, but an empty first name leaves a double space inside. The
                // prefix goes between first name and surname only when it is non-empty.
                if (string.IsNullOrEmpty(person.NamePrefix))
                {
                    s = (person.Title + " " + person.Firstname + " " + person.Surname).Trim();
                }
                else
                {
                    s = (person.Title + " " + person.Firstname + " " + person.NamePrefix + " " + person.Surname).Trim();
                }
                if (loginData.PersonDeputyId != null && loginData.PersonDeputyId > 0)
                {
                    s = s.Trim() + " für ";
                    var persondep = timecardDB.tblPERSON.AsNoTracking().Where(t => t.Id == loginData.PersonDeputyId.Value).FirstOrDefault();
                    if (string.IsNullOrEmpty(persondep.NamePrefix))
                    {
                        s = s + (persondep.Title + " " + persondep.Firstname + " " + persondep.Surname).Trim();
                    }
                    else
                    {
                        s = s + (persondep.Title + " " + persondep.Firstname + " " + persondep.NamePrefix + " " + persondep.Surname).Trim();
                    }
                }
            }
            return s.Trim();
        }

        public static string GetPersonName(ContextTIMECARD timecardDB, int id)
        {
            // Uses the same name format as GetCurrentPersonName, looked up by id with a tracked
            // query. An unknown id returns the fixed German text.
            var person = timecardDB.tblPERSON.Where(t => t.Id == id).FirstOrDefault();

            if (person == null)
            {
                return "Unbekannte Person";
            }
            string s;
            if (string.IsNullOrEmpty(person.NamePrefix))
            {
                s = (person.Title + " " + person.Firstname + " " + person.Surname).Trim();
            }
            else
            {
                s = (person.Title + " " + person.Firstname + " " + person.NamePrefix + " " + person.Surname).Trim();
            }

            return s.Trim();
        }

        /// <summary>
        /// Check if person locked
        /// </summary>
        /// <param name="timecardDB"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool IsUserLocked(ContextTIMECARD timecardDB, int id)
        {
            // Reads the id of the configured locked user. DefaultIfEmpty(0) makes a missing
            // setting behave like 0, and a 0 or null value never matches any id.
            var userid = timecardDB.tblSETTINGS.Where(t => t.Key == "timecard.web.lockeduser").Select(t => t.IntValue).DefaultIfEmpty(0).FirstOrDefault();
            // A person counts as locked when it is person 1 or the configured user, unless the
            // deputy-aware current person id is 1. Example: setting 42, id 42, current person 7 →
            // true; the same with current person 1 → false; id 5 → false.
            return (id == 1 || (userid.HasValue && userid.Value > 0 && userid.Value == id)) && GetCurrentPersonId(timecardDB) != 1;
        }

        /// <summary>
        /// Get the currently logged in person
        /// </summary>
        /// <param name="timecardDB"></param>
        /// <returns></returns>
        public static int GetCurrentPersonId(ContextTIMECARD timecardDB)
        {
            // A deputy id, when present, takes precedence over the login person's id, so
            // GetAllowedPersons and IsUserLocked act for that deputy. -1 signals that no login row
            // exists. Only HasValue is checked, so a stored deputy id of 0 is returned as 0.
            var loginData = timecardDB.viewLOGINDATA.AsNoTracking().FirstOrDefault();
            if (loginData != null)
            {
                if (loginData.PersonDeputyId.HasValue)
                    return loginData.PersonDeputyId.Value;
                return loginData.PersonId;
            }
            return -1;
        }

        /// <summary>
        /// Get the person's name from the userName
        /// </summary>
        /// <param name="timecardDB"></param>
        /// <param name="dbName"></param>
        /// <param name="actionTime"></param>
        /// <returns></returns>
        public static string GetUserName(ContextTIMECARD timecardDB, string dbName, DateTime actionTime)
        {
            // Fixed database login names map to German display labels before any lookup, so these
            // names never resolve to a person.
            if (dbName == "dbo")
                return "automatisch";
            if (dbName == "sa")
                return "Systemadministrator";
            if (dbName == "BrabeniaApp")
                return "BrabeniaApplikation";
            if (dbName == "BrabeniaAgent")
                return "BrabeniaAgent";
            if (dbName == "ReportUser")
                return "Reportbenutzer";
            if (dbName == "rscttcreadwriteinternaldatabaseuser")
                return "Systembenutzer";

            // Resolution order: first a user-history row whose validity interval contains
            // actionTime, then a user row with that name that is valid from before actionTime. If
            // neither gives a person id above zero, or that person is missing, the result is "-".
            var refPerson = 0;

            //first get the person from user history
            var userHistory = timecardDB.tblUSER_HISTORY.Where(t => t.UserName == dbName && t.ValidFrom <= actionTime && t.ValidTo >= actionTime).FirstOrDefault();
            if (userHistory != null)
                refPerson = userHistory.tblUSER.refPerson;

            // The fallback query has no ordering, so with several matching user rows the first row
            // the database returns is used. Selecting an int column yields 0 when nothing matches,
            // which leads to "-".
            if (refPerson <= 0)
            {
                //if not found in history get last user
                refPerson = timecardDB.tblUSER.Where(t => t.UserName == dbName && t.ValidFrom <= actionTime).Select(t => t.refPerson).FirstOrDefault();
            }

            if (refPerson > 0)
            {
                var person = timecardDB.tblPERSON.Where(t => t.Id == refPerson).FirstOrDefault();

                if (person != null)
                {
                    if (string.IsNullOrEmpty(person.NamePrefix))
                    {
                        return (person.Title + " " + person.Firstname + " " + person.Surname).Trim();
                    }
                    else
                    {
                        return (person.Title + " " + person.Firstname + " " + person.NamePrefix + " " + person.Surname).Trim();
                    }
                }
            }

            return "-";
        }

        /// <summary>
        /// Gets the person's department.
        /// </summary>
        /// <param name="timecardDB"></param>
        /// <param name="personId"></param>
        /// <param name="date"></param>
        /// <param name="department">out parameter name of the department</param>
        /// <returns></returns>
        public static int GetDepartment(ContextTIMECARD timecardDB, int personId, DateTime date, out string department)
        {
            //Select all departments where person is member and is not leader or default.
            //Filter by period
            var departmentPersonGroup = timecardDB.ltblPERSON_GROUPS.Where(
                t => t.refPerson == (int)personId && t.tblGROUP.Department && !t.Leader && !t.IsDefault
                && t.ValidFrom <= date && ((t.ValidTo.HasValue && t.ValidTo.Value >= date) || !t.ValidTo.HasValue)).OrderByDescending(t => t.Id).FirstOrDefault();


            // Considers memberships in department groups that are neither leader nor default
            // memberships and are valid on the date; an empty ValidTo counts as open-ended. The
            // membership with the highest Id wins. Without one, the method returns -1 and "-", and
            // HasNoSupervisor treats -1 as no department.
            if (departmentPersonGroup != null)
            {
                //take first department found
                department = departmentPersonGroup.tblGROUP.Name;
                return departmentPersonGroup.refGroup;
            }

            department = "-";
            return -1;

        }

        /// <summary>
        /// Get calcualtion profile for a person.
        /// Search personal first, otherwise group profile.
        /// </summary>
        /// <param name="person"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public static tblTREC_PROFILE GetTRecProfile(TIMECARDEntities timecardDB, tblPERSON person, DateTime date)
        {
            // A personal profile valid on the date takes precedence over a group profile, and null
            // means neither exists. The parameter type is TIMECARDEntities; callers pass their
            // ContextTIMECARD instances, which therefore convert to it.
            var trecProfile = timecardDB.GetPersonalTrecProfileFirstOrDefault(person, date);
            if (trecProfile != null)
                return trecProfile;

            trecProfile = timecardDB.GetGroupTrecProfileFirstOrDefault(person, date);
            if (trecProfile != null)
                return trecProfile;

            return null;
        }

        /// <summary>
        /// allowed persons where curent user has maintenance rights
        /// </summary>
        /// <param name="timecardDB"></param>
        /// <param name="selfEntries"></param>
        /// <param name="inferiorEntries"></param>
        /// <returns></returns>
        public static List<int> GetAllowedPersons(ContextTIMECARD timecardDB, bool selfEntries, bool inferiorEntries, bool showDeletedPersons = false)
        {
            // Passes the deputy-aware current person id to the stored procedure. Cast<int> plus
            // ToList runs the procedure immediately and returns a materialized list.
            return timecardDB.uspGetAllowedPersons(selfEntries, inferiorEntries, showDeletedPersons, GetCurrentPersonId(timecardDB)).Cast<int>().ToList();
        }

        /// <summary>
        /// Builds the view of one day for one person: booking window and status flags, presence and
        /// break times, profile data, exception bookings, absences, projects, and calculation
        /// accounts with their carry-overs. dt selects the day. dtMax, when given, bounds the
        /// holiday figures of days-off accounts, and currentUserCanSeeSystemaccounts lets system
        /// accounts through.
        /// </summary>
        public static DailyBalanceView GetDailyBalanceView(TIMECARDEntities timecardDB, int personID, DateTime dt, DateTime? dtMax, bool adaptPeriodToday, bool currentUserCanSeeSystemaccounts)
        {
            var swtime = System.Diagnostics.Stopwatch.StartNew();

            // The view starts with Id -1 and Date MinValue. It is returned unchanged for a
            // non-positive id, an unknown person, or a person without an employee record, so
            // callers can recognise these cases by Id -1.
            var dbView = new DailyBalanceView()
            {
                Date = DateTime.MinValue, 
                Id = -1, 
                UseLicence = false, 
                Available = true, 
                FirstCO = null,
                LastGO = null, 
                Inconsistent = 0, 
                InconsistentReason = string.Empty, 
                MissingBookings = 0, 
                CoreTimeViolation = 0,
                AllowedTime = 0, 
                IgnoreAutoBreaks = 0, 
                HolidayBan = 0, 
                IsToday = false, 
                HasCarryOverToday = false,
                IgnoreAutoBreaksReason = string.Empty, 
                IgnoreEvaluation = 0, 
                IgnoreEvaluationPeriod = string.Empty, 
                IgnoreEvaluationReason = string.Empty,
                IgnoreProfileRecognition = 0, 
                HasProfileRecognition = 0, 
                Notifications = 0, 
                NotificationsText = null,
                MonthClosed = 0, 
                IsBeforeRecordingBegin = false, 
                HasOpenCorrApp = false,
                IsTimeRecordingProfileMissing = false, 
                IsWorkingProfileMissing = false, 
                IsBookingtimeRangeShifted = false, 
                BookingtimeStart = DateTime.MinValue, 
                BookingtimeEnd = DateTime.MinValue, 
                IsOptionalWorkingProfile = false, 
                IsMonatssoll = false,
                Absences = null, 
                ManualCarryOvers = null, 
                SystemCarryOvers = null, 
                Projects = null, 
                Calculations = null,
                IsTRecProfileFromGroup = false, 
                Interruption = 0
            };

            if (personID <= 0)
            {
                return dbView;
            }

            var person = timecardDB.tblPERSON.AsNoTracking().Where(t => t.Id == (int)personID).FirstOrDefault();

            if (person == null)
            {
                return dbView;
            }

            var employee = person.tblEMPLOYEE.FirstOrDefault();
            if (employee == null)
            {
                return dbView;
            }

            dbView.UseLicence = employee.UseEmployeeLicense;

            // select especial day

            var thisDate = dt;

            dbView.Date = thisDate;

            dbView.Id = personID;

            // IsBeforeRecordingBegin is also true for days after the termination date, so it marks
            // any day outside the employment period.
            if (thisDate < employee.RecordingBegin || (employee.DateOfTermination.HasValue && thisDate > employee.DateOfTermination.Value))
                dbView.IsBeforeRecordingBegin = true;



            // Open-ended employment gets a far-future end, so the comparison against account
            // ranges further down never caps them. A termination date caps RangeMax when it lies
            // inside an account's calculated range.
            var limitEnd = new DateTime(2199, 12, 31);
            if (employee.DateOfTermination.HasValue)
            {
                limitEnd = employee.DateOfTermination.Value;
            }

            //select TRecProfile
            var timeRecordingProfile = DbHelper.GetTRecProfile(timecardDB, timecardDB.tblPERSON.Find(personID), thisDate.Date);


            // First() on both queries means the close-date key and its settings row must both
            // exist; otherwise an InvalidOperationException is thrown.
            var key = timecardDB.viewSettingsKeyname.Select(t => t.KeyCloseDate).First();

            var closeDate = timecardDB.tblSETTINGS.Where(t => t.Key == key).Select(t => t.DateValue).First();

            // A day on or before the closing date is always closed. Otherwise the day can still
            // count as closed during a grace period taken from the first integer of schedule
            // number 7.
            if (closeDate.HasValue && thisDate <= closeDate.Value.Date)
            {
                dbView.MonthClosed = 1;
            }
            else
            {
                if (timeRecordingProfile != null)
                {
                    //select the last created presence schedule
                    var schedule = DbHelper.GetLastCreatedSchedule(timecardDB, timeRecordingProfile.Id, thisDate, 7);

                    //if a presenceSchedule is found 
                    if (schedule != null)
                    {
                        if (closeDate.HasValue)
                        {
                            //get presentsub
                            var presentsub =
                                schedule.ltblSCHEDULE_INT.Select(t => t.Value).
                                DefaultIfEmpty(1).FirstOrDefault();

                            //if today <= ()first of absencemonth+1 - 1day)) it is closed
                            var compareDate = closeDate.Value;
                            // Example: close date 31 March and integer 10. AddMonths gives 30
                            // April, the day is replaced by 10 to give 10 April, and one day less
                            // gives 9 April, so days up to 9 April are closed. With no integer,
                            // the default 1 gives 1 April minus one day, which is 31 March, so
                            // there is no grace period. The integer must be a valid day of that
                            // month, or the constructor throws.
                            compareDate = compareDate.Date.AddMonths(1);

                            int y = compareDate.Year;
                            int m = compareDate.Month;
                            int d = presentsub;

                            compareDate = new DateTime(y, m, d);
                            compareDate = compareDate.AddDays(-1);

                            if (thisDate <= compareDate)
                            {
                                dbView.MonthClosed = 1;
                            }
                        }
                    }
                }
            }

            // A correction application that is still open for this exact date sets the flag.
            // BalanceDate is compared with the full dt value.
            dbView.HasOpenCorrApp = timecardDB.tblCORRAPP.Where(t => t.BalanceDate == thisDate && t.refPerson == personID && !t.Finished).Any();

            DateTime limitStart;
            DateTime limitEnd2;


            // The booking window may start and end at hours other than midnight. Every later query
            // for exception bookings, and the live calculation for today, uses this window instead
            // of the calendar day.
            DbHelper.GetBookingTimeLimits(timecardDB, personID, thisDate, out limitStart, out limitEnd2);

            dbView.BookingtimeStart = limitStart;
            dbView.BookingtimeEnd = limitEnd2;

            // Flags any window other than midnight to the next midnight. A dt with a time part
            // also differs from limitStart and sets the flag.
            if (thisDate != limitStart || thisDate.AddDays(1) != limitEnd2)
            {
                dbView.IsBookingtimeRangeShifted = true;
            }

            //Get notification
            var ntCount = timecardDB.tblNOTIFICATION.Where(t => t.BalanceDate == thisDate && t.refPerson == personID).Select(t => t.Id).Count();
            // Notifications are loaded in event-time order only when at least one exists. Each one
            // increments Notifications from 0 and gets the confirmed, id and time prefix from
            // GetNotificationText.
            if (ntCount > 0)
            {
                var notifications = timecardDB.tblNOTIFICATION.Where(t => t.BalanceDate == thisDate && t.refPerson == personID).OrderBy(t => t.EventTime).ToList();
                List<string> tempNotificationText = new List<string>();
                foreach (var item in notifications)
                {
                    (dbView.Notifications)++;

                    tempNotificationText.Add(DbHelper.GetNotificationText(timecardDB, item, true));
                }

                dbView.NotificationsText = tempNotificationText.ToArray();
            }

            swtime.Stop();
            logger.Debug("1: " + swtime.ElapsedMilliseconds);
            swtime.Restart();


            //Waiting for presence booking
            if (thisDate == DateTime.Today)
            {
                // For today the times are computed live from bookings, unless a consistent daily
                // balance with both FirstCO and LastGO already exists.
                dbView.IsToday = true;

                // A WaitingForPresence booking today suppresses the presence calculation. Total
                // and working time stay 0, and the break time holds only the Target absence
                // duration.
                var isWaitingForPresenceBooking = timecardDB.tblBOOKING.Where(t => t.refPerson == person.Id && t.eType == (int)BookingType.WaitingForPresence && DbFunctions.TruncateTime(t.BookingTime) == thisDate).Any();

                var dailyBalance = timecardDB.viewDAILY_BALANCE.AsNoTracking().Where(p => p.refPerson == personID && p.BalanceDate == thisDate.Date).FirstOrDefault();

                viewDAILY_ABSENCES absence = null;

                if (dailyBalance != null)
                {
                    // The first Target absence of today's balance is kept so that its duration can
                    // be added to the break time below.
                    absence = timecardDB.viewDAILY_ABSENCES.AsNoTracking().Where(p => p.refDailyBalance == dailyBalance.Id && p.eType == (int)AbsenceType.Target).FirstOrDefault();

                    dbView.TargetTimeInSec = dailyBalance.TargetTimeInSec;
                    var profileTarget = timecardDB.tblWORKING_PROFILE.AsNoTracking().Where(t => t.Id == dailyBalance.refWorkingProfile).FirstOrDefault();
                    if (profileTarget != null)
                    {
                        dbView.WorkingProfile = profileTarget.Name;
                    }
                    else
                    {
                        dbView.WorkingProfile = null;
                    }
                }



                // determine presencetime

                // Inconsistent
                dbView.Inconsistent = 0;
                int workingTimeToday = 0;
                int netTimeToday = 0;

                if (!isWaitingForPresenceBooking)
                {

                    //if consistent and complete take the times from table daily balance, otherwise calculate from bookings
                    if (dailyBalance != null && dailyBalance.Inconsistent == 0 && dailyBalance.FirstCO != null && dailyBalance.LastGO != null)
                    {
                        // The extra second treats a last GO at 23:59:59 as midnight. Example:
                        // 08:00 to 23:59:59 is 57,599 s, corrected to 57,600 s, which is 16 h.
                        netTimeToday = (int)(dailyBalance.LastGO.Value - dailyBalance.FirstCO.Value).TotalSeconds;
                        if (dailyBalance.LastGO.Value.TimeOfDay == new TimeSpan(23, 59, 59))
                            netTimeToday++;
                        workingTimeToday = dailyBalance.WorkingTimeInSec.Value;
                        dbView.FirstCO = dailyBalance.FirstCO;
                        dbView.LastGO = dailyBalance.LastGO;
                    }
                    else
                    {
                        // Falls back to raw CO, GO, Task and Absence bookings inside the booking
                        // window that lie before the current moment, ordered by time.
                        List<tblBOOKING> bookings = timecardDB.tblBOOKING
                            .AsNoTracking().Where(t => t.refPerson == (int)personID &&
                                                            t.BookingTime >= limitStart &&
                                                            t.BookingTime < limitEnd2 &&
                                                            t.BookingTime < DateTime.Now &&
                                                            ((t.eType == (int)BookingType.CO) || (t.eType == (int)BookingType.GO) || (t.eType == (int)BookingType.Task) || (t.eType == (int)BookingType.Absence))).
                                                                OrderBy(t => t.BookingTime).ToList();
                        DateTime? first = null;
                        bool work = false;
                        DateTime? prev = null;
                        // Works as a state machine. Each booking first credits the time since the
                        // previous booking if the state was working, then sets the new state.
                        // Example at 15:00 with CO 08:00, GO 12:00, CO 12:30: the GO adds 14,400 s
                        // and sets net time to 4 h. After the loop the state is still working, so
                        // net time becomes 25,200 s, working time gains 9,000 s to reach 23,400 s,
                        // and the break is 1,800 s.
                        foreach (tblBOOKING booking in bookings)
                        {
                            //The time between a CO and the next GO gets added to the working time
                            if (work && prev != null)
                            {
                                workingTimeToday += (int)(booking.BookingTime - prev.Value).TotalSeconds;
                            }

                            switch ((BookingType)booking.eType)
                            {
                                case BookingType.CO: work = true;
                                    break;
                                case BookingType.GO: work = false;
                                    break;
                                // Task and Absence bookings count as working only when the absence
                                // of their first absence link is marked as working time. Without a
                                // link they end the working state.
                                case BookingType.Task:
                                case BookingType.Absence:
                                    work = false;
                                    var absenceBookings = booking.tblABSENCE_BOOKING.FirstOrDefault();
                                    if (absenceBookings != null)
                                    {
                                        work = absenceBookings.tblABSENCE.IsWorkingTime;
                                    }
                                    break;
                            }

                            // The first booking that switches the state to working fixes FirstCO
                            // and the start of net time. Net time is then recomputed at each
                            // booking that leaves the working state.
                            if (work && first == null)
                            {
                                first = booking.BookingTime;
                                dbView.FirstCO = booking.BookingTime;
                            }

                            if (!work && first != null)
                            {
                                netTimeToday = (int)(booking.BookingTime - first.Value).TotalSeconds;
                            }

                            prev = booking.BookingTime;
                        }
                        // A working state still open after the last booking runs up to
                        // DateTime.Now for both net time and working time.
                        if (work && first != null)
                        {
                            netTimeToday = (int)(DateTime.Now - first.Value).TotalSeconds;
                            workingTimeToday += (int)(DateTime.Now - prev.Value).TotalSeconds;
                        }
                    }
                }

                dbView.TotalTime = netTimeToday;
                // Break time is net time minus working time, plus the Target absence duration when
                // there is one.
                dbView.DailyBreakTime = netTimeToday - workingTimeToday;
                if (absence != null)
                    dbView.DailyBreakTime += absence.DurationInSec;

                dbView.WorkingTimeInSec = workingTimeToday;
            }
            else
            {
                dbView.IsToday = false;

                // Other days use the stored daily balance. TruncateTime on the stored date lets a
                // balance whose date has a time part still match.
                var dailyBalance = timecardDB.viewDAILY_BALANCE.
                    AsNoTracking().Where(p => p.refPerson == personID && DbFunctions.TruncateTime(p.BalanceDate) == thisDate).FirstOrDefault();

                if (dailyBalance != null)
                {

                    int? netTimeSec = null;
                    if (dailyBalance.LastGO != null && dailyBalance.FirstCO != null)
                    {
                        // Applies the same 23:59:59 correction as for today. Net time stays null
                        // unless both FirstCO and LastGO exist.
                        netTimeSec = (int)(dailyBalance.LastGO.Value - dailyBalance.FirstCO.Value).TotalSeconds;
                        if (dailyBalance.LastGO.Value.TimeOfDay == new TimeSpan(23, 59, 59))
                            netTimeSec++;

                        // Only the first Interruption booking between FirstCO and LastGO is read,
                        // and its first system booking supplies the interruption duration.
                        var interruptionBooking = timecardDB.tblBOOKING.Where(t => t.refPerson == (int)personID &&
                                                           t.BookingTime >= dailyBalance.FirstCO &&
                                                            t.BookingTime <= dailyBalance.LastGO &&
                                                            t.eType == (int)BookingType.Interruption).FirstOrDefault();
                        if (interruptionBooking != null)
                        {
                            var interruption = interruptionBooking.tblSYSTEM_BOOKING.FirstOrDefault();
                            if (interruption != null)
                            {
                                dbView.Interruption = interruption.DurationInSec;
                            }
                        }
                    }

                    string wpName = null;

                    var wpTemp = timecardDB.tblWORKING_PROFILE.AsNoTracking().Where(t => t.Id == dailyBalance.refWorkingProfile).FirstOrDefault();

                    if (wpTemp != null)
                    {
                        wpName = wpTemp.Name;
                    }

                    var dbTemp = new DailyBalance();

                    dbView.FirstCO = dailyBalance.FirstCO;
                    dbView.LastGO = dailyBalance.LastGO;
                    dbView.TargetTimeInSec = dailyBalance.TargetTimeInSec;
                    dbView.CoreTimeViolation = 0;
                    dbView.MissingBookings = 0;

                    // Reads the first core-violation row. MISSING_TIME is reported as missing
                    // bookings and every other type as a core-time violation, so at most one of
                    // the two flags is set.
                    if (dailyBalance.CoreTimeViolation != null && dailyBalance.CoreTimeViolation.Value > 0)
                    {
                        var coreNotSatisfied = timecardDB.viewDAILY_COREVIOLATION.Where(t => t.refDailyBalance == dailyBalance.Id).FirstOrDefault();

                        if (coreNotSatisfied != null)
                        {

                            if (coreNotSatisfied.eType != (int)CoreViolationType.MISSING_TIME)
                            {
                                dbView.CoreTimeViolation = 1;
                            }
                            if (coreNotSatisfied.eType == (int)CoreViolationType.MISSING_TIME)
                            {
                                dbView.MissingBookings = 1;
                            }
                        }
                    }

                    var dbInc = timecardDB.tblDAILY_BALANCE.AsNoTracking().Where(t => t.Id == dailyBalance.Id).FirstOrDefault();

                    // Inconsistencies of type CLOSING_FAILED and NIGHT_SHIFT do not count. Only
                    // CONFIGURATION supplies a reason text; any other counted type sets the flag
                    // with an empty reason.
                    if (dailyBalance.Inconsistent != null && dailyBalance.Inconsistent.Value > 0)
                    {

                        if (dbInc != null)
                        {
                            var dailyInconsistences = dbInc.ltblDAILY_INCONSISTENT.Where(t => t.eType != (int)InconsistencyType.CLOSING_FAILED && t.eType != (int)InconsistencyType.NIGHT_SHIFT).FirstOrDefault();

                            if (dailyInconsistences != null)
                            {
                                dbView.Inconsistent = 1;
                                if (dailyInconsistences.eType == (int)InconsistencyType.CONFIGURATION)
                                {
                                    dbView.InconsistentReason = Brabenia.TimeCard.Timerecording.Timerecording.Inconsistent_14;
                                }
                            }
                            else
                            {
                                dbView.Inconsistent = 0;
                            }
                        }
                    }
                    else
                    {
                        dbView.Inconsistent = 0;
                    }

                    if (dbInc != null)
                    {
                        // Any ALLOWED_TIME violation stored for the balance sets the flag to 1.
                        dbView.AllowedTime = (dbInc.ltblDAILY_TIMEVIOLATION.Where(t => t.eType == (int)TimeViolationType.ALLOWED_TIME).Any()) ? 1 : 0;
                    }
                    else
                    {
                        dbView.AllowedTime = 0;
                    }

                    dbView.WorkingTimeInSec = dailyBalance.WorkingTimeInSec ?? 0;
                    dbView.TotalTime = netTimeSec;
                    // Break time for these days comes from DailyBalance.GetDailyBreakTime over the
                    // FirstCO to LastGO span, not from net minus working time as for today.
                    dbView.DailyBreakTime = dbTemp.GetDailyBreakTime(timecardDB, dailyBalance.Id, dailyBalance.FirstCO, dailyBalance.LastGO);
                    dbView.WorkingProfile = wpName;

                    // Dates from today on never show inconsistency, missing bookings or a
                    // core-time violation.
                    if (thisDate >= DateTime.Today)
                    {
                        dbView.Inconsistent = 0;
                        dbView.MissingBookings = 0;
                        dbView.CoreTimeViolation = 0;
                    }

                }
            }

            swtime.Stop();
            logger.Debug("2: " + swtime.ElapsedMilliseconds);
            swtime.Restart();

            // Profile section. Without a time-recording profile, only
            // IsTimeRecordingProfileMissing is set here.
            if (timeRecordingProfile != null)
            {
                // Set whenever a group profile exists for the date, whether or not GetTRecProfile
                // returned the personal one.
                if (timecardDB.GetGroupTrecProfileFirstOrDefault(person, thisDate.Date) != null)
                {
                    dbView.IsTRecProfileFromGroup = true;
                }

                //Select schedule working
                var schedule = DbHelper.GetLastCreatedSchedule(timecardDB, timeRecordingProfile.Id, thisDate.Date, (int)ScheduleType.Working);

                if (schedule != null)
                {
                    // A working schedule valid for exactly one day counts as optional, the same
                    // rule GetAllOptionalProfiles uses to select such schedules.
                    dbView.IsOptionalWorkingProfile = (schedule.ValidTo.HasValue && schedule.ValidFrom == schedule.ValidTo.Value);

                    //Take first profile (optional presence has only one)
                    var presence = schedule.tblWORKING_PROFILE.FirstOrDefault();

                    if (presence != null)
                    {
                        // Overwrites any working profile name taken from the daily balance above.
                        dbView.WorkingProfile = presence.Name;

                        // Future days have no balance, so the target comes from the first
                        // working-day row covering the weekday. Adding 0.5 before truncating
                        // rounds it to the nearest second. IsDayOff is not checked here.
                        if (thisDate.Date > DateTime.Today)
                        {
                            var weekDayMask = 0;
                            switch (thisDate.DayOfWeek)
                            {
                                case DayOfWeek.Sunday:
                                    weekDayMask = (int)WeekDayMask.Sunday;
                                    break;
                                case DayOfWeek.Monday:
                                    weekDayMask = (int)WeekDayMask.Monday;
                                    break;
                                case DayOfWeek.Tuesday:
                                    weekDayMask = (int)WeekDayMask.Tuesday;
                                    break;
                                case DayOfWeek.Wednesday:
                                    weekDayMask = (int)WeekDayMask.Wednesday;
                                    break;
                                case DayOfWeek.Thursday:
                                    weekDayMask = (int)WeekDayMask.Thursday;
                                    break;
                                case DayOfWeek.Friday:
                                    weekDayMask = (int)WeekDayMask.Friday;
                                    break;
                                case DayOfWeek.Saturday:
                                    weekDayMask = (int)WeekDayMask.Saturday;
                                    break;
                                default:
                                    break;
                            }

                            var workDay = presence.tblWORKING_DAY.Where(t => (t.WeekDayMask & weekDayMask) != 0).FirstOrDefault();

                            if (workDay != null)
                            {
                                dbView.TargetTimeInSec = (int)(workDay.TargetTime.TotalSeconds + 0.5);
                            }
                        }

                        // A monthly target type sets IsMonatssoll and clears TargetTimeInSec,
                        // overriding the future-day value just computed and any value taken from
                        // the balance.
                        if (presence.eTargetType == (int)WorkingTargetType.Monthly)
                        {
                            dbView.IsMonatssoll = true;
                            dbView.TargetTimeInSec = null;
                        }
                    }
                }
                else
                {
                    dbView.IsWorkingProfileMissing = true;
                }

                //Query if daily profile recognition for today
                if (timeRecordingProfile.ltblTREC_PROFILE_WP_RECOGNITION.Where(t => t.ValidFrom <= thisDate && (t.ValidTo == null || t.ValidTo >= thisDate.Date)).Any())
                {
                    // HasProfileRecognition is 1 when any recognition entry of the profile is
                    // valid on this date; an empty ValidTo counts as open-ended.
                    dbView.HasProfileRecognition = 1;
                }
                else
                {
                    dbView.HasProfileRecognition = 0;
                }
            }
            else
            {
                dbView.IsTimeRecordingProfileMissing = true;
            }

            swtime.Stop();
            logger.Debug("3: " + swtime.ElapsedMilliseconds);
            swtime.Restart();

            // Exception bookings (holiday ban, ignore auto-break, ignore evaluation, ignore
            // profile recognition) are searched inside the booking window, not the calendar day.
            dbView.HolidayBan = timecardDB.tblBOOKING.Where(t => t.refPerson == personID && t.BookingTime >= limitStart && t.BookingTime < limitEnd2 && t.eType == (int)BookingType.HolidayBan).Any() ? 1 : 0;

            var bookingsIgnoreAutoBreak = timecardDB.tblBOOKING.Where(t => t.refPerson == personID && t.BookingTime >= limitStart && t.BookingTime < limitEnd2 && t.eType == (int)BookingType.IgnoreAutobreak);
            // Only the first ignore-auto-break booking and its first extension supply the reason.
            // The #ABSAPP# and #CORRAPP# markers are replaced by the localized absence-request and
            // correction-application labels.
            if (bookingsIgnoreAutoBreak.Any())
            {
                dbView.IgnoreAutoBreaks = 1;
                var bookingsIgnoreAutoBreakExt = bookingsIgnoreAutoBreak.First().tblBOOKING_EXT;
                if (bookingsIgnoreAutoBreakExt != null)
                {
                    var bieFirst = bookingsIgnoreAutoBreakExt.FirstOrDefault();
                    if (bieFirst != null)
                    {
                        if (string.IsNullOrEmpty(bieFirst.Description))
                        {
                            dbView.IgnoreAutoBreaksReason = string.Empty;
                        }
                        else
                        {
                            dbView.IgnoreAutoBreaksReason = bieFirst.Description.Replace("#ABSAPP#", Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.AbsenceRequest).Replace("#CORRAPP#", Brabenia.TimeCard.CorrectionApplication.CorrectionApplication.CorrApp);
                        }
                    }
                }
            }
            else
            {
                dbView.IgnoreAutoBreaks = 0;
            }

            swtime.Stop();
            logger.Debug("4: " + swtime.ElapsedMilliseconds);
            swtime.Restart();

            // Ignore Evaluation
            var bookingsIgnoreEvaluation = timecardDB.tblBOOKING.Where(t => t.refPerson == personID && t.BookingTime >= limitStart && t.BookingTime < limitEnd2 && t.eType == (int)BookingType.IgnoreEvaluation);
            if (bookingsIgnoreEvaluation.Any())
            {
                dbView.IgnoreEvaluation = 1;

                var bookingsIgnoreEvaluationExt = bookingsIgnoreEvaluation.First().tblBOOKING_EXT;

                if (bookingsIgnoreEvaluationExt != null)
                {
                    var bieFirst = bookingsIgnoreEvaluationExt.FirstOrDefault();
                    if (bieFirst != null)
                    {
                        if (string.IsNullOrEmpty(bieFirst.Description))
                        {
                            dbView.IgnoreEvaluationReason = string.Empty;
                        }
                        else
                        {
                            dbView.IgnoreEvaluationReason = bieFirst.Description.Replace("#ABSAPP#", Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.AbsenceRequest).Replace("#CORRAPP#", Brabenia.TimeCard.CorrectionApplication.CorrectionApplication.CorrApp);
                        }
                    }
                }


                // By default the ignored period is the whole day, 00:00 to 24:00, counted from the
                // day start. The first evaluation row of the first ignore-evaluation booking can
                // replace either end.
                var from = new TimeSpan(0, 0, 0);
                var to = new TimeSpan(24, 0, 0);

                //read from or to bookingEval
                var beGetTimespan = DbHelper.GetBeginnAddHours(timecardDB, personID, thisDate.Date);

                var bea = bookingsIgnoreEvaluation.First().tblBOOKING_EVAL;

                if (bea != null)
                {
                    var been = bea.FirstOrDefault();
                    if (been != null)
                    {
                        if (been.From != null)
                        {
                            var timespanFrom = been.From.Value;

                            from = (TimeSpan)timespanFrom;
                        }

                        if (been.To != null)
                        {
                            var timespanTo = been.To.Value;
                            to = (TimeSpan)timespanTo;
                        }
                    }
                }

                // Both ends are shifted by the working profile's BeginAddHours, then wrapped into
                // one day. Example: BeginAddHours 6, From 02:00 and To unset give 08:00 and 30:00;
                // 30:00 wraps to 06:00, so the text is "08:00h - 06:00h". With no shift and no
                // row, To stays exactly 24:00, because only values above 24 h are wrapped.
                from = from + new TimeSpan(beGetTimespan, 0, 0);
                to = to + new TimeSpan(beGetTimespan, 0, 0);

                TimeSpan cut = new TimeSpan(1, 0, 0, 0, 0);
                TimeSpan zero = new TimeSpan(0, 0, 0, 0, 0);
                if (from > cut)
                    from = from - cut;
                if (from < zero)
                    from = from + cut;
                if (to > cut)
                    to = to - cut;
                if (to < zero)
                    to = to + cut;



                // The hh format cannot print 24, so an end of exactly 24 h is written as literal
                // text.
                if (to >= new TimeSpan(24, 0, 0))
                {
                    dbView.IgnoreEvaluationPeriod = (from.ToString("hh\\:mm") + "h - 24:00h");
                }
                else
                {
                    dbView.IgnoreEvaluationPeriod = (from.ToString("hh\\:mm") + "h - " + to.ToString("hh\\:mm") + "h");
                }
            }
            else
            {
                dbView.IgnoreEvaluation = 0;
            }

            swtime.Stop();
            logger.Debug("5: " + swtime.ElapsedMilliseconds);
            swtime.Restart();

            dbView.IgnoreProfileRecognition = timecardDB.tblBOOKING.AsNoTracking().Where(t => t.refPerson == personID && t.BookingTime >= limitStart && t.BookingTime < limitEnd2 && t.eType == (int)BookingType.IgnoreProfileRecognition).Any() ? 1 : 0;

            // These lists are filled inside the calculation loop below with carry-overs booked on
            // the viewed date.
            List<DailyCarryOverView> listManualCarryOvers = new List<DailyCarryOverView>();
            List<DailyCarryOverView> listSystemCarryOvers = new List<DailyCarryOverView>();

            swtime.Stop();
            logger.Debug("6: " + swtime.ElapsedMilliseconds);
            swtime.Restart();

            // Absences and projects
            List<DailyAbsenceView> listViewAbsence = new List<DailyAbsenceView>();

            // Absences and projects come from the stored daily balance and its navigation
            // collections. Without a balance, both arrays are empty.
            var dayData = timecardDB.tblDAILY_BALANCE.AsNoTracking().Where(t => t.BalanceDate == thisDate.Date && t.refPerson == personID).FirstOrDefault();

            if (dayData != null)
            {

                // Lists only working-time absences that are not Break, Target or BreakOff. Sorting
                // by refAbsence puts rows of the same absence next to each other, so the loop
                // merges them by comparing with the last list entry. Each row contributes its
                // duration minus its auto-break.
                var ltblDaiyAbsence = dayData.ltblDAILY_ABSENCES.Where(t =>
                                                                        t.IsWorkingTime &&
                                                                        t.tblABSENCE.eType != (int)AbsenceType.Break &&
                                                                        t.tblABSENCE.eType != (int)AbsenceType.Target &&
                                                                        t.tblABSENCE.eType != (int)AbsenceType.BreakOff).
                                                                        OrderBy(t => t.refAbsence);

                foreach (var lDailyAbsence in ltblDaiyAbsence)
                {
                    var add = true;
                    if (listViewAbsence.Count() > 0)
                    {
                        var last = listViewAbsence.Last();
                        if (last.Id == lDailyAbsence.refAbsence)
                        {
                            last.DurationInSec += lDailyAbsence.DurationInSec - lDailyAbsence.AutoBreakInSec;
                            add = false;
                        }
                    }
                    if (add)
                    {
                        var absence = new DailyAbsenceView()
                        {
                            Id = lDailyAbsence.refAbsence,
                            DurationInSec = lDailyAbsence.DurationInSec - lDailyAbsence.AutoBreakInSec,
                            Name = lDailyAbsence.tblABSENCE.Name
                        };
                        listViewAbsence.Add(absence);
                    }
                }
            }

            swtime.Stop();
            logger.Debug("7: " + swtime.ElapsedMilliseconds);
            swtime.Restart();

            // The merged list is re-sorted by name for display, after merging has relied on the id
            // order.
            dbView.Absences = listViewAbsence.OrderBy(t => t.Name).ToArray();
            var listProjects = new List<DailyProjectsView>();

            if (dayData != null)
            {
                // Sorting by project and then work operation puts equal pairs next to each other,
                // so they merge into one entry, each row adding its duration minus its break. A
                // missing work operation shows as an empty string.
                var ltblDaiyProjects = dayData.ltblDAILY_PROJECTS.OrderBy(t => t.refProject).ThenBy(t => t.refWorkOperation);


                foreach (var lDailyProject in ltblDaiyProjects)
                {
                    var add = true;
                    if (listProjects.Count() > 0)
                    {
                        var last = listProjects.Last();
                        if (last.ProjectId == lDailyProject.refProject && last.WorkOperationsId == lDailyProject.refWorkOperation)
                        {
                            last.DurationInSec += lDailyProject.DurationInSec - lDailyProject.BreakInSec;
                            add = false;
                        }
                    }
                    if (add)
                    {
                        var project = new DailyProjectsView()
                        {
                            ProjectId = lDailyProject.refProject,
                            WorkOperationsId = lDailyProject.refWorkOperation,
                            DurationInSec = lDailyProject.DurationInSec - lDailyProject.BreakInSec,
                            Name = lDailyProject.tblPROJECT.Name,
                            WorkOperations = (lDailyProject.refWorkOperation == null) ? string.Empty : lDailyProject.tblWORK_OPERATIONS.Name
                        };
                        listProjects.Add(project);
                    }
                }
            }

            swtime.Stop();
            logger.Debug("8: " + swtime.ElapsedMilliseconds);
            swtime.Restart();

            dbView.Projects = listProjects.OrderBy(t => t.Name).ThenBy(t => t.WorkOperations).ToArray();

            var accounts = new List<int>();
            // Visible accounts are taken in calculation order. System accounts pass only with
            // currentUserCanSeeSystemaccounts, and the Contains check drops repeated calculations
            // while keeping the first occurrence.
            var cal_accounts = timecardDB.tblCALC_ACCOUNT.Where(t => t.refPerson == personID && !t.tblCALCULATION.Hidden).OrderBy(t => t.tblCALCULATION.OrderNo);

            

            foreach (var cal_account in cal_accounts)
            {
                var calculation = cal_account.tblCALCULATION;

                if (!calculation.SystemAccount || (currentUserCanSeeSystemaccounts && calculation.SystemAccount))
                {
                    if (!accounts.Contains(calculation.Id))
                    {
                        accounts.Add(calculation.Id);
                    }
                }
            }

            swtime.Stop();
            logger.Debug("9: " + swtime.ElapsedMilliseconds);
            swtime.Restart();

            List<CalculationView> listCalculation = new List<CalculationView>();

            foreach (var account in accounts)
            {
                // Each calculation is loaded by Find, and the person's first calc account for it
                // supplies the accounting periods.
                var calculation = timecardDB.tblCALCULATION.Find(account);

                var calcAccount = timecardDB.tblCALC_ACCOUNT.Where(t => t.refPerson == personID && t.refCalculation == calculation.Id).FirstOrDefault();


                CalculationView calculationView = new CalculationView()
                {
                    Name = calculation.Name,
                    Id = calculation.Id,
                    OrderNo = calculation.OrderNo,
                    Period = (PeriodType)calculation.ePeriodType,
                    CalcValue = 0.0f,
                    CalcText = string.Empty,
                    CalcRangeValue = 0.0f,
                    CalcRangeText = string.Empty,
                    AvailableValue = 0.0f,
                    AvailableText = string.Empty,
                    TakenValue = 0.0f,
                    ApprovedValue = 0.0f,
                    RequestedValue = 0.0f,
                    OutputFormat = 0,
                    CancelModifyValue = 0.0f,
                    IsHoliday = false,
                    AbsenceName = string.Empty
                };

                // The first absence extension supplies the output format and the absence passed to
                // every GetHolidays call. Without one, refAbsence stays -1 and the output format
                // stays 0.
                var refAbsence = -1;
                var calcExt = calculation.ltblCALC_EXT_ABSENCE.FirstOrDefault();
                if (calcExt != null)
                {
                    calculationView.OutputFormat = calcExt.eOutputFormat;
                    refAbsence = calcExt.refAbsence;
                }

                var dtPeriod = thisDate;


                // Uses the first accounting period that contains the viewed date. A period that
                // starts after today is not shown.
                var calcAccPeriod = calcAccount.tblCALC_ACC_PERIOD.Where(t => t.RangeMin <= dtPeriod && t.RangeMax >= dtPeriod).FirstOrDefault();

                if (calcAccPeriod != null)
                {
                    if (calcAccPeriod.RangeMin <= DateTime.Today)
                    {
                        //calcdate is in the past
                        if (calcAccPeriod.CalcDate.AddDays(1) >= calcAccPeriod.RangeMin) // if employment starts on first day of balancing, CalcDate is also the first day 
                        {

                            // IsHoliday marks accounts whose linked absence is of type DaysOff.
                            // These get sign-inverted values and the holiday figures below.
                            var calcExtAbsent = calculation.ltblCALC_EXT_ABSENCE.FirstOrDefault();

                            if (calcExtAbsent != null)
                            {
                                calculationView.IsHoliday = calcExtAbsent.tblABSENCE.eType == (int)AbsenceType.DaysOff;
                                calculationView.AbsenceName = calcExtAbsent.tblABSENCE.Name;
                            }



                            calculationView.TotalValue = calcAccPeriod.TotalValue;

                            calculationView.RangeMin = calcAccPeriod.RangeMin;
                            DateTime dtEnd = calcAccPeriod.CalcDate;

                            bool todayBalance = false;

                            // When the last calculation was yesterday and today still lies in the
                            // period, the sums run through today. todayBalance then also collects
                            // today's carry-overs into carryovertoday, which is added to
                            // CalcValue.
                            if (calcAccPeriod.CalcDate == DateTime.Today.AddDays(-1) && DateTime.Today <= calcAccPeriod.RangeMax)
                            {
                                dtEnd = DateTime.Today;
                                todayBalance = true;
                            }

                            float carryovertoday = 0;




                            // Otherwise RangeMax is the calculation date, or today when
                            // todayBalance applies.
                            if (limitEnd >= calcAccPeriod.RangeMin && limitEnd <= calcAccPeriod.CalcDate) // if employment ends, the range cant be greater
                            {
                                calculationView.RangeMax = limitEnd;
                            }
                            else
                            {
                                calculationView.RangeMax = dtEnd;
                            }

                            // The range label uses the period's full bounds, not the possibly
                            // capped RangeMax.
                            calculationView.RangeText = GetRangeText(calcAccPeriod.RangeMin, calcAccPeriod.RangeMax);
                            calculationView.StartValue = calcAccPeriod.StartValue;
                            calculationView.CarryOver = 0.0f;
                            calculationView.TargetValue = calcAccPeriod.TargetValue;


                            // Manual carry-overs from the period start to dtEnd add up to
                            // CarryOver. Those dated on the viewed day also appear in
                            // ManualCarryOvers, with the sign inverted for days-off accounts.
                            var calcAccBal = timecardDB.tblCALC_ACC_BALANCE.AsNoTracking().Where(t => t.refCalcAccount == calcAccount.Id && calcAccPeriod.RangeMin <= t.BalanceDate && dtEnd >= t.BalanceDate);

                            foreach (var manualCarryOver in calcAccBal)
                            {
                                calculationView.CarryOver += manualCarryOver.Value;


                                if (manualCarryOver.BalanceDate == thisDate)
                                {
                                    DailyCarryOverView view = new DailyCarryOverView()
                                    {
                                        Name = manualCarryOver.Reason,
                                        CalcAccount = calculationView.Name,
                                        OutputFormat = calculationView.OutputFormat,
                                    };
                                    view.Duration = (calculationView.IsHoliday) ? -manualCarryOver.Value : manualCarryOver.Value;
                                    listManualCarryOvers.Add(view);
                                }

                                if ((manualCarryOver.BalanceDate == DateTime.Today) && todayBalance)
                                {
                                    carryovertoday += (calculationView.IsHoliday) ? -manualCarryOver.Value : manualCarryOver.Value;
                                    dbView.HasCarryOverToday = true;
                                }
                            }

                            if (!calculation.Hidden)
                            {
                                // System carry-overs from the period balances follow the same
                                // rules and are named after the calculation that produced them.
                                var calcPerBal = timecardDB.tblCALC_PERIOD_BALANCE.AsNoTracking().Where(t => t.refCalculation == calculation.Id && t.refPerson == personID && calcAccPeriod.RangeMin <= t.BalanceDate && dtEnd >= t.BalanceDate);

                                foreach (var carryOver in calcPerBal)
                                {
                                    calculationView.CarryOver += carryOver.Value;

                                    if (carryOver.BalanceDate == thisDate)
                                    {
                                        DailyCarryOverView systemCarryOverView = new DailyCarryOverView()
                                        {
                                            Name = carryOver.tblCALC_ACC_PERIOD.tblCALC_ACCOUNT.tblCALCULATION.Name,
                                            CalcAccount = calculationView.Name,
                                            OutputFormat = calculationView.OutputFormat,
                                        };
                                        systemCarryOverView.Duration = (calculationView.IsHoliday) ? -carryOver.Value : carryOver.Value;
                                        listSystemCarryOvers.Add(systemCarryOverView);
                                    }

                                    if ((carryOver.BalanceDate == DateTime.Today) && todayBalance)
                                    {
                                        carryovertoday += (calculationView.IsHoliday) ? -carryOver.Value : carryOver.Value;
                                        dbView.HasCarryOverToday = true;
                                    }

                                }
                            }

                            // Days-off accounts show StartValue, CalcValue and CarryOver negated.
                            // Requested and approved values start at zero and are filled from
                            // bookings below.
                            if (calculationView.IsHoliday)
                            {
                                calculationView.StartValue = -calcAccPeriod.StartValue;
                                calculationView.CalcValue = -calcAccPeriod.BeforeLimitValue + carryovertoday;
                                calculationView.CarryOver = -calculationView.CarryOver;
                                calculationView.RequestedValue = 0.0f;
                                calculationView.ApprovedValue = 0.0f;

                                // calcRangeMax is the exclusive end, one day after the period's
                                // last day, for the query of bookings from today on.
                                var calcRangeMax = calcAccPeriod.RangeMax.Date.AddDays(1); // add one day anyway, because here we look for existing bookings, so holidays until today -> watch for days off this year

                                if (dtMax != null)
                                {
                                    // For a viewed date that is not in the future, dtMax is cut
                                    // back to today.
                                    if (DateTime.Today >= thisDate && dtMax.Value > DateTime.Today)
                                    {
                                        dtMax = DateTime.Today;
                                    }

                                    // When recording starts after the viewed date, thisDate is
                                    // moved forward to RecordingBegin. This new thisDate stays in
                                    // effect for the rest of the method, including later accounts
                                    // and the booking queries. Likewise, RangeMin of the loaded
                                    // period entity is moved forward to RecordingBegin when
                                    // recording starts later.
                                    if (employee.RecordingBegin >= thisDate)
                                    {
                                        thisDate = employee.RecordingBegin;
                                    }

                                    if (employee.RecordingBegin >= calcAccPeriod.RangeMin)
                                    {
                                        calcAccPeriod.RangeMin = employee.RecordingBegin;
                                    }

                                    // First GetHolidays call: Holiday and IncompleteHoliday
                                    // bookings from the period start up to dtMax. Its first output
                                    // becomes CalcValue and is subtracted from the available
                                    // amount.
                                    var holidatesbiggerRecording =
                                       timecardDB.tblBOOKING.AsNoTracking().Where(t => t.refPerson == person.Id &&
                                           t.BookingTime >= calcAccPeriod.RangeMin && t.BookingTime < dtMax.Value &&
                                           (t.eType == (int)BookingType.Holiday || t.eType == (int)BookingType.IncompleteHoliday)).ToList();



                                    GetHolidays(timecardDB, person, refAbsence, holidatesbiggerRecording, calculationView.OutputFormat, out float calcVal, out float requested, out float cancelModVal);

                                    // lastDay is today when the viewed year is the current year,
                                    // and 1 January of the following year otherwise. Bookings from
                                    // dtMax up to lastDay give TakenValue.
                                    DateTime lastDay = DateTime.Today;
                                    if (thisDate.Year != lastDay.Year)
                                    {
                                        lastDay = new DateTime(thisDate.Year + 1, 1, 1);
                                    }

                                    var incodates = timecardDB.tblBOOKING.AsNoTracking().Where(t => t.refPerson == person.Id &&
                                          t.BookingTime >= dtMax.Value && t.BookingTime < lastDay &&
                                          (t.eType == (int)BookingType.Holiday || t.eType == (int)BookingType.IncompleteHoliday)).ToList();

                                    GetHolidays(timecardDB, person, refAbsence, incodates, calculationView.OutputFormat, out float totalVal, out float x, out float y);

                                    // Bookings from the viewed date up to dtMax give
                                    // CalcRangeValue, labelled with the viewed month.
                                    var holidates =
                                        timecardDB.tblBOOKING.AsNoTracking().Where(t => t.refPerson == person.Id &&
                                            t.BookingTime >= thisDate && t.BookingTime < dtMax.Value &&
                                            (t.eType == (int)BookingType.Holiday || t.eType == (int)BookingType.IncompleteHoliday)).ToList();

                                    GetHolidays(timecardDB, person, refAbsence, holidates, calculationView.OutputFormat, out float taken, out float taken2, out float taken3);

                                    calculationView.CalcRangeValue = taken;
                                    calculationView.CalcRangeText = Brabenia.TimeCard.Timerecording.Timerecording.Taken + " " + thisDate.ToString("MMMM yyyy", CultureInfo.CurrentCulture);

                                    //total until now
                                    calculationView.CalcValue = calcVal;

                                    //Total for year
                                    calculationView.CalcText = Brabenia.TimeCard.Timerecording.Timerecording.Taken + " 01.01 - " + dtMax.Value.AddDays(-1).ToString("dd.MM.yyyy", CultureInfo.CurrentCulture);

                                    // Example with the displayed values: carry-over 3 and start
                                    // value 25, with 10 from the first GetHolidays call, give an
                                    // available amount of 18.
                                    calculationView.AvailableValue = calculationView.CarryOver + calculationView.StartValue - calcVal;

                                    calculationView.AvailableText = Brabenia.TimeCard.Timerecording.Timerecording.Available + " " + dtMax.Value.AddDays(-1).ToString("dd.MM.yyyy", CultureInfo.CurrentCulture);

                                    calculationView.TakenValue = totalVal;
                                }

                                // Bookings from today through the period's last day supply
                                // ApprovedValue, RequestedValue and CancelModifyValue from the
                                // three GetHolidays outputs. This runs even when dtMax is null.
                                var inactivedates =
                                timecardDB.tblBOOKING.AsNoTracking().Where(t => t.refPerson == person.Id &&
                                t.BookingTime >= DateTime.Today && t.BookingTime < calcRangeMax &&
                                (t.eType == (int)BookingType.Holiday || t.eType == (int)BookingType.IncompleteHoliday)).ToList();

                                GetHolidays(timecardDB, person, refAbsence, inactivedates, calculationView.OutputFormat, out float x2, out float requestedToday, out float cancelToday);

                                calculationView.RequestedValue = requestedToday;
                                calculationView.ApprovedValue = x2;
                                calculationView.CancelModifyValue = cancelToday;
                            }
                            else
                            {
                                // Other accounts without a script show the stored BeforeLimitValue
                                // plus today's carry-overs. With a script they show start + total
                                // − target + carry-over, for example 10 + 160 − 150 + 2 = 22.
                                if (string.IsNullOrEmpty(calcAccPeriod.tblCALC_ACCOUNT.tblCALCULATION.Script))
                                {
                                    calculationView.CalcValue = calcAccPeriod.BeforeLimitValue +
                                      carryovertoday;
                                }
                                else
                                {
                                    calculationView.CalcValue = calcAccPeriod.StartValue + calcAccPeriod.TotalValue -
                                    calcAccPeriod.TargetValue + calculationView.CarryOver;
                                }
                            }
                            calculationView.BeforeLimitValue = 0.0f;
                            calculationView.CalcThreshold = 0.0f;

                            // Accounts whose displayed range ends before recording began are
                            // dropped.
                            if (calculationView.RangeMax >= employee.RecordingBegin)
                            {
                                listCalculation.Add(calculationView);
                            }
                        }
                    }
                }
            }

            // Calculations are sorted by calculation order, and both carry-over lists by account
            // name.
            dbView.Calculations = listCalculation.OrderBy(t => t.OrderNo).ToArray();
            dbView.ManualCarryOvers = listManualCarryOvers.OrderBy(t => t.CalcAccount).ToArray();
            dbView.SystemCarryOvers = listSystemCarryOvers.OrderBy(t => t.CalcAccount).ToArray();
            swtime.Stop();
            logger.Debug("10: " + swtime.ElapsedMilliseconds);

            return dbView;
        }

        /// <summary>
        /// A reduced variant of the account part of GetDailyBalanceView for a person entity. It
        /// returns null when there is no employee record, and it also fills CalcTargetType and
        /// CalcType. Carry-overs are never read, so CarryOver stays 0. Non-days-off accounts show
        /// only the stored BeforeLimitValue.
        /// </summary>
        public static List<CalculationViewForTerminal> GetAllCalculationForTerminal(TIMECARDEntities timecardDB, tblPERSON person, DateTime dt, DateTime? dtMax, bool adaptPeriodToday, bool currentUserCanSeeSystemaccounts)
        {
            var employee = person.tblEMPLOYEE.FirstOrDefault();
            if (employee == null)
            {
                return null;
            }


            DateTime limitEnd = new DateTime(2199, 12, 31);
            if (employee.DateOfTermination.HasValue)
            {
                limitEnd = employee.DateOfTermination.Value;
            }


            var accounts = new List<int>();

            // Applies the same account filter as GetDailyBalanceView: non-hidden accounts in
            // calculation order, system accounts only when permitted, and repeated calculations
            // dropped.
            var cal_accounts = timecardDB.tblCALC_ACCOUNT.Where(t => t.refPerson == person.Id && !t.tblCALCULATION.Hidden).OrderBy(t => t.tblCALCULATION.OrderNo);
            

            foreach (var cal_account in cal_accounts)
            {
                var calculation = cal_account.tblCALCULATION;
                
                if (!calculation.SystemAccount || (currentUserCanSeeSystemaccounts && calculation.SystemAccount))
                {
                    {
                        if (!accounts.Contains(calculation.Id))
                        {
                            accounts.Add(calculation.Id);
                        }
                    }
                }
            }

            var listCalc = new List<CalculationViewForTerminal>();

            foreach (var account in accounts)
            {
                var calculation = timecardDB.tblCALCULATION.Find(account);

                var calcAccount = timecardDB.tblCALC_ACCOUNT.Where(t => t.refPerson == person.Id && t.refCalculation == calculation.Id).FirstOrDefault();


                var calculationView = new CalculationViewForTerminal()
                {
                    Name = calculation.Name,
                    Id = calculation.Id,
                    OrderNo = calculation.OrderNo,
                    Period = (PeriodType)calculation.ePeriodType,
                    CalcValue = 0.0f,
                    CalcText = string.Empty,
                    CalcRangeValue = 0.0f,
                    CalcRangeText = string.Empty,
                    AvailableValue = 0.0f,
                    AvailableText = string.Empty,
                    TakenValue = 0.0f,
                    ApprovedValue = 0.0f,
                    RequestedValue = 0.0f,
                    OutputFormat = 0,
                    CancelModifyValue = 0.0f,
                    IsHoliday = false,
                    CalcTargetType = (CalculationTargetType)calculation.eTargetType,
                    CalcType = (CalculationType)calculation.eType
                };

                var refAbsence = -1;
                var calcExt = calculation.ltblCALC_EXT_ABSENCE.FirstOrDefault();
                if (calcExt != null)
                {
                    calculationView.OutputFormat = calcExt.eOutputFormat;
                    refAbsence = calcExt.refAbsence;
                }

                var dtPeriod = dt;
                // With adaptPeriodToday, viewing today selects the period that contains yesterday.
                // The period query also requires CalcDate on or after RangeMin.
                if (dtPeriod == DateTime.Today && adaptPeriodToday)
                {
                    dtPeriod = dtPeriod.AddDays(-1);
                }

                var calcAccPeriod = calcAccount.tblCALC_ACC_PERIOD.Where(t => t.RangeMin <= dtPeriod && t.RangeMax >= dtPeriod && t.CalcDate >= t.RangeMin).FirstOrDefault();

                if (calcAccPeriod != null)
                {
                    if (calcAccPeriod.RangeMin <= DateTime.Today)
                    {
                        calculationView.RangeMin = calcAccPeriod.RangeMin;
                        
                        // RangeMax is the calculation date itself here, with no extension to today
                        // as in GetDailyBalanceView.
                        if (limitEnd >= calcAccPeriod.RangeMin && limitEnd <= calcAccPeriod.CalcDate) // if recording ends, the range cant be greater
                        {
                            calculationView.RangeMax = limitEnd;
                        }
                        else
                        {
                            calculationView.RangeMax = calcAccPeriod.CalcDate;
                        }


                        calculationView.RangeText = GetRangeText(calcAccPeriod.RangeMin, calcAccPeriod.RangeMax);
                        calculationView.StartValue = calcAccPeriod.StartValue;
                        calculationView.CarryOver = 0.0f;
                        calculationView.TargetValue = calcAccPeriod.TargetValue;
                        calculationView.TotalValue = calcAccPeriod.TotalValue;

                        var calcExtAbsent = calculation.ltblCALC_EXT_ABSENCE.FirstOrDefault();
                        if (calcExtAbsent != null)
                        {
                            calculationView.IsHoliday = calcExtAbsent.tblABSENCE.eType == (int)AbsenceType.DaysOff;
                        }

                        // Days-off accounts negate the start and calc values. The holiday figures
                        // use the same four GetHolidays queries as GetDailyBalanceView, but
                        // neither dt nor RangeMin is moved to RecordingBegin.
                        if (calculationView.IsHoliday)
                        {
                            calculationView.StartValue = -calcAccPeriod.StartValue;
                            calculationView.CalcValue = -calcAccPeriod.BeforeLimitValue;
                            calculationView.CarryOver = -calculationView.CarryOver;
                            calculationView.RequestedValue = 0.0f;
                            calculationView.ApprovedValue = 0.0f;



                            var calcRangeMax = calcAccPeriod.RangeMax.Date.AddDays(1); // add one day anyway, because here we look for existing bookings, so holidays until today -> watch for days off this year

                            if (dtMax != null)
                            {
                                if (DateTime.Today >= dt && dtMax.Value > DateTime.Today)
                                {
                                    dtMax = DateTime.Today;
                                }


                                var holidatesbiggerRecording =
                                    timecardDB.tblBOOKING.AsNoTracking().Where(t => t.refPerson == person.Id &&
                                        t.BookingTime >= calcAccPeriod.RangeMin && t.BookingTime < dtMax.Value &&
                                        (t.eType == (int)BookingType.Holiday || t.eType == (int)BookingType.IncompleteHoliday)).ToList();

                                GetHolidays(timecardDB, person, refAbsence, holidatesbiggerRecording, calculationView.OutputFormat, out float calcVal, out float requested, out float cancelModVal);

                                DateTime lastDay = DateTime.Today;
                                // lastDay is today for the current year, and 1 January of the
                                // following year otherwise. It bounds the bookings counted into
                                // TakenValue.
                                if (dt.Year != lastDay.Year)
                                {
                                    lastDay = new DateTime(dt.Year + 1, 1, 1);
                                }

                                var incodates = timecardDB.tblBOOKING.AsNoTracking().Where(t => t.refPerson == person.Id &&
                                      t.BookingTime >= dtMax.Value && t.BookingTime < lastDay &&
                                      (t.eType == (int)BookingType.Holiday || t.eType == (int)BookingType.IncompleteHoliday)).ToList();

                                GetHolidays(timecardDB, person, refAbsence, incodates, calculationView.OutputFormat, out float totalVal, out float x, out float y);

                                var holidates =
                                    timecardDB.tblBOOKING.AsNoTracking().Where(t => t.refPerson == person.Id &&
                                        t.BookingTime >= dt && t.BookingTime < dtMax.Value &&
                                        (t.eType == (int)BookingType.Holiday || t.eType == (int)BookingType.IncompleteHoliday)).ToList();

                                GetHolidays(timecardDB, person, refAbsence, holidates, calculationView.OutputFormat, out float taken, out float taken2, out float taken3);

                                calculationView.CalcRangeValue = taken;
                                calculationView.CalcRangeText = Brabenia.TimeCard.Timerecording.Timerecording.Taken + " " + dt.ToString("MMMM yyyy", CultureInfo.CurrentCulture);

                                //total until now
                                calculationView.CalcValue = calcVal;

                                //Total for year
                                calculationView.CalcText = Brabenia.TimeCard.Timerecording.Timerecording.Taken + " 01.01 - " + dtMax.Value.AddDays(-1).ToString("dd.MM.yyyy", CultureInfo.CurrentCulture);

                                calculationView.AvailableValue = calculationView.CarryOver + calculationView.StartValue - calcVal;

                                calculationView.AvailableText = Brabenia.TimeCard.Timerecording.Timerecording.Available + " " + dtMax.Value.AddDays(-1).ToString("dd.MM.yyyy", CultureInfo.CurrentCulture);

                                calculationView.TakenValue = totalVal;
                            }

                            var inactivedates =
                                timecardDB.tblBOOKING.AsNoTracking().Where(t => t.refPerson == person.Id &&
                                t.BookingTime >= DateTime.Today && t.BookingTime < calcRangeMax &&
                                (t.eType == (int)BookingType.Holiday || t.eType == (int)BookingType.IncompleteHoliday)).ToList();

                            GetHolidays(timecardDB, person, refAbsence, inactivedates, calculationView.OutputFormat, out float x2, out float requestedToday, out float cancelToday);

                            calculationView.RequestedValue = requestedToday;
                            calculationView.ApprovedValue = x2;
                            calculationView.CancelModifyValue = cancelToday;
                        }
                        else
                        {
                            calculationView.CalcValue = calcAccPeriod.BeforeLimitValue;
                        }

                        calculationView.BeforeLimitValue = 0.0f;
                        calculationView.CalcThreshold = 0.0f;

                        // Accounts whose displayed range ends before recording began are left out.
                        if (calculationView.RangeMax >= employee.RecordingBegin)
                        {
                            listCalc.Add(calculationView);
                        }
                    }
                }
            }
            return listCalc;
        }

        /// <summary>
        /// Builds one notification line. With showEventTime it starts with the confirmed flag, the
        /// id and the event time, separated by $. Example: confirmed notification 15 on its own
        /// balance day at 09:30 gives "1$15$09:30h: ". An event on another day shows the full date
        /// and time.
        /// </summary>
        public static string GetNotificationText(TIMECARDEntities timecardDB, tblNOTIFICATION notification, bool showEventTime)
        {
            string temp = string.Empty;
            if (showEventTime)
            {
                temp = temp + (notification.Confirmed ? 1 : 0).ToString() + "$";
                temp = temp + notification.Id.ToString() + "$";

                if (notification.BalanceDate.Date == notification.EventTime.Date)
                {
                    temp = temp + notification.EventTime.ToString("HH:mm") + "h: ";

                }
                else
                {
                    temp = temp + notification.EventTime.ToString("dd.MM.yyyy HH:mm") + "h: ";
                }
            }
            string language = string.Empty;
            // The language comes from the region of the login row's person, not the deputy: LCID
            // 1031 gives "DE" and 1033 gives "EN"; other values leave the language empty.
            var login = timecardDB.viewLOGINDATA.FirstOrDefault();
            if (login != null)
            {
                var refRegion = timecardDB.tblPERSON.Where(t => t.Id == login.PersonId).Select(t => t.refRegion).FirstOrDefault();
                var lcId = timecardDB.tblREGION.Where(t => t.Id == refRegion).Select(t => t.LCID).FirstOrDefault();
                if (lcId == 1031)
                {
                    language = "DE";
                }
                if (lcId == 1033)
                {
                    language = "EN";
                }
            }

            // Only the first text row of type Text for the event and language is used. With none,
            // the method returns just the prefix, or an empty string without showEventTime.
            string text = timecardDB.tblNOTIFICATION_TEXT.Where(t => t.refEvent == notification.refEvent && t.eType == (int)NotificationTextType.Text && t.Language == language).Select(t => t.Text).FirstOrDefault();

            if (!string.IsNullOrEmpty(text))
            {
                var displayPerson = string.Empty;
                var person = timecardDB.tblPERSON.Where(t => t.Id == notification.refPerson).FirstOrDefault();

                if (person != null)
                {
                    if (string.IsNullOrEmpty(person.NamePrefix))
                    {
                        displayPerson = (person.Title + " " + person.Firstname + " " + person.Surname).Trim();
                    }
                    else
                    {
                        displayPerson = (person.Title + " " + person.Firstname + " " + person.NamePrefix + " " + person.Surname).Trim();
                    }
                }
                // #PARAM1#, #PARAM2# and #NAME# are replaced only when the value is non-empty;
                // otherwise the marker stays in the text.
                if (!string.IsNullOrEmpty(notification.Param1))
                {
                    text = text.Replace("#PARAM1#", notification.Param1);
                }

                if (!string.IsNullOrEmpty(notification.Param2))
                {
                    text = text.Replace("#PARAM2#", notification.Param2);
                }

                if (!string.IsNullOrEmpty(displayPerson))
                {
                    text = text.Replace("#NAME#", displayPerson);
                }

                temp += text;
            }

            return temp;
        }

        public static int GetBeginnAddHours(TIMECARDEntities timecardDB, int personId, DateTime date)
        {
            // Returns the BeginAddHours of the first working profile in the last created working
            // schedule for the date. It returns 0 when the person, profile, schedule or working
            // profile is missing.
            var hour = 0;
            var person = timecardDB.tblPERSON.Where(t => t.Id == personId).FirstOrDefault();

            if (person == null)
            {
                return 0;
            }

            var trecprofile = GetTRecProfile(timecardDB, person, date);

            if (trecprofile == null)
            {
                return 0;
            }

            //Select last created working profile
            var scheduleWorking = GetLastCreatedSchedule(timecardDB, trecprofile.Id, date, (int)ScheduleType.Working);

            if (scheduleWorking == null)
            {
                return 0;
            }

            var workingProfile = scheduleWorking.tblWORKING_PROFILE.FirstOrDefault();

            if (workingProfile != null)
            {
                hour = workingProfile.BeginAddHours;
            }

            return hour;
        }

        /// <summary>
        /// Labels a period by its inclusive length in days. Over 370 gives an empty label, over 360
        /// the year, over 170 the half-year, over 80 the quarter, and over 7 the month name and
        /// year. Exactly 7 gives the calendar week under the current culture's week rule; anything
        /// else gives an empty label. Half-year, quarter and week are all taken from t1.
        /// </summary>
        private static string GetRangeText(DateTime t1, DateTime t2)
        {
            // One day is added so both ends count. Example: 1 to 31 January gives 30 + 1 = 31
            // days, which yields the month label. A time-of-day difference makes the count
            // fractional.
            var days = (t2 - t1).TotalDays + 1;

            if (days > 370)
            {
                return string.Empty;
            }

            if (days > 360)
            {
                return t1.Year.ToString();
            }

            if (days > 170)
            {
                // Example: 1 July to 31 December is 184 days, and (7 − 1) / 6 + 1 = 2 gives
                // "2.Halbjahr" followed by the year.
                return ((t1.Month - 1) / 6 + 1).ToString() + ".Halbjahr " + (t1.Year).ToString();
            }

            if (days > 80)
            {
                // Example: 1 April to 30 June is 91 days, and (4 − 1) / 3 + 1 = 2 gives
                // "2.Quartal" followed by the year.
                return ((t1.Month - 1) / 3 + 1).ToString() + ".Quartal " + (t1.Year).ToString();
            }

            if (days > 7)
            {
                return t1.ToString("MMMM yyyy", CultureInfo.CurrentCulture);
            }

            if (days == 7)
            {
                var ci = CultureInfo.CurrentCulture;
                var week = ci.Calendar.GetWeekOfYear(t1, ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);

                return "KW " + week.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Saves the context and turns failures into result.Code and result.Text instead of
        /// throwing. result is written only on failure, so callers must initialise it and check
        /// Code afterwards. WithNotify false calls SaveChangesWithoutNotify.
        /// </summary>
        public static void SaveChanges(ContextTIMECARD timecardDB, ErrorResultView result, string errorText, bool WithNotify = true)
        {
            try
            {
                if (WithNotify)
                    timecardDB.SaveChanges();
                else
                    timecardDB.SaveChangesWithoutNotify();
            }
            catch (DbEntityValidationException ex)
            {
                // DbEntityValidationException derives from DataException, so this handler must
                // stay ahead of the DataException one. All validation messages are appended after
                // the prefix without separators.
                result.Code = (int)ErrorResultType.ValidationError;
                result.Text = errorText + ": ";
                foreach (var eve in ex.EntityValidationErrors)
                {
                    foreach (var ve in eve.ValidationErrors)
                    {
                        result.Text += (ve.ErrorMessage);
                    }
                }
            }
            catch (DataException ex)
            {
                result.Code = (int)ErrorResultType.DataViolation;
                result.Text = errorText + ": ";
                // Other data exceptions, update failures included, report only the message of the
                // innermost wrapped exception.
                Exception e = ex;
                while (e.InnerException != null)
                {
                    e = e.InnerException;
                }
                result.Text += e.Message;
            }
            catch (Exception ex)
            {
                // Any other exception reports only its own top-level message.
                result.Code = (int)ErrorResultType.Error;
                result.Text = errorText + ": " + ex.Message;
            }
        }


        /// <summary>
        /// Asynchronous twin of SaveChanges with the same error mapping. Awaiting inside the try
        /// block routes the exceptions into these handlers.
        /// </summary>
        public static async Task SaveChangesAsync(ContextTIMECARD timecardDB, ErrorResultView result, string errorText, bool WithNotify = true)
        {
            try
            {
                if (WithNotify)
                    await timecardDB.SaveChangesAsync();
                else
                    await timecardDB.SaveChangesAsyncWithoutNotify();
            }
            catch (DbEntityValidationException ex)
            {
                result.Code = (int)ErrorResultType.ValidationError;
                result.Text = errorText + ": ";
                foreach (var eve in ex.EntityValidationErrors)
                {
                    foreach (var ve in eve.ValidationErrors)
                    {
                        result.Text += (ve.ErrorMessage);
                    }
                }
            }
            catch (DataException ex)
            {
                result.Code = (int)ErrorResultType.DataViolation;
                result.Text = errorText + ": ";
                Exception e = ex;
                while (e.InnerException != null)
                {
                    e = e.InnerException;
                }
                result.Text += e.Message;
            }
            catch (Exception ex)
            {
                result.Code = (int)ErrorResultType.Error;
                result.Text = errorText + ": " + ex.Message;
            }
        }

        /// <summary>
        /// returns and checks default holiday profile from settings (used if no custom set in area of responsibility)
        /// </summary>
        /// <param name="timecardDB"></param>
        /// <returns>id of holidayprofile</returns>
        public static int GetDefaultHolidayProfile(TIMECARDEntities timecardDB)
        {
            // First() requires the key row to exist. A missing, null or non-positive setting falls
            // back to holiday profile id 1.
            string key = timecardDB.viewSettingsKeyname.Select(t => t.KeyDefaultHolidayProfile).First();

            var intvalue = timecardDB.tblSETTINGS.Where(t => t.Key == key).Select(t => t.IntValue).FirstOrDefault();
            if (intvalue != null && intvalue.Value > 0)
            {
                return intvalue.Value;
            }
            return 1; //first profile automatically - hardcoded
        }

        public static List<viewSCHEDULE_WORKING> GetAllOptionalProfiles(TIMECARDEntities timecardDB, int trecprofileId, DateTime startDate, DateTime lastDate)
        {
            // Optional profiles are single-day working schedules of the profile, with ValidTo
            // equal to ValidFrom, whose day lies between startDate and lastDate inclusive. They
            // are loaded untracked into a list.
            return timecardDB.viewSCHEDULE_WORKING.AsNoTracking().Where(t => t.refTRecProfile == trecprofileId && t.ValidFrom >= startDate && t.ValidFrom <= lastDate && t.ValidTo.HasValue && t.ValidTo.Value == t.ValidFrom).ToList();
        }

        public static viewSCHEDULE_WORKING GetTopMostOptionalProfile(List<viewSCHEDULE_WORKING> scheduleWorkinglist, DateTime day)
        {
            // Picks the optional schedule for exactly this day with the lowest Id. The day must
            // equal ValidFrom including its time, and null means there is none.
            return scheduleWorkinglist.Where(t => t.ValidFrom == day).OrderBy(t => t.Id).FirstOrDefault();
        }

        public static tblSCHEDULE GetLastCreatedSchedule(TIMECARDEntities db, int refTRecProfile, DateTime day, int scheduleNo)
        {
            // The database function only identifies the schedule. The full tblSCHEDULE row is then
            // loaded untracked by its Id, and null comes back when the function yields no row.
            var schedule = db.fctGetLastCreatedSchedule(refTRecProfile, day, scheduleNo).FirstOrDefault();

            if (schedule != null)
            {
                return db.tblSCHEDULE.AsNoTracking().Where(t => t.Id == schedule.Id).FirstOrDefault();
            }

            return null;
        }

        public static bool IsSupervisorOf(TIMECARDEntities entity, int personId, int supervisorId, List<byte> queue, out bool isGlobalValidation)
        {
            // Refills queue with the validation queue number of each supervisor the stored
            // procedure returns. isGlobalValidation becomes true if any of them has
            // GlobalValidation. The result is true exactly when at least one number was added. An
            // unknown person returns false with an empty queue.
            queue.Clear();
            isGlobalValidation = false;

            var person = entity.tblPERSON.AsNoTracking().Where(t => t.Id == personId).FirstOrDefault();
            if (person == null)
            {
                return false;
            }
            var trecProfile = GetTRecProfile(entity, person, DateTime.Today);

            // The profile is looked up for today, and 0 is passed when the person has none.
            var trecProfileId = 0;
            if (trecProfile != null)
                trecProfileId = trecProfile.Id;

            foreach (var supervisor_id in entity.uspGetSupervisorFrom(supervisorId, trecProfileId, personId, false).ToList())
            {
                foreach (var supervisor in entity.tblSUPERVISOR.Where(t => t.Id == supervisor_id))
                {
                    queue.Add((byte)supervisor.ValidationQueueNo);
                    isGlobalValidation = isGlobalValidation || supervisor.GlobalValidation;
                }
            }

            return queue.Any();
        }

        public static void GetBookingTimeLimits(TIMECARDEntities timecardDB, int personId, DateTime dt, out DateTime limitStart, out DateTime limitEnd)
        {
            // The window defaults to midnight through the next midnight and stays that way when
            // the person or profile is missing.
            DateTime date = dt.Date;

            limitStart = date;
            limitEnd = date.AddDays(1);

            var person = timecardDB.tblPERSON.AsNoTracking().Where(t => t.Id == personId).FirstOrDefault();

            if (person == null)
            {
                return;
            }

            var timeRecordingProfile = DbHelper.GetTRecProfile(timecardDB, person, date);

            if (timeRecordingProfile == null)
            {
                return;
            }

            int present = 0;


            //Select last created working profile

            var scheduleWorking = DbHelper.GetLastCreatedSchedule(timecardDB, timeRecordingProfile.Id, date, (int)ScheduleType.Working);
            //Select begin add hours of first entry
            if (scheduleWorking != null)
            {
                var workingProfile = scheduleWorking.tblWORKING_PROFILE.FirstOrDefault();

                if (workingProfile != null)
                {
                    // The start moves by today's BeginAddHours. When that is 0, the previous day's
                    // value minus 4 is used, but only if it exceeds 4. Example: today 0 and
                    // yesterday 22 move the start to 18:00 of the viewed date.
                    present = workingProfile.BeginAddHours;
                    if (present == 0)
                    {
                        //Select last created working profile

                        var scheduleWorking2 = DbHelper.GetLastCreatedSchedule(timecardDB, timeRecordingProfile.Id, date.AddDays(-1), (int)ScheduleType.Working);

                        //Select begin add hours of first entry
                        if (scheduleWorking2 != null)
                        {
                            var dtoWorkingProfile2 = scheduleWorking2.tblWORKING_PROFILE.FirstOrDefault();

                            if (dtoWorkingProfile2 != null)
                            {
                                int nextPresent = (int)dtoWorkingProfile2.BeginAddHours;

                                if (nextPresent > 4)
                                {
                                    present = nextPresent - 4;
                                }
                            }
                        }
                    }

                    limitStart = limitStart.AddHours(present);
                    // present is reset to today's own BeginAddHours, so the end fallback below
                    // uses today's value and not the one derived from yesterday.
                    present = (int)workingProfile.BeginAddHours;
                }

            }



            // The end moves by tomorrow's BeginAddHours. If that is 0, today's value minus 4 is
            // used when today's exceeds 4. Example: today 6 and tomorrow 0 end the window at 02:00
            // on the next day; tomorrow 6 ends it at 06:00. Without today's working profile,
            // present stays 0 and no fallback applies.
            var scheduleWorkingNext = DbHelper.GetLastCreatedSchedule(timecardDB, timeRecordingProfile.Id, date.AddDays(1), (int)ScheduleType.Working);

            //Select begin add hours of first entry
            if (scheduleWorkingNext != null)
            {
                var nextWorkingProfile = scheduleWorkingNext.tblWORKING_PROFILE.FirstOrDefault();

                if (nextWorkingProfile != null)
                {
                    var nextPresent = (int)nextWorkingProfile.BeginAddHours;
                    if (nextPresent == 0)
                    {
                        if (present > 4)
                        {
                            nextPresent = present - 4;
                        }

                    }

                    limitEnd = limitEnd.AddHours(nextPresent);

                }

            }
        }
        #region staus sotto
        /// <summary>
        /// check if person has no supervisor
        /// </summary>
        /// <param name="tc"></param>
        /// <param name="person"></param>
        /// <param name="orderFrom"></param>
        /// <returns>true if no supervisor defined</returns>
        public static bool HasNoSupervisor(ContextTIMECARD tc, tblPERSON person, DateTime? orderFrom = null)
        {
            // orderFrom only sets the date for the department lookup in the application-group
            // branch; the profile lookup further down always uses today.
            DateTime today = DateTime.Today;
            if (orderFrom.HasValue)
            {
                today = orderFrom.Value;
            }

            if (person == null)
            {
                throw new ArgumentException("Argument cannot be null", "person");
            }

            if (!person.tblEMPLOYEE.Any()) // if an external person, no supervisor required
            {
                return false;
            }

            // Membership in an application group decides the branch. Its supervisors are checked
            // and the method returns there, without looking at the time-recording profile.
            if ((tc.ltblPERSON_APPLICATIONGROUPS.Where(t => t.refPerson == (int)person.Id).Any()))
            {
                // Only the first application group of the person is used.
                var applGroup = tc.ltblPERSON_APPLICATIONGROUPS.Where(t => t.refPerson == (int)person.Id).Select(t => t.refGroup).FirstOrDefault();

                // Only supervisors with a queue number below Consultation count. Any of these
                // shows that a supervisor exists: a supervisor with a person, a supervisor group
                // with a non-default leader, or, for a supervisor without a group, a department
                // from GetDepartment with a non-default leader.
                var sv = tc.tblSUPERVISOR.Where(t => t.refApplGroup == (int)applGroup && t.ValidationQueueNo < (int)ValidationQueueNo.Consultation);

                foreach (var supervisor in sv)
                {
                    if (supervisor.refPerson != null)
                    {
                        return false;
                    }

                    if (supervisor.refGroup != null)
                    {
                        if (tc.tblGROUP.Where(t => t.Id == supervisor.refGroup.Value).FirstOrDefault().ltblPERSON_GROUPS.Where(s => s.Leader && !s.IsDefault).Any())
                        {
                            return false;
                        }
                    }
                    else  //Profile based supervisor
                    {
                        if (person.tblEMPLOYEE.FirstOrDefault() != null)
                        {
                            string department = string.Empty;
                            var departmentId = DbHelper.GetDepartment(tc, person.Id, today, out department);


                            if (departmentId > 0)
                            {
                                if (tc.tblGROUP.Where(t => t.Id == departmentId).FirstOrDefault().ltblPERSON_GROUPS.Where(s => s.Leader && !s.IsDefault).Any())
                                {
                                    return false;
                                }


                            }
                        }
                    }
                }
                // Reached when no counted supervisor yielded a person or a leader, including when
                // the group has no such supervisors at all.
                return true;
            }


            // Without an application group, the supervisors of today's time-recording profile
            // decide, and no profile means no supervisor. In this branch any leader membership
            // counts, default memberships included.
            var timeRecordingProfile = GetTRecProfile(tc, person, DateTime.Today);

            if (timeRecordingProfile == null)
            {
                return true;
            }

            //no leader in profile
            foreach (var supervisor in timeRecordingProfile.tblSUPERVISOR)
            {
                if (supervisor.tblPERSON != null)
                {
                    return false;
                }
                var group = supervisor.tblGROUP;
                if (group != null)
                {
                    if (group.ltblPERSON_GROUPS.Where(s => s.Leader).Any())
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        public static string GetPersonalNoString(ContextTIMECARD tc, int personId)
        {
            // Returns an empty string for an unknown person or when no usable number exists.
            // Numeric personal numbers of 0 or less are never shown.
            string personalnoString = string.Empty;
            var person = tc.tblPERSON.Where(t => t.Id == personId).FirstOrDefault();

            if (person != null)
            {
                var keyEmployeeIdAlpha = tc.viewSettingsKeyname.FirstOrDefault().KeyEmployeeIdAlpha;
                var alphanumerisch = tc.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keyEmployeeIdAlpha));
                // When the alphanumeric setting is true, the alphanumeric number is preferred and
                // the numeric one is the fallback. Otherwise only the numeric number is used, even
                // if an alphanumeric one is stored.
                if (alphanumerisch != null && alphanumerisch.BooleanValue.HasValue && alphanumerisch.BooleanValue.Value)//it is alphanumeric
                {
                    if (!string.IsNullOrEmpty(person.PersonalNoAlpha))
                    {
                        personalnoString = person.PersonalNoAlpha;
                    }
                    else if (person.PersonalNo.HasValue)
                    {
                        if (person.PersonalNo.Value > 0)
                        {
                            personalnoString = person.PersonalNo.Value.ToString();
                        }
                    }
                }
                else //normal number
                {
                    if (person.PersonalNo.HasValue)
                    {
                        if (person.PersonalNo.Value > 0)
                        {
                            personalnoString = person.PersonalNo.Value.ToString();
                        }
                    }
                }
            }
            return personalnoString;
        }
        #endregion
    }

}

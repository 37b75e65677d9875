/*
 * Builds display rows for absence and correction applications read from a time-card database
 * through Entity Framework, together with their status, type and duration texts. The constructor
 * turns one application detail into a row: it expands the detail into temporary bookings and sums
 * whole days, half days and seconds. The static list methods query database views, keep rows
 * according to the supervisor rules returned by a table-valued database function, and fill one
 * AbsenceApplicationView per kept row. Those rules are narrowed by queue number: 0 to 2 for
 * absences, and for corrections 0 to 2 of rule type 2 plus 3 to 5. The methods ending in 2 compute
 * the same kind of duration texts and day lists from booking models the caller has already loaded.
 */
using Newtonsoft.Json;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.WebServer.Data.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using TcUICore.Helpers;
using GeneralText = Brabenia.TimeCard.General.General;
using AbsenceApplicationText = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication;
using CorrectionApplicationText = Brabenia.TimeCard.CorrectionApplication.CorrectionApplication;

namespace Brabenia.TimeCard.WebServer.Models
{
    public partial class AbsenceApplicationView
    {
        /// <summary>
        /// Application id; correction rows built by GetCorrApplicationToDisplay store the
        /// correction id negated here, so those rows carry a negative AppId.
        /// </summary>
        public int AppId { get; set; }
        public int DetailsId { get; set; }
        /// <summary>
        /// The constructor builds this from title, first name, optional prefix and surname, while
        /// the static list methods use only first name and surname.
        /// </summary>
        public string PersonName { get; set; }
        /// <summary>
        /// Sort key with the surname first; the constructor also appends the title, the list
        /// methods do not.
        /// </summary>
        public string PersonNameSort { get; set; }
        public int PersonId { get; set; }
        public string AbsenceName { get; set; }
        /// <summary>
        /// Formatted as "dd.MM.yyyy - dd.MM.yyyy". Correction rows show a single date, and so do
        /// approval rows whose Begin equals End.
        /// </summary>
        public string Period { get; set; }
        /// <summary>
        /// Human-readable duration; Value holds the numeric form of the same bookings.
        /// </summary>
        public string CalcTime { get; set; }
        /// <summary>
        /// Duration in days, a half day counting 0.5.
        /// </summary>
        public float Value { get; set; }
        /// <summary>
        /// Display text of the state; GetAbsAppsById writes the numeric action type as text here
        /// instead.
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Numeric action or history type that the Status text is derived from.
        /// </summary>
        public int AppState { get; set; }
        /// <summary>
        /// Type as text, from GetTypAsString or the correction label; AppTyp holds the number.
        /// </summary>
        public string Typ { get; set; }
        public int AppTyp { get; set; }
        public List<DayWithInfo> TempAbsAppBookings { get; set; }
        /// <summary>
        /// Filled only for correction rows, from ApplicationModel.isChangable.
        /// </summary>
        public bool IsCangable { get; set; }
        /// <summary>
        /// Queue number of the application, with a null queue read as 0.
        /// </summary>
        public int Queue { get; set; }
        public int TimeTyp { get; set; }
        public int AbsenceId { get; set; }
        public bool IsHoliday { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        /// <summary>
        /// Filled only by GetAbsAppsToApprove.
        /// </summary>
        public bool HolidayBan { get; set; }
        /// <summary>
        /// Filled only by GetAbsAppsToApprove, from the application's history descriptions.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Used by the object initializers in the static list methods, which set only the fields
        /// they need.
        /// </summary>
        public AbsenceApplicationView()
        {
        }

        /// <summary>
        /// Builds a row for an application that is not yet saved. The detail's period, week mask,
        /// duration, factor and holiday/leisure flags are passed to GetTempAbsAppBookings, and the
        /// rows it returns become the requested days and the duration totals.
        /// </summary>
        public AbsenceApplicationView
        (
            TIMECARDEntities timecardDB,
            AbsenceApplicationDetailsView absenceDetails
        )
        {
            // fullday is a float because duration state 2 adds fractions of a day. Seconds are
            // kept separately and only enter the text, not Value.
            float fullday = 0.0f;
            float halfday = 0.0f;
            int sec = 0;

            // Find returns null for an unknown id, and the dereference below would then throw, so
            // both ids must exist.
            tblABSENCE angab = timecardDB.tblABSENCE.Find(new Object[1]
            {
        absenceDetails.AbsenceId
            });

            // The person row supplies the name parts for both PersonName and PersonNameSort.
            tblPERSON tblPerson = timecardDB.tblPERSON.Find(new Object[1]
            {
        absenceDetails.PersonId
            });

            AbsenceName = angab.Name;
            // A name prefix is only inserted between first name and surname when present; Trim
            // removes the space left by an empty title.
            if (string.IsNullOrEmpty(tblPerson.NamePrefix))
                PersonName = (tblPerson.Title + " " + tblPerson.Firstname + " " + tblPerson.Surname).Trim();
            else
                PersonName = (tblPerson.Title + " " + tblPerson.Firstname + " " + tblPerson.NamePrefix + " " + tblPerson.Surname).Trim();
            // The sort key starts with the surname so lists order by family name.
            PersonNameSort = (tblPerson.Surname + " " + tblPerson.Firstname + " " + tblPerson.Title).Trim();
            List<DayWithInfo> dayWithInfoList = new List<DayWithInfo>();
            // Each returned row becomes one requested day in the absence's colour, whatever its
            // duration state; only the state decides what it adds to the totals.
            foreach (uspGenerateAbsAppBookings_Result tempBooking in tblABSAPP.GetTempAbsAppBookings(timecardDB, absenceDetails.PersonId, absenceDetails.AbsenceId, absenceDetails.From, absenceDetails.To, absenceDetails.GetWeekMask(), absenceDetails.GetDurationInSec(), absenceDetails.Factor, absenceDetails.OnHolidays, absenceDetails.OnLeisureTime))
            {
                // Every day uses the absence's RGB, so all days of one application share a colour.
                DayWithInfo dayWithInfo = new DayWithInfo()
                {
                    RGB = new int?(angab.RGB),
                    BookingTime = tempBooking.BookingTime,
                    IsRequested = true
                };
                dayWithInfoList.Add(dayWithInfo);
                // The same nullable state is read again before each comparison; a null state
                // matches none of the four cases and adds nothing.
                int? eduratstate = tempBooking.eDurationState;
                // The duration states are checked from 4 down to 1; state 4 counts a whole day, 3
                // a half day, 2 a percentage of a day, 1 a number of seconds, and other states add
                // nothing.
                if (eduratstate.GetValueOrDefault() == 4 && eduratstate != null)
                {
                    ++fullday;
                }
                else
                {
                    eduratstate = tempBooking.eDurationState;
                    if (eduratstate.GetValueOrDefault() == 3 && eduratstate != null)
                        ++halfday;
                    else
                    {
                        eduratstate = tempBooking.eDurationState;
                        if (eduratstate.GetValueOrDefault() == 2 && eduratstate != null)
                        {
                            // Duration is read as a percentage here, so 50 adds half a day; a null
                            // Duration with state 2 throws.
                            fullday += 0.01f * (float)tempBooking.Duration.Value;
                        }
                        else
                        {
                            eduratstate = tempBooking.eDurationState;
                            if (eduratstate.GetValueOrDefault() == 1 && eduratstate != null)
                            {
                                // Unlike state 2, a null Duration with state 1 is skipped rather
                                // than throwing.
                                int? duration = tempBooking.Duration;
                                if (duration.HasValue)
                                    sec += duration.Value;
                            }
                        }
                    }
                }

            }
            // The day list is complete before the totals are turned into text.
            TempAbsAppBookings = dayWithInfoList;
            string calcTime = "";
            // The text lists whole days, half days and hours in that order, joined by commas, e.g.
            // "2 Days, 1 x HalfDay, 01:30 h".
            if ((double)fullday > 0.0)
                calcTime = fullday.ToString() + (fullday == 1.0 ? " " + GeneralText.Day : " " + GeneralText.Days);
            // A half-day count of 1 gives "1 x HalfDay", appended after a comma when days were
            // already written.
            if ((double)halfday > 0.0)
            {
                if (calcTime.Length > 0)
                    calcTime += ", ";
                calcTime = calcTime + halfday.ToString() + " x " + AbsenceApplicationText.HalfDay;
            }
            if (sec > 0)
            {
                if (calcTime.Length > 0)
                    calcTime += ", ";
                // TotalHours is printed with Minutes, so 26 hours of seconds show as 26:00.
                TimeSpan timeSpan = TimeSpan.FromSeconds((double)sec);
                calcTime = calcTime + string.Format("{0:D2}:{1:D2}", (int)timeSpan.TotalHours, timeSpan.Minutes) + " h";
            }
            // Without any counted booking the text falls back to zero days rather than an empty
            // string.
            if (string.IsNullOrEmpty(calcTime))
                calcTime = "0 " + GeneralText.Days;
            // Value counts half days as one half each and ignores the seconds, e.g. 2 full days
            // and 3 half days give 3.5.
            Value = fullday + halfday / 2f;
            // CalcTime and Value come from the same loop, so they always describe the same
            // bookings.
            CalcTime = calcTime;
        }

        /// <summary>
        /// Type number 1 is a request, 2 a change request and 3 a cancel request; any other value
        /// yields the unknown text.
        /// </summary>
        public static string GetTypAsString(int detailsTyp)
        {
            switch (detailsTyp)
            {
                case 1:
                    return AbsenceApplicationText.Request;
                case 2:
                    return AbsenceApplicationText.ChangeRequestTpye;
                case 3:
                    return AbsenceApplicationText.CancelRequestType;
                default:
                    return AbsenceApplicationText.unknown;
            }
        }

        /// <summary>
        /// True only for action value 2.
        /// </summary>
        public static bool IsChangeApplication(int absAppAction)
        {
            return absAppAction == 2;
        }

        /// <summary>
        /// Returns the row for one application from the last-history view, or null when the id does
        /// not match. SingleOrDefault throws if the joins yield more than one row.
        /// </summary>
        public static AbsenceApplicationView GetAbsAppsById(
          TIMECARDEntities entity,
          int id)
        {
            // The ToList ends the database query before the second Select, because GetCalcTimeText
            // and GetCalcTime take the context and run outside the translated query. Both are
            // called with false here, where the list methods pass true.
            return (from person in entity.tblPERSON
                    join application in entity.viewABSAPP_LAST_HISTORY on person.Id equals application.refPerson
                    where application.Id == id
                    join abs in entity.tblABSENCE on application.refAbsence equals abs.Id
                    select new
                    {
                        PersonId = person.Id,
                        AppId = application.Id,
                        AppType = application.eActionType,
                        PersonNo = person.Id,
                        PersonName = person.Firstname + " " + person.Surname,
                        AbsenceName = abs.Name,
                        Begin = application.Begin,
                        End = application.End,
                        Status = application.eActionType
                    }).ToList().Select(r => new AbsenceApplicationView()
                    {
                        From = r.Begin,
                        PersonId = r.PersonId,
                        AppId = r.AppId,
                        CalcTime = AbsenceApplicationView.GetCalcTimeText(entity, r.AppId, false),
                        Value = AbsenceApplicationView.GetCalcTime(entity, r.AppId, false),
                        PersonName = r.PersonName,
                        AbsenceName = r.AbsenceName,
                        Period = r.Begin.ToString("dd.MM.yyyy") + " - " + r.End.ToString("dd.MM.yyyy"),
                        Status = r.Status.ToString(),
                        AppState = r.Status
                    }).SingleOrDefault<AbsenceApplicationView>();
        }

        /// <summary>
        /// The applicant rules are loaded once into a list, and the Any is then run against the
        /// query that GetAppsAppForCancelationInternal returns.
        /// </summary>
        public static bool IsEntitledForAbsAppCancelation(
          TIMECARDEntities entity,
          int supervisorId,
          DateTime? closeDay,
          int absappId)
        {
            // Entitlement means the id is among the applications the supervisor may cancel for the
            // given close day.
            return AbsenceApplicationView.GetAppsAppForCancelationInternal(entity, supervisorId, AbsenceApplicationView.GetSupervisorAndApplicantsForAbsApplication(entity, supervisorId).ToList<fctgetAllApplicantsForSupervisor_Result>(), closeDay).Any<ApplicationDataBaseCancelation>((Expression<Func<ApplicationDataBaseCancelation, bool>>)(a => a.Application.Id == absappId));
        }

        /// <summary>
        /// Same selection as the cancellation entitlement check, projected to ApplicationModel
        /// inside the query; AbsenceId is not set in this projection.
        /// </summary>
        public static IQueryable<ApplicationModel> GetApplicationModelForCancelationInternal(
          TIMECARDEntities entity,
          int supervisorId,
          List<fctgetAllApplicantsForSupervisor_Result> resultApplicants,
          DateTime? closeDay)
        {
            // A null queue becomes 0, so an application without a queue is treated as queue 0.
            return AbsenceApplicationView.GetAppsAppForCancelationInternal(entity, supervisorId, resultApplicants, closeDay).Select<ApplicationDataBaseCancelation, ApplicationModel>((Expression<Func<ApplicationDataBaseCancelation, ApplicationModel>>)(absapp => new ApplicationModel()
            {
                PersonNo = absapp.Person.Id,
                DetailsId = absapp.Application.DetailsId,
                AppId = absapp.Application.Id,
                PersonName = absapp.Person.Firstname + " " + absapp.Person.Surname,
                PersonNameSort = absapp.Person.Surname + " " + absapp.Person.Firstname,
                AbsenceName = absapp.Absence.Name,
                Begin = absapp.Application.Begin,
                End = absapp.Application.End,
                Type = absapp.Application.eType,
                QueueNo = (int)(absapp.Application.Queue ?? (byte)0),
                HistoryTyp = absapp.Application.eActionType,
                Finished = absapp.Application.Finished
            }));
        }

        /// <summary>
        /// Same pattern as the cancellation check, but using the modification selection.
        /// </summary>
        public static bool IsEntitledForAbsAppModification(
          TIMECARDEntities entity,
          int supervisorId,
          DateTime? closeDay,
          int absappId)
        {
            // Entitlement means the id is among the applications the supervisor may modify for the
            // given close day.
            return AbsenceApplicationView.GetAppsAppForModificationInternal(entity, supervisorId, AbsenceApplicationView.GetSupervisorAndApplicantsForAbsApplication(entity, supervisorId).ToList<fctgetAllApplicantsForSupervisor_Result>(), closeDay).Any<ApplicationDataBaseModification>((Expression<Func<ApplicationDataBaseModification, bool>>)(a => a.Application.Id == absappId));
        }

        /// <summary>
        /// Projection of the modification selection; unlike the cancellation and change projections
        /// it also carries Duration.
        /// </summary>
        public static IQueryable<ApplicationModel> GetApplicationModelForModificationInternal(
          TIMECARDEntities entity,
          int supervisorId,
          List<fctgetAllApplicantsForSupervisor_Result> resultApplicants,
          DateTime? closeDay)
        {
            // AbsenceId comes from the joined absence row here, whereas the change projection
            // reads refAbsence from the application.
            return AbsenceApplicationView.GetAppsAppForModificationInternal(entity, supervisorId, resultApplicants, closeDay).Select<ApplicationDataBaseModification, ApplicationModel>((Expression<Func<ApplicationDataBaseModification, ApplicationModel>>)(absapp => new ApplicationModel()
            {
                PersonNo = absapp.Person.Id,
                DetailsId = absapp.Application.DetailsId,
                AppId = absapp.Application.Id,
                PersonName = absapp.Person.Firstname + " " + absapp.Person.Surname,
                PersonNameSort = absapp.Person.Surname + " " + absapp.Person.Firstname,
                AbsenceId = absapp.Absence.Id,
                AbsenceName = absapp.Absence.Name,
                Begin = absapp.Application.Begin,
                End = absapp.Application.End,
                Type = absapp.Application.eType,
                QueueNo = (int)(absapp.Application.Queue ?? (byte)0),
                HistoryTyp = absapp.Application.eActionType,
                Finished = absapp.Application.Finished,
                Duration = absapp.Application.Duration
            }));
        }

        /// <summary>
        /// Lists applications from the view of created and edited items for which userId is the
        /// applicant or a supervisor of the applicant.
        /// </summary>
        public static List<AbsenceApplicationView> GetAbsAppsForModification(
          TIMECARDEntities entity,
          int userId)
        {
            // No filter is applied in the query, so every joined row of the view is loaded and the
            // permission check below runs in memory, one call per row.
            var source = from person in entity.tblPERSON
                         join application in entity.viewABSAPP_ALL_WITH_NF_CREATED_EDITED on person.Id equals application.refPerson
                         join abs in entity.tblABSENCE on application.refAbsence equals abs.Id
                         select new
                         {
                             PersonId = person.Id,
                             DetailsId = application.DetailsId,
                             AppId = application.Id,
                             PersonName = person.Firstname + " " + person.Surname,
                             PersonNameSort = person.Surname + " " + person.Firstname,
                             AbsenceId = abs.Id,
                             AbsenceName = abs.Name,
                             Begin = application.Begin,
                             End = application.End,
                             ActionTyp = application.eActionType,
                             Duration = application.Duration,
                             Typ = application.eType
                         };
            List<AbsenceApplicationView> absenceApplicationViewList = new List<AbsenceApplicationView>();
            // Each kept row triggers further database calls for its days, duration text and
            // duration value.
            foreach (var p in source.ToList())
            {
                // A new list is passed to IsSupervisorOf for every row, so nothing it collects
                // carries over between rows.
                List<byte> applicationToBeCanceledChanged = new List<byte>();
                bool isSupervisor;
                // An application is listed if the user supervises the applicant or is the
                // applicant.
                if (DbHelper.IsSupervisorOf(entity, p.PersonId, userId, applicationToBeCanceledChanged, out isSupervisor) || userId == p.PersonId)
                {
                    AbsenceApplicationView absenceApplicationView1 = new AbsenceApplicationView();
                    // The day list comes from the stored application, unlike the constructor,
                    // which computes temporary bookings.
                    absenceApplicationView1.TempAbsAppBookings = AbsenceApplicationView.GetAbsAppDays(entity, p.AppId);
                    absenceApplicationView1.AbsenceId = p.AbsenceId;
                    absenceApplicationView1.From = p.Begin;
                    absenceApplicationView1.To = p.End;
                    absenceApplicationView1.PersonId = p.PersonId;
                    absenceApplicationView1.DetailsId = p.DetailsId;
                    absenceApplicationView1.AppId = p.AppId;
                    absenceApplicationView1.CalcTime = AbsenceApplicationView.GetCalcTimeText(entity, p.AppId, true);
                    absenceApplicationView1.Value = AbsenceApplicationView.GetCalcTime(entity, p.AppId, true);
                    absenceApplicationView1.PersonName = p.PersonName;
                    absenceApplicationView1.PersonNameSort = p.PersonNameSort;
                    absenceApplicationView1.AbsenceName = p.AbsenceName;
                    // The period is always printed as a range here, even when Begin equals End.
                    absenceApplicationView1.Period = p.Begin.ToString("dd.MM.yyyy") + " - " + p.End.ToString("dd.MM.yyyy");
                    absenceApplicationView1.Typ = AbsenceApplicationView.GetTypAsString(p.Typ);
                    absenceApplicationViewList.Add(absenceApplicationView1);
                }
            }
            return absenceApplicationViewList;
        }

        /// <summary>
        /// Same pattern as the cancellation check, but using the change selection.
        /// </summary>
        public static bool IsEntitledForAbsAppChange(
          TIMECARDEntities entity,
          int supervisorId,
          DateTime? closeDay,
          int absappId)
        {
            // Entitlement means the id is among the applications the supervisor may change for the
            // given close day.
            return AbsenceApplicationView.GetAppsAppForChangeInternal(entity, supervisorId, AbsenceApplicationView.GetSupervisorAndApplicantsForAbsApplication(entity, supervisorId).ToList<fctgetAllApplicantsForSupervisor_Result>(), closeDay).Any<ApplicationDataBaseChange>((Expression<Func<ApplicationDataBaseChange, bool>>)(a => a.Application.Id == absappId));
        }

        /// <summary>
        /// Projection of the change selection, with AbsenceId taken from the application's
        /// refAbsence.
        /// </summary>
        public static IQueryable<ApplicationModel> GetApplicationModelForChangeInternal(
          TIMECARDEntities entity,
          int supervisorId,
          List<fctgetAllApplicantsForSupervisor_Result> resultApplicants,
          DateTime? closeDay)
        {
            // A null queue becomes 0 here as well.
            return AbsenceApplicationView.GetAppsAppForChangeInternal(entity, supervisorId, resultApplicants, closeDay).Select<ApplicationDataBaseChange, ApplicationModel>((Expression<Func<ApplicationDataBaseChange, ApplicationModel>>)(absapp => new ApplicationModel()
            {
                AbsenceId = absapp.Application.refAbsence,
                PersonNo = absapp.Person.Id,
                DetailsId = absapp.Application.DetailsId,
                AppId = absapp.Application.Id,
                PersonName = absapp.Person.Firstname + " " + absapp.Person.Surname,
                PersonNameSort = absapp.Person.Surname + " " + absapp.Person.Firstname,
                AbsenceName = absapp.Absence.Name,
                Begin = absapp.Application.Begin,
                End = absapp.Application.End,
                Type = absapp.Application.eType,
                QueueNo = (int)(absapp.Application.Queue ?? (byte)0),
                HistoryTyp = absapp.Application.eActionType,
                Finished = absapp.Application.Finished
            }));
        }

        /// <summary>
        /// Builds the approval list for a supervisor. Every unfinished application is loaded, rows
        /// are filtered in memory by the supervisor's absence rules, and each kept row gets its
        /// days, holiday ban, history comment and status.
        /// </summary>
        public static List<AbsenceApplicationView> GetAbsAppsToApprove(
          TIMECARDEntities entity,
          int supervisorId,
          bool isSuperAdmin,
          List<int> persons)
        {
            // The projection keeps week mask, duration, factor and calculation flags, although the
            // view built below does not use them.
            var source = entity.viewABSAPP_ALL_WITH_NOT_FINISHED.Select(abs => new
            {
                DetailsId = abs.DetailsId,
                AppId = abs.Id,
                PersonId = abs.PersonId,
                PersonName = (abs.Firstname + " " + abs.Surname),
                PersonNameSort = (abs.Surname + " " + abs.Firstname),
                AbsenceName = abs.Name,
                Begin = abs.Begin,
                End = abs.End,
                HistoryTyp = abs.eActionType,
                Typ = abs.eType,
                Queue = abs.Queue,
                WeekMask = abs.WeekDayMask,
                Duration = abs.Duration,
                Factor = abs.Factor,
                OnHolidays = abs.CalcOnHolidays,
                OnLeisureTime = abs.CalcOnLeisureTime,
                Finished = abs.Finished
            });
            List<AbsenceApplicationView> absenceApplicationViewList = new List<AbsenceApplicationView>();
            // The supervisor's rules are loaded once and filtered per row in memory, avoiding
            // another database call per application.
            List<fctgetAllApplicantsForSupervisor_Result> list = AbsenceApplicationView.GetSupervisorAndApplicantsForAbsApplication(entity, supervisorId).ToList<fctgetAllApplicantsForSupervisor_Result>();
            foreach (var r in source.ToList())
            {
                // A super admin sees only the given persons; everyone else sees every application
                // subject to the supervisor check below.
                if (!isSuperAdmin || persons.Contains(r.PersonId))
                {
                    bool flag = true;
                    // Only the rules that name this row's applicant are kept.
                    List<fctgetAllApplicantsForSupervisor_Result> source2 = list.Where<fctgetAllApplicantsForSupervisor_Result>(a => a.refPerson == r.PersonId).ToList<fctgetAllApplicantsForSupervisor_Result>();
                    // A rule with global validation lets the supervisor act regardless of which
                    // queue the application is in.
                    flag = source2.Any<fctgetAllApplicantsForSupervisor_Result>(s => s.globalValidation.GetValueOrDefault());
                    // Without a super admin flag the supervisor must hold at least one rule for
                    // the applicant, otherwise the row is skipped.
                    bool state = isSuperAdmin || source2.Count<fctgetAllApplicantsForSupervisor_Result>() > 0;
                    if (state)
                    {
                        // The queue is a byte, so it is never -1; the status call below depends on
                        // that.
                        byte queueAbsApp = r.Queue.GetValueOrDefault();
                        // Otherwise one of the supervisor's rules must match the application's
                        // queue number, a null queue counting as 0.
                        if (isSuperAdmin | flag || source2.Any<fctgetAllApplicantsForSupervisor_Result>(s => s.queueNo == queueAbsApp))
                        {
                            // For each kept application the code below runs several further
                            // queries: days, holiday bookings, history count, history rows and the
                            // duration text.
                            List<DayWithInfo> absAppDays = AbsenceApplicationView.GetAbsAppDays(entity, r.AppId).ToList();
                            DateTime t1 = r.Begin.Date;
                            // The upper bound is the day after End so bookings on the last day up
                            // to midnight are included.
                            DateTime t2 = r.End.Date.AddDays(1.0);
                            // Any booking of type 32 for the person within the period sets
                            // HolidayBan.
                            bool holidayBan = entity.tblBOOKING.Where(t =>
                                t.BookingTime >= t1 &&
                                t.BookingTime < t2 &&
                                t.refPerson == r.PersonId &&
                                t.eType == 32)
                                .Any<tblBOOKING>();
                            // The comment stays empty when there is no history or no entry has a
                            // description.
                            string comment = string.Empty;
                            // The count decides whether authors are added: with a single history
                            // entry the description is shown without a name.
                            int ccc = entity.tblABSAPP_HISTORY.Where(t => t.refAbsApp == r.AppId).Count();
                            if (ccc > 0)
                            {
                                // History entries are read in id order so the comment lists
                                // descriptions as they were added, separated by "; ".
                                foreach (tblABSAPP_HISTORY tblabsappHistory1 in entity.tblABSAPP_HISTORY.Where<tblABSAPP_HISTORY>((Expression<Func<tblABSAPP_HISTORY, bool>>)(t => t.refAbsApp == r.AppId)).OrderBy<tblABSAPP_HISTORY, int>((Expression<Func<tblABSAPP_HISTORY, int>>)(t => t.Id)))
                                {
                                    // Entries without a description add nothing, not even an
                                    // author.
                                    tblABSAPP_HISTORY tblabsappHistory = tblabsappHistory1;
                                    if (!string.IsNullOrEmpty(tblabsappHistory.Description))
                                    {
                                        if (comment.Length > 0)
                                            comment += "; ";
                                        comment += tblabsappHistory.Description;
                                        // Example: with two history entries, "ok" by a titled
                                        // person becomes "ok (Title First Last)"; with only one
                                        // entry the text is just "ok".
                                        if (ccc > 1)
                                        {
                                            // The author comes from the history row's person
                                            // navigation; when it is null a fixed fallback text is
                                            // appended instead of the name.
                                            tblPERSON tblPerson = tblabsappHistory.tblPERSON;
                                            if (tblPerson != null)
                                            {
                                                comment += " (";
                                                // The title and its trailing space are written only
                                                // when a title exists.
                                                if (!string.IsNullOrEmpty(tblPerson.Title))
                                                    comment = comment + tblPerson.Title + " ";
                                                comment = comment + tblPerson.Firstname + " " + tblPerson.Surname + ")";
                                            }
                                            else
                                                comment += "(unbekannte Person)";
                                        }
                                    }
                                }
                            }
                            // For the status, -1 is passed as the supervisor's queue when no rule
                            // matches the application's queue, so ReadyToApprove needs a matching
                            // rule. Example: queue 1 with a rule for queue 1 gives ReadyToApprove;
                            // global validation alone gives the second progress text.
                            AbsenceApplicationView absenceApplicationView = new AbsenceApplicationView()
                            {
                                From = r.Begin,
                                AbsenceName = r.AbsenceName,
                                AppId = r.AppId,
                                AppTyp = r.Typ,
                                CalcTime = AbsenceApplicationView.GetCalcTimeText(entity, r.AppId, true),
                                DetailsId = r.DetailsId,
                                PersonId = r.PersonId,
                                PersonName = r.PersonName,
                                PersonNameSort = r.PersonNameSort,
                                Period = r.Begin == r.End ? r.Begin.ToString("dd.MM.yyyy") : r.Begin.ToString("dd.MM.yyyy") + " - " + r.End.ToString("dd.MM.yyyy"),
                                Status = AbsenceApplicationView.GetStatusAsStringOLD(queueAbsApp, !source2.Any(s => s.queueNo == queueAbsApp) ? -1 : (int)queueAbsApp, r.HistoryTyp, r.Finished, state),
                                AppState = r.HistoryTyp,
                                TempAbsAppBookings = absAppDays,
                                Typ = AbsenceApplicationView.GetTypAsString(r.Typ),
                                Queue = r.Queue.GetValueOrDefault(),
                                HolidayBan = holidayBan,
                                Comment = comment,
                                To = r.End
                            };
                            // Each kept application adds exactly one row, in the order the view
                            // returned them.
                            AbsenceApplicationView applicationView = absenceApplicationView;

                            absenceApplicationViewList.Add(applicationView);
                        }
                    }
                }
            }
            return absenceApplicationViewList;
        }

        /// <summary>
        /// Queues 0 to 2 map to the three supervisor progress texts; other queues start with an
        /// empty text.
        /// </summary>
        public static string GetStatusAsStringOLD(
          int queueNoFromAbsAppDetails,
          int queueNoFromSupervisor,
          int historyTyp,
          bool finished,
          bool isSupervisor)
        {
            // Queues above 2 keep the empty text unless one of the overrides below applies.
            string str = string.Empty;
            switch (queueNoFromAbsAppDetails)
            {
                case 0:
                    str = AbsenceApplicationText.ProgressSupervisor1;
                    break;
                case 1:
                    str = AbsenceApplicationText.ProgressSupervisor2;
                    break;
                case 2:
                    str = AbsenceApplicationText.ProgressSupervisor3;
                    break;
            }
            // Both sides of the single & are always evaluated; the result is the same as with &&.
            // Example: queue 1 from both sides with isSupervisor true gives ReadyToApprove.
            if (queueNoFromSupervisor == queueNoFromAbsAppDetails & isSupervisor)
                str = AbsenceApplicationText.ReadyToApprove;
            // A finished application overrides the progress text: history type 3 is rejected, 4
            // approved, and any other type keeps the text with a wrong state note.
            if (finished)
            {
                switch (historyTyp)
                {
                    case 3:
                        str = AbsenceApplicationText.rejected;
                        break;
                    case 4:
                        str = AbsenceApplicationText.approved;
                        break;
                    default:
                        str = str + " (" + AbsenceApplicationText.WrongState + ")";
                        break;
                }
            }
            return str;
        }

        public static string GetStatusAsString(
          int queueNoFromAbsAppDetails,
          List<int?> allSuperiorQueues,
          int historyTyp,
          bool finished,
          bool isSupervisor)
        {
            // Same mapping as GetStatusAsStringOLD, but the supervisor's queues arrive as a list
            // instead of one number.
            string str = string.Empty;
            switch (queueNoFromAbsAppDetails)
            {
                case 0:
                    str = AbsenceApplicationText.ProgressSupervisor1;
                    break;
                case 1:
                    str = AbsenceApplicationText.ProgressSupervisor2;
                    break;
                case 2:
                    str = AbsenceApplicationText.ProgressSupervisor3;
                    break;
            }
            // ReadyToApprove needs both the supervisor flag and a supervisor rule whose queue
            // equals the application's queue.
            if (isSupervisor && allSuperiorQueues.Contains(new int?(queueNoFromAbsAppDetails)))
                str = AbsenceApplicationText.ReadyToApprove;
            // Example: a finished application with history type 4 shows approved whatever the
            // queue, while type 2 gives the prior text followed by the WrongState note in
            // brackets.
            if (finished)
            {
                switch (historyTyp)
                {
                    case 3:
                        str = AbsenceApplicationText.rejected;
                        break;
                    case 4:
                        str = AbsenceApplicationText.approved;
                        break;
                    default:
                        str = str + " (" + AbsenceApplicationText.WrongState + ")";
                        break;
                }
            }
            return str;
        }

        /// <summary>
        /// Lists correction applications for supervisorId. The list combines the caller's own
        /// corrections, those of explicitly given persons and those of supervised applicants, then
        /// removes duplicates and filters by persons.
        /// </summary>
        public static List<AbsenceApplicationView> GetCorrApplicationToDisplay(
          TIMECARDEntities timecardDB,
          int supervisorId,
          List<int> persons,
          bool onlyForSelf = false,
          DateTime? dayStart = null)
        {
            // The applicant list is serialized only when debug logging is on, so the JSON cost is
            // paid only then.
            global::Common.Logging.ILog log = global::Common.Logging.LogManager.GetLogger("AbsenceApplicationView");
            List<ApplicationModel> source1 = new List<ApplicationModel>();

            // Loaded once into memory for the per-row status; the join further down calls the
            // database function again so that it can run inside the query.
            var resultApplicants = GetSupervisorAndApplicantsForCorrApplication(timecardDB, supervisorId).ToList();
            if (log.IsDebugEnabled)
            {
                log.Debug("resultApplicants: " + JsonConvert.SerializeObject(resultApplicants));
            }

            // This query is built but not yet run; each AddRange below executes it with its own
            // extra filter.
            var source2 = timecardDB.viewCORRAPP_LAST_HISTORY.Join(timecardDB.tblPERSON, corr => corr.refPerson, person => person.Id, (corr, person) => new { corr, person })
                .Where(joined => dayStart == null || joined.corr.BalanceDate >= dayStart)
                .Select(r => new ApplicationModel()
                {
                    AppId = -r.corr.Id,
                    AppType = r.corr.eActionType ?? 0,
                    AbsenceName = String.Empty,
                    Begin = r.corr.BalanceDate,
                    PersonNo = r.corr.refPerson,
                    PersonName = r.person.Firstname + " " + r.person.Surname,
                    PersonNameSort = r.person.Surname + " " + r.person.Firstname,
                    Type = r.corr.eCorrType,
                    QueueNo = r.corr.Queue,
                    HistoryTyp = 0,
                    Finished = r.corr.Finished
                });
            // Starts as the unfiltered query and is narrowed below only for supervisors other than
            // person 1.
            IQueryable<ApplicationModel> correctionsJoinedWithHistory = source2;

            // For any supervisor other than person 1 the full list is narrowed to the applicants
            // the supervisor function returns; for person 1 every correction from the date filter
            // remains.
            if (supervisorId != 1)
            {
                // The join yields one row per matching rule, so a person with several correction
                // rules appears several times until the Distinct below.
                correctionsJoinedWithHistory = source2.Join(GetSupervisorAndApplicantsForCorrApplication(timecardDB, supervisorId).Select(sup => sup), app => (int?)app.PersonNo, sup => sup.refPerson, (app, sup) => app);
            }

            // Explicitly chosen persons are only added when more than one is given and the caller
            // does not want only its own corrections.
            if (!onlyForSelf && persons != null && persons.Count() > 1)
            {
                // Example: with persons [5] and onlyForSelf false this branch adds nothing, and
                // person 5's rows can still come from the caller's own or supervised corrections
                // through the final filter.
                source1.AddRange(source2.Where(a => persons.Contains(a.PersonNo)).ToList());
            }

            // The caller's own corrections are always added, also when onlyForSelf is set.
            source1.AddRange(source2.Where(a => a.PersonNo == supervisorId).ToList());
            // With onlyForSelf set, supervised applicants' corrections are left out entirely.
            if (!onlyForSelf)
            {
                source1.AddRange(correctionsJoinedWithHistory.ToList());
            }
            // Rows are built in the order the de-duplicated models come back.
            List<AbsenceApplicationView> absenceApplicationViewList = new List<AbsenceApplicationView>();
            // The three sources overlap, so duplicates are removed with ComparerApplicationModel
            // before building views.
            foreach (ApplicationModel applicationModel in source1.Distinct<ApplicationModel>((IEqualityComparer<ApplicationModel>)new ComparerApplicationModel()))
            {
                // An empty or null persons list means no restriction; otherwise only listed
                // persons are kept, even among the caller's own and supervised corrections.
                if (persons == null || persons.Count<int>() == 0 || persons.Contains(applicationModel.PersonNo))
                {
                    // Correction rows have an empty absence name and a one-day period, and
                    // AppState repeats AppTyp.
                    AbsenceApplicationView absenceApplicationView1 = new AbsenceApplicationView()
                    {
                        From = applicationModel.Begin,
                        PersonId = applicationModel.PersonNo,
                        AppId = applicationModel.AppId,
                        Typ = CorrectionApplicationText.CorrApp,
                        AppTyp = applicationModel.AppType,
                        PersonName = applicationModel.PersonName,
                        PersonNameSort = applicationModel.PersonNameSort,
                        AbsenceName = applicationModel.AbsenceName,
                        Period = applicationModel.Begin.ToString("dd.MM.yyyy"),
                        Queue = applicationModel.QueueNo,
                        AppState = applicationModel.AppType,
                        IsCangable = applicationModel.isChangable
                    };

                    // Uses the in-memory applicant list loaded at the start, so no query is run
                    // per row here.
                    IEnumerable<fctgetAllApplicantsForSupervisor_Result> list = ((IEnumerable<fctgetAllApplicantsForSupervisor_Result>)resultApplicants).Where<fctgetAllApplicantsForSupervisor_Result>(a => a.refPerson == applicationModel.PersonNo);

                    // The caller counts as supervisor for this row only when the supervisor
                    // function returned at least one rule for the person; ReadyToApprove then
                    // needs one of those rules to share the correction's queue.
                    absenceApplicationView1.Status =
                        GetStatusAsString(applicationModel.QueueNo,
                        list.Select<fctgetAllApplicantsForSupervisor_Result, int?>(a => a.queueNo).ToList<int?>(),
                        applicationModel.AppType,
                        applicationModel.Finished,
                        list.Count<fctgetAllApplicantsForSupervisor_Result>() > 0);

                    absenceApplicationViewList.Add(absenceApplicationView1);
                }
            }
            return absenceApplicationViewList;
        }

        /// <summary>
        /// Bookings count only when their temp flag equals countOnlyTempBookings; type 4 counts a
        /// day, 3 a half day, 1 a day with an hour duration.
        /// </summary>
        public static string GetCalcTimeText2(List<ApplicationBookingModel> bookings, bool countOnlyTempBookings)
        {
            // days is a float only so it can be printed and added to halfDays; it is incremented
            // only by whole steps.
            float days = 0.0f;
            int halfDays = 0;
            int hourDuration = 0;
            bool isHourBooking = false;
            string startTime = string.Empty;
            // The start time is taken from every booking in the loop, counted or not.
            foreach (ApplicationBookingModel booking in bookings)
            {
                if (countOnlyTempBookings == booking.temp)
                {
                    bool isHalfDay = booking.typ == 3;
                    // isHourBooking holds the type of the last matching booking only, so the hour
                    // format below is used only if that booking was of type 1.
                    isHourBooking = booking.typ == 1;
                    if (booking.typ == 4)
                        ++days;
                    else if (isHalfDay)
                        ++halfDays;
                    else if (isHourBooking)
                    {
                        // Only the last type 1 duration is kept, so the text assumes all hour
                        // bookings share one duration, e.g. 3 x 02:30 Std.
                        hourDuration = booking.duration;
                        ++days;
                    }
                }
                // The start time is taken from every booking, counted or not, and the last one
                // with a value wins.
                if (booking.starttime.HasValue)
                    startTime = booking.starttime.Value.ToString("hh\\:mm");
            }
            string text = string.Empty;
            // Example: two matching type 4 bookings give "2 Days", but if the last matching
            // booking was type 1 with 9000 seconds, the same count prints "2 x 02:30 Std.".
            if (days > 0)
            {
                if (isHourBooking)
                {
                    TimeSpan timeSpan = TimeSpan.FromSeconds(hourDuration);
                    // TotalHours is used so durations of a day or more still print their full
                    // hours.
                    text = days.ToString() + " x " + string.Format("{0:D2}:{1:D2}", (int)timeSpan.TotalHours, timeSpan.Minutes) + " Std.";
                }
                else
                    text = days.ToString() + (days == 1 ? " " + GeneralText.Day : " " + GeneralText.Days);
            }
            // Half days follow the days part after a comma, or stand alone when no day was
            // counted.
            if (halfDays > 0)
            {
                if (text.Length > 0)
                    text += ", ";
                text = text + halfDays.ToString() + " x " + AbsenceApplicationText.HalfDay;
            }
            // With no counted bookings the text is zero days, still followed by a start time if
            // one was found.
            if (days + halfDays == 0)
                text = "0 " + GeneralText.Days;
            // Example: with no counted booking and a start time of 08:00 the result is "0 Days ab
            // 08:00h".
            if (!string.IsNullOrEmpty(startTime))
                text = text + " ab " + startTime + "h";
            return text;
        }

        /// <summary>
        /// Numeric partner of GetCalcTimeText2 with the same temp filter and the same type rules,
        /// so both describe the same bookings.
        /// </summary>
        public static float GetCalcTime2(List<ApplicationBookingModel> bookings, bool countOnlyTempBookings)
        {
            // halfDays is an int, and the division by 2f keeps odd counts from being truncated.
            float days = 0.0f;
            int halfDays = 0;
            foreach (ApplicationBookingModel booking in bookings)
            {
                if (countOnlyTempBookings == booking.temp)
                {
                    bool isHalfDay = booking.typ == 3;
                    bool isHourBooking = booking.typ == 1;
                    if (booking.typ == 4)
                        ++days;
                    else if (isHalfDay)
                        ++halfDays;
                    else if (isHourBooking)
                        ++days;
                }
            }
            // Type 1 bookings count as whole days here, and half days as one half, so 2 days and 1
            // half day give 2.5.
            return days + halfDays / 2f;
        }

        /// <summary>
        /// Every booking becomes a day, temp or not; IsRequested marks the temp ones.
        /// </summary>
        public static List<DayWithInfo> GetAbsAppDays2(List<ApplicationBookingModel> pBookings)
        {
            // One entry per booking in list order; an empty input gives an empty list.
            List<DayWithInfo> dayWithInfoList = new List<DayWithInfo>();
            DayWithInfo dayWithInfo = null;
            foreach (ApplicationBookingModel pBooking in pBookings)
            {
                // The booking's own RGB is used, so days of different bookings can differ in
                // colour, unlike the constructor, which uses the absence colour.
                dayWithInfo = new DayWithInfo()
                {
                    RGB = new int?(pBooking.RGB),
                    BookingTime = new DateTime?(pBooking.AbsAppDays),
                    IsRequested = pBooking.temp,
                };
                dayWithInfoList.Add(dayWithInfo);
            }
            return dayWithInfoList;
        }

        public static IQueryable<fctgetAllApplicantsForSupervisor_Result> GetSupervisorAndApplicantsForAbsApplication(
            TIMECARDEntities entity,
            int personIdOfSupervisor)
        {
            // Absence applications use only queues 0 to 2.
            return entity.fctgetAllApplicantsForSupervisor(new int?(personIdOfSupervisor)).Where<fctgetAllApplicantsForSupervisor_Result>((Expression<Func<fctgetAllApplicantsForSupervisor_Result, bool>>)(s => s.queueNo >= 0 && s.queueNo <= 2));
        }

        public static IQueryable<fctgetAllApplicantsForSupervisor_Result> GetSupervisorAndApplicantsForCorrApplication(
          TIMECARDEntities entity,
          int personIdOfSupervisor)
        {
            // Corrections take queues 0 to 2 only from rules of type 2, and queues 3 to 5 from any
            // rule.
            return entity.fctgetAllApplicantsForSupervisor(new int?(personIdOfSupervisor)).Where<fctgetAllApplicantsForSupervisor_Result>((Expression<Func<fctgetAllApplicantsForSupervisor_Result, bool>>)(s => s.ruletype == 2 && s.queueNo >= 0 && s.queueNo <= 2 || s.queueNo >= 3 && s.queueNo <= 5));
        }

        /// <summary>
        /// Both lists come from one call to the database function and use the same queue rules as
        /// the two query methods above.
        /// </summary>
        public static void fctGetAllApplicantsForSupervisor(
          TIMECARDEntities entity,
          int personIdOfSupervisor,
          out List<fctgetAllApplicantsForSupervisor_Result> applicantsForAbsApp,
          out List<fctgetAllApplicantsForSupervisor_Result> applicantsForCorrApp)
        {
            // The database function is called once, and both lists are filtered from the loaded
            // rows in memory.
            List<fctgetAllApplicantsForSupervisor_Result> list = entity.fctgetAllApplicantsForSupervisor(new int?(personIdOfSupervisor)).ToList<fctgetAllApplicantsForSupervisor_Result>();
            applicantsForAbsApp = list.Where<fctgetAllApplicantsForSupervisor_Result>(s => s.queueNo >= 0 && s.queueNo <= 2).ToList<fctgetAllApplicantsForSupervisor_Result>();
            // && binds tighter than ||, so this reads as (type 2 and queue 0 to 2) or queue 3 to
            // 5; a rule with a null queueNo fails every comparison and lands in neither list.
            applicantsForCorrApp = list.Where<fctgetAllApplicantsForSupervisor_Result>(s =>
                (s.ruletype == 2 && s.queueNo >= 0 && s.queueNo <= 2) || (s.queueNo >= 3 && s.queueNo <= 5)).ToList<fctgetAllApplicantsForSupervisor_Result>();
        }
    }
}

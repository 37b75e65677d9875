using System;
using System.Collections.Generic;
using System.Linq;
using Brabenia.TimeCard.EntityFramework;
using TcUICore.Helpers;

namespace Brabenia.TimeCard.WebServer.Models
{
    /// <summary>
    /// The half of AbsenceApplicationView that the application lists call: the bookings of an
    /// application counted and shown (the *2 methods of the other half do the counting), the
    /// applications a supervisor may cancel, modify or change, and the applications to display.
    /// </summary>
    public partial class AbsenceApplicationView
    {
        /// <summary>
        /// The bookings of an absence application: the temporary ones (still to be approved) and
        /// the completed ones, in time order.
        /// </summary>
        public static List<ApplicationBookingModel> GetApplicationBookings(TIMECARDEntities entity, int appId)
        {
            var temporary = entity.viewABSAPP_BOOKING_TEMPORARY.Where(b => b.refAbsApp == appId)
                .Select(b => new { b.BookingTime, b.RGB, b.eDurationState, b.Duration, Temporary = true }).ToList();
            var completed = entity.viewABSAPP_BOOKING_COMPLETED.Where(b => b.refAbsApp == appId)
                .Select(b => new { b.BookingTime, b.RGB, b.eDurationState, b.Duration, Temporary = false }).ToList();

            return temporary.Concat(completed)
                .OrderBy(b => b.BookingTime)
                .Select(b => new ApplicationBookingModel()
                {
                    AbsAppDays = b.BookingTime,
                    RGB = b.RGB,
                    temp = b.Temporary,
                    typ = b.eDurationState,
                    duration = b.Duration,
                    // Only a booking measured in seconds starts at a time of day.
                    starttime = b.eDurationState == (int)BookingDuration.Second ? b.BookingTime.TimeOfDay : (TimeSpan?)null
                }).ToList();
        }

        /// <summary>The duration of an application as text (days, half days, hours).</summary>
        public static string GetCalcTimeText(TIMECARDEntities entity, int appId, bool countOnlyTempBookings)
        {
            return GetCalcTimeText2(GetApplicationBookings(entity, appId), countOnlyTempBookings);
        }

        /// <summary>The duration of an application in days.</summary>
        public static float GetCalcTime(TIMECARDEntities entity, int appId, bool countOnlyTempBookings)
        {
            return GetCalcTime2(GetApplicationBookings(entity, appId), countOnlyTempBookings);
        }

        /// <summary>The days of an application, the requested ones marked.</summary>
        public static List<DayWithInfo> GetAbsAppDays(TIMECARDEntities entity, int appId)
        {
            return GetAbsAppDays2(GetApplicationBookings(entity, appId));
        }

        /// <summary>
        /// The finished, approved absence applications of the supervisor's applicants that begin
        /// after the close day: the ones the supervisor may cancel.
        /// </summary>
        public static IQueryable<ApplicationDataBaseCancelation> GetAppsAppForCancelationInternal(
          TIMECARDEntities entity,
          int supervisorId,
          List<fctgetAllApplicantsForSupervisor_Result> resultApplicants,
          DateTime? closeDay)
        {
            List<int> applicants = ApplicantIds(resultApplicants);
            int approved = (int)AbsAppActionType.Approved;
            int cancelation = (int)AbsAppType.Cancelation;
            return from application in entity.viewABSAPP_LAST_HISTORY
                   join person in entity.tblPERSON on application.refPerson equals person.Id
                   join absence in entity.tblABSENCE on application.refAbsence equals absence.Id
                   where applicants.Contains(application.refPerson)
                         && application.Finished && application.eActionType == approved
                         && application.eType != cancelation
                         && (closeDay == null || application.Begin > closeDay.Value)
                   select new ApplicationDataBaseCancelation() { Application = application, Person = person, Absence = absence };
        }

        /// <summary>
        /// The absence applications of the supervisor's applicants that are still in progress
        /// (created or edited, not finished) and begin after the close day: the ones the
        /// supervisor may modify before deciding on them.
        /// </summary>
        public static IQueryable<ApplicationDataBaseModification> GetAppsAppForModificationInternal(
          TIMECARDEntities entity,
          int supervisorId,
          List<fctgetAllApplicantsForSupervisor_Result> resultApplicants,
          DateTime? closeDay)
        {
            List<int> applicants = ApplicantIds(resultApplicants);
            int created = (int)AbsAppActionType.Created;
            int edited = (int)AbsAppActionType.Edited;
            return from application in entity.viewABSAPP_LAST_HISTORY
                   join person in entity.tblPERSON on application.refPerson equals person.Id
                   join absence in entity.tblABSENCE on application.refAbsence equals absence.Id
                   where applicants.Contains(application.refPerson)
                         && !application.Finished && (application.eActionType == created || application.eActionType == edited)
                         && (closeDay == null || application.Begin > closeDay.Value)
                   select new ApplicationDataBaseModification() { Application = application, Person = person, Absence = absence };
        }

        /// <summary>
        /// The finished, approved new or changed absence applications of the supervisor's
        /// applicants that begin after the close day: the ones a change application may follow.
        /// </summary>
        public static IQueryable<ApplicationDataBaseChange> GetAppsAppForChangeInternal(
          TIMECARDEntities entity,
          int supervisorId,
          List<fctgetAllApplicantsForSupervisor_Result> resultApplicants,
          DateTime? closeDay)
        {
            List<int> applicants = ApplicantIds(resultApplicants);
            int approved = (int)AbsAppActionType.Approved;
            int cancelation = (int)AbsAppType.Cancelation;
            return from application in entity.viewABSAPP_LAST_HISTORY
                   join person in entity.tblPERSON on application.refPerson equals person.Id
                   join absence in entity.tblABSENCE on application.refAbsence equals absence.Id
                   where applicants.Contains(application.refPerson)
                         && application.Finished && application.eActionType == approved
                         && application.eType != cancelation
                         && (closeDay == null || application.Begin > closeDay.Value)
                   select new ApplicationDataBaseChange() { Application = application, Person = person, Absence = absence };
        }

        private static List<int> ApplicantIds(List<fctgetAllApplicantsForSupervisor_Result> resultApplicants)
        {
            return (resultApplicants ?? new List<fctgetAllApplicantsForSupervisor_Result>())
                .Where(a => a.refPerson.HasValue).Select(a => a.refPerson.Value).Distinct().ToList();
        }

        /// <summary>
        /// The absence applications to display for a person, from dayStart on (the application's
        /// last day counts): the person's own ones and, unless onlyForSelf, those of the persons
        /// the person supervises (narrowed to persons when that names more than one), each with
        /// its days, duration and state.
        /// </summary>
        public static List<AbsenceApplicationView> GetAbsAppsToDisplay(
          TIMECARDEntities timecardDB,
          int supervisorId,
          List<int> persons,
          bool onlyForSelf = false,
          DateTime? dayStart = null)
        {
            var resultApplicants = GetSupervisorAndApplicantsForAbsApplication(timecardDB, supervisorId).ToList();

            var source = from application in timecardDB.viewABSAPP_LAST_HISTORY
                         join person in timecardDB.tblPERSON on application.refPerson equals person.Id
                         join absence in timecardDB.tblABSENCE on application.refAbsence equals absence.Id
                         where dayStart == null || application.End >= dayStart.Value
                         select new ApplicationModel()
                         {
                             AppId = application.Id,
                             DetailsId = application.DetailsId,
                             AppType = application.eActionType,
                             PersonNo = application.refPerson,
                             PersonName = person.Firstname + " " + person.Surname,
                             PersonNameSort = person.Surname + " " + person.Firstname,
                             AbsenceId = absence.Id,
                             AbsenceName = absence.Name,
                             Begin = application.Begin,
                             End = application.End,
                             Type = application.eType,
                             QueueNo = (int)(application.Queue ?? (byte)0),
                             HistoryTyp = application.eActionType,
                             Finished = application.Finished,
                             Duration = application.Duration,
                             isChangable = !application.Finished
                         };

            var models = new List<ApplicationModel>();
            models.AddRange(source.Where(a => a.PersonNo == supervisorId).ToList());
            if (!onlyForSelf)
            {
                List<int> applicants = ApplicantIds(resultApplicants);
                models.AddRange(source.Where(a => applicants.Contains(a.PersonNo)).ToList());
                if (persons != null && persons.Count > 1)
                    models.AddRange(source.Where(a => persons.Contains(a.PersonNo)).ToList());
            }

            var views = new List<AbsenceApplicationView>();
            foreach (ApplicationModel model in models.Distinct(new ComparerApplicationModel()).OrderBy(a => a.Begin))
            {
                if (!onlyForSelf && persons != null && persons.Count > 0 && !persons.Contains(model.PersonNo) && model.PersonNo != supervisorId)
                    continue;

                List<int?> queues = resultApplicants.Where(a => a.refPerson == model.PersonNo).Select(a => a.queueNo).ToList();
                List<ApplicationBookingModel> bookings = GetApplicationBookings(timecardDB, model.AppId);
                // An application still waiting counts its temporary bookings, a finished one the
                // bookings it made.
                bool countTemp = !model.Finished;
                views.Add(new AbsenceApplicationView()
                {
                    AppId = model.AppId,
                    DetailsId = model.DetailsId,
                    PersonId = model.PersonNo,
                    PersonName = model.PersonName,
                    PersonNameSort = model.PersonNameSort,
                    AbsenceId = model.AbsenceId,
                    AbsenceName = model.AbsenceName,
                    From = model.Begin,
                    To = model.End,
                    Period = model.Begin == model.End ? model.Begin.ToString("dd.MM.yyyy") : model.Begin.ToString("dd.MM.yyyy") + " - " + model.End.ToString("dd.MM.yyyy"),
                    CalcTime = GetCalcTimeText2(bookings, countTemp),
                    Value = GetCalcTime2(bookings, countTemp),
                    TempAbsAppBookings = GetAbsAppDays2(bookings),
                    Typ = GetTypAsString(model.Type),
                    AppTyp = model.Type,
                    AppState = model.HistoryTyp,
                    Queue = model.QueueNo,
                    IsCangable = model.isChangable,
                    Status = GetStatusAsString(model.QueueNo, queues, model.HistoryTyp, model.Finished, queues.Count > 0)
                });
            }
            return views;
        }
    }
}

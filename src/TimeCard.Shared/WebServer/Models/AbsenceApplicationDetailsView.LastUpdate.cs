/*
 * Rebuilds absence application detail views from each application's last history row, joined to
 * its absence for the token, and keeps the order of the given ids. The ids are read once, a single
 * query fetches all matching rows, and the loop then pairs rows with ids in memory. Each row is
 * mapped into a view whose weekday flags are filled from the mask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.WebServer.Models
{
    /// <summary>The half of AbsenceApplicationDetailsView that rebuilds the views from the database.</summary>
    public partial class AbsenceApplicationDetailsView
    {
        /// <summary>
        /// The details views of the given absence applications as their last update left them
        /// (the details of the last history entry), in the order of the ids.
        /// </summary>
        public static List<AbsenceApplicationDetailsView> RecreateLastUpdateData(TIMECARDEntities entity, IQueryable<int> appIds)
        {
            // The ids are read once, so the query filter and the ordering loop below use the same
            // list.
            List<int> ids = appIds.ToList();
            var rows = (from application in entity.viewABSAPP_LAST_HISTORY
                        join absence in entity.tblABSENCE on application.refAbsence equals absence.Id
                        where ids.Contains(application.Id)
                        select new { application, absence.Token }).ToList();

            var views = new List<AbsenceApplicationDetailsView>();
            foreach (int id in ids)
            {
                // An id with no row is skipped, so the result can be shorter than ids, and an id
                // listed twice yields two views.
                var row = rows.FirstOrDefault(r => r.application.Id == id);
                if (row == null)
                    continue;
                var app = row.application;
                // Duration is in seconds: 5400 gives 5400/3600 = 1 and (5400 % 3600)/60 = 30, so
                // "01:30". A null Factor becomes 100.
                var view = new AbsenceApplicationDetailsView()
                {
                    Id = app.DetailsId,
                    AbsAppId = app.Id,
                    AbsenceId = app.refAbsence,
                    PersonId = app.refPerson,
                    Description = app.Description,
                    From = app.Begin,
                    To = app.End,
                    WeekDays = app.WeekDayMask,
                    FullDay = app.eTimeType == (int)eTimeType.ttFullDay,
                    HalfDay = app.eTimeType == (int)eTimeType.ttHalfDay,
                    Manual = app.eTimeType == (int)eTimeType.ttManual,
                    DurationInt = app.Duration,
                    Duration = string.Format("{0:00}:{1:00}", app.Duration / 3600, (app.Duration % 3600) / 60),
                    Factor = app.Factor ?? 100,
                    OnHolidays = app.CalcOnHolidays,
                    OnLeisureTime = app.CalcOnLeisureTime,
                    Finished = app.Finished,
                    Typ = app.eType,
                    Token = row.Token
                };
                // Called only after WeekDays has been assigned from the row's mask.
                view.SetWeekdaysFromMask();
                views.Add(view);
            }
            return views;
        }
    }
}

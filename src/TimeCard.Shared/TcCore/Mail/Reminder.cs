using System;
using System.Linq;
using Brabenia.TimeCard.EntityFramework;
using NLog;

namespace TcCore.Mail
{
    /// <summary>
    /// The reminders of the agent's task "Erinnerungen verschicken": absence and correction
    /// applications that are still open and have waited since before the cut-off get one reminder
    /// notification (MessageCategory 15 to 18, the reminder kinds of 1, 5, 6 and 9), which the
    /// notification procedure hands on to the person and their supervisor like the first one.
    /// </summary>
    public class Reminder
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Sends the reminders for the open applications whose last step lies before the given
        /// time and that got no reminder of the same kind since that step. Returns their number.
        /// </summary>
        public int Send(TIMECARDEntities db, DateTime before)
        {
            int sent = 0;

            // Absence applications: an open detail row; forwarded to a further supervisor when its
            // queue has moved on.
            var absApps = db.tblABSAPP_DETAILS
                .Where(d => !d.Finished)
                .Select(d => new
                {
                    d.refAbsApp,
                    d.tblABSAPP.refPerson,
                    Forwarded = d.Queue != null && d.Queue > 0,
                    LastAction = d.tblABSAPP.tblABSAPP_HISTORY.Max(h => (DateTime?)h.ActionTime),
                })
                .ToList();
            foreach (var app in absApps)
            {
                var kind = app.Forwarded ? MessageCategory.AbsAppNextSupervisorReminder : MessageCategory.AbsAppCreateReminder;
                if (Remind(db, app.refPerson, app.refAbsApp, app.LastAction, before, kind, "Erinnerung: offener Abwesenheitsantrag"))
                    sent++;
            }

            // Correction applications.
            var corrApps = db.tblCORRAPP
                .Where(c => !c.Finished)
                .Select(c => new
                {
                    c.Id,
                    c.refPerson,
                    Forwarded = c.Queue > 0,
                    LastAction = c.tblCORRAPP_HISTORY.Max(h => (DateTime?)h.ActionTime),
                })
                .ToList();
            foreach (var app in corrApps)
            {
                var kind = app.Forwarded ? MessageCategory.CorrAppNextSupervisorReminder : MessageCategory.CorrAppCreateReminder;
                if (Remind(db, app.refPerson, app.Id, app.LastAction, before, kind, "Erinnerung: offener Korrekturantrag"))
                    sent++;
            }

            log.Debug("{0} Erinnerung(en) vor {1:dd.MM.yyyy} verschickt.", sent, before);
            return sent;
        }

        private static bool Remind(TIMECARDEntities db, int refPerson, int refObject, DateTime? lastAction, DateTime before, MessageCategory kind, string text)
        {
            if (lastAction == null || lastAction.Value >= before)
                return false;

            // One reminder per waiting period: a reminder of this kind for this application after
            // its last step is enough.
            string type = ((int)kind).ToString();
            DateTime since = lastAction.Value;
            if (db.tblPERSONMESSAGE.Any(m => m.Typ == type && m.ObjectTypId == refObject && m.Date >= since))
                return false;

            db.uspGenerateUserNotifications(refPerson, (int)kind, refObject, text);
            return true;
        }
    }
}

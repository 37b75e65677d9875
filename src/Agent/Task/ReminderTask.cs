/*
 * Sends reminders for a cutoff date a configured number of working days back. The setting key name
 * comes from the first viewSettingsKeyname row, and the count is the IntValue of the tblSETTINGS
 * row with that key. A missing row, a missing value, or a count of zero or less sends nothing.
 * Errors are logged at Debug with their message only.
 */
using System;
using System.Linq;
using Brabenia.TimeCard.EntityFramework;
using TcCore.Mail;
using Brabenia.TimeCard.DbMgr;

namespace Brabenia.TimeCard.Agent.Task
{
    class ReminderTask : TcCore.TaskScheduler.TimeCardScheduledTask
    {
        public ReminderTask()
        {
            this.name = "Erinnerungen verschicken";
        }

        public override void ExecuteTask()
        {
            using (var db = Agent.App.CreatePublicCtx())
            {
                try
                {
                    var keyReminderDays = db.viewSettingsKeyname.FirstOrDefault().KeyReminderDays;

                    var setting = db.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keyReminderDays));
                    if (setting == null) { return; }; 
                    if (!setting.IntValue.HasValue) { return; };
                    int count = setting.IntValue.Value;

                    if (count > 0)
                    {
                        DateTime date = DateTime.Today;
                        // Steps back one day at a time and counts only Monday to Friday, so today
                        // itself is never counted. Example: today Monday with count 2 skips Sunday
                        // and Saturday, takes Friday to 1 and Thursday to 0, so date is Thursday.
                        while (count > 0)
                        {
                            date = date.AddDays(-1);
                            if (date.DayOfWeek != DayOfWeek.Saturday)
                            {
                                if (date.DayOfWeek != DayOfWeek.Sunday)
                                {
                                    count--;
                                }
                            }
                        }

                        // Because date comes from DateTime.Today, the logged time is always
                        // 00.00.00.
                        Agent.App.log.Debug("Versand der Erinnerungen vor " + date.ToString("dd.MM.yyyy HH.mm.ss"));

                        var remainder = new Reminder();
                        remainder.Send(db, date);
                    }
                }
                catch (Exception e)
                {
                    Agent.App.log.Debug("Fehler beim Versand der Erinnerungen: " + e.Message);
                }
            }
        }
    }
}

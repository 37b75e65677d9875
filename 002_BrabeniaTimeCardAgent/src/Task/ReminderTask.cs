/*
 * Reads how many days back reminders should reach from a settings row, counts that many weekdays
 * back from today, and passes the resulting date with the open public context to the mail reminder
 * sender. The settings key comes from the first row of the key-name view. A missing setting or a
 * null value ends the run without sending. Any exception is logged at debug level and swallowed,
 * so the scheduler never sees a failure from this task.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TcCore.TaskScheduler;

using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.DbMgr;
using Newtonsoft.Json;

namespace Brabenia.TimeCard.Agent.Task
{
    class ReminderTask : TimeCardScheduledTask
    {
        public ReminderTask()
        {
            this.name = "Erinnerungen verschicken";
        }

        public override void ExecuteTask()
        {
            using (CtxTcPublic public_db = Agent.App.CreatePublicCtx())
            {
                try
                {
                    var viewSetting = public_db.viewSettingsKeyname.FirstOrDefault();
                    string keyReminderDays = viewSetting.KeyReminderDays;

                    tblSETTINGS remiderDaysSetting = public_db.tblSETTINGS.FirstOrDefault(s => s.Key == keyReminderDays);
                    if (remiderDaysSetting == null) return;
                    if (remiderDaysSetting.IntValue == null) return;

                    int daysBackToGenerateReminders = remiderDaysSetting.IntValue.Value;

                    // Zero or a negative setting sends nothing.
                    if (daysBackToGenerateReminders > 0)
                    {
                        DateTime DayToScanBack = DateTime.Today;
                        // Only weekdays use up the counter, so the result is always a weekday at
                        // midnight. With 2 on a Monday, the loop passes Sunday and Saturday, then
                        // counts Friday and Thursday, and stops on Thursday.
                        while (daysBackToGenerateReminders > 0)
                        {
                            DayToScanBack = DayToScanBack.AddDays(-1);
                            if ((DayToScanBack.DayOfWeek != DayOfWeek.Saturday) && (DayToScanBack.DayOfWeek != DayOfWeek.Sunday)) {
                                daysBackToGenerateReminders--; //Wochenendtage zählen nicht als relevanter Abstand
                            }
                        }

                        // The time part always logs as 00.00.00 because the date starts from
                        // DateTime.Today.
                        Agent.App.log.Debug("Versand der Erinnerungen vor " + DayToScanBack.ToString("dd.MM.yyyy HH.mm.ss"));

                        TcCore.Mail.Reminder re = new TcCore.Mail.Reminder();
                        re.Send(public_db, DayToScanBack);
                    }
                }
                catch (Exception ex)
                {
                    Agent.App.log.Debug("Fehler beim Versand der Erinnerungen: " + ex.Message);
                }


            }

            
        }
    }
}

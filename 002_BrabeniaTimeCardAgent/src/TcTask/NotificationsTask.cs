/*
 * Calls the notification stored procedure once per run on a fresh public context and disposes the
 * context afterwards. A failure is caught and logged as fatal with the whole exception serialized
 * to JSON, so the task never throws to its caller. Start and end debug entries bracket every run,
 * including failed ones.
 */
using Newtonsoft.Json;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Threading.Tasks;

namespace Brabenia.TimeCard.Agent.TcTask
{
    class NotificationsTask : TcCore.TaskScheduler.TimeCardScheduledTask
    {
        static NLog.ILogger Log = NLog.LogManager.GetCurrentClassLogger();
        public NotificationsTask() : base()
        {
            this.name = "Benachrichtigungen prüfen und verschicken";
            
        }

        public override void ExecuteTask()
        {
            Log.Debug("Starting NotificationTask");
            try
            {
                using (var cpoti=Agent.App.CreatePublicCtx())
                {
                    cpoti.uspNotifyNotifications();
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("Fehler beim Prüfen und Verschicken der Benachrichtigungen: " + JsonConvert.SerializeObject(ex));
            }

            Log.Debug("End NotificationTask");
        }
    }

}

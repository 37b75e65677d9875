/*
 * Runs the stored procedure uspNotifyNotifications through a fresh context that is disposed right
 * after the call. Any failure, including one while creating the context, is logged as Fatal with
 * the exception serialized to JSON and then swallowed. The start and end Debug lines are written
 * in every case.
 */
using System;
using System.Net.Mail;
using NLog;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using TcCore;
using TcCore.Mail;
using TcCore.TaskScheduler;

namespace Brabenia.TimeCard.Agent.TcTask
{
    internal class NotificationsTask : TimeCardScheduledTask
    {
        static NLog.ILogger Log = LogManager.GetCurrentClassLogger();

        public NotificationsTask()
        {
            this.name = "Benachrichtigungen prüfen und verschicken";
        }

        public override void ExecuteTask()
        {
            Log.Debug("Starting NotificationTask");

            try
            {
                using (CtxTcPublic db = Agent.App.CreatePublicCtx())
                {
                    db.uspNotifyNotifications();
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("Fehler beim Prüfen und Verschicken der Benachrichtigungen: " + Newtonsoft.Json.JsonConvert.SerializeObject(ex));
            }

            Log.Debug("End NotificationTask");
        }
    }
}

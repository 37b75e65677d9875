/*
 * Two scheduled tasks each open a context, hand the work to library calls, and log failures
 * instead of rethrowing them. One removes stored booking images and other retained data; the other
 * runs the notification stored procedure.
 */
using Brabenia.TimeCard.Core.Mail;
using Brabenia.TimeCard.Core.Payment;
using TcCore.Calculations;
using Brabenia.TimeCard.DbMgr;
using TcCore.TaskScheduler;
using System;
using System.IO;
using Brabenia.TimeCard.Core;
using System.ServiceProcess;
using Microsoft.Web.Administration;
using System.Data.Entity;
using TcCore.Mail;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.Agent.TcTask {
    internal class DeleteBookingImage : TimeCardScheduledTask {
        public DeleteBookingImage() {
            name = "Buchungsbilder löschen";
        }

        public override void ExecuteTask() {
            using (var db = App.CreatePublicCtx()) {
                try {
                    // Images are looked up under WorkingPath\Terminal\BookingImage. The four
                    // deletions run in order inside one try, so an exception in one skips all the
                    // ones after it.
                    String rootPath = Path.Combine(App.Config.Get(Settings.WorkingPath), "Terminal", "BookingImage");
                    DatatProtection.DeleteBookingImages(db, rootPath);
                    DatatProtection.DeleteAcBookings(db);
                    DatatProtection.DeleteMailbox(db);
                    DatatProtection.DeleteLocation(db);
                } catch (Exception ex) {
                    App.log.Debug("Fehler beim Löschen von Daten: " + ex.Message);
                }
            }
        }
    }

    class NotificationsTask : TimeCardScheduledTask
    {
        public NotificationsTask()
        {
            name = "Benachrichtigungen prüfen und verschicken";
        }

        public override void ExecuteTask()
        {
            using (var db = App.CreatePublicCtx())
            {
                try
                {
                    db.uspNotifyNotifications();
                }
                catch (Exception ex)
                {
                    // Only one level of inner exception is added to the log text.
                    string message = ex.Message;
                    if (ex.InnerException != null)
                        message += " Inner Exception: " + ex.InnerException.Message;
                    App.log.Debug("Fehler beim Prüfen und Verschicken der Benachrichtigungen: " + message + " " + ex.StackTrace);
                }
            }
        }
    }
}

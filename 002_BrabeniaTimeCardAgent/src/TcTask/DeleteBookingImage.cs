/*
 * Runs four deletion steps in order on one shared public context: booking images in the working
 * path's Terminal\BookingImage folder, then AC bookings, mailbox data and location data. An
 * exception in any step skips the remaining steps and is only logged at debug level.
 */
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.EntityFramework;
using System;
using System.IO;

namespace Brabenia.TimeCard.Agent.TcTask
{
    class DeleteBookingImage : TcCore.TaskScheduler.TimeCardScheduledTask
    {
        public DeleteBookingImage() : base()
        {
            this.name = "Buchungsbilder löschen";
        }

        public override void ExecuteTask()
        {
            using (var cptc = Agent.App.CreatePublicCtx())
            {
                try
                {
                    // The setting value is joined with the two fixed folder names, e.g. a working
                    // path of D:\Work gives D:\Work\Terminal\BookingImage.
                    var imagePath = System.IO.Path.Combine(Agent.App.Config.Get(Settings.WorkingPath), "Terminal", "BookingImage");
                    DatatProtection.DeleteBookingImages((TIMECARDEntities)cptc, imagePath);
                    DatatProtection.DeleteAcBookings((TIMECARDEntities)cptc);
                    DatatProtection.DeleteMailbox((TIMECARDEntities)cptc);
                    DatatProtection.DeleteLocation((TIMECARDEntities)cptc);
                }
                catch (Exception e)
                {
                    Agent.App.log.Debug("Fehler beim Löschen von Daten: " + e.Message);
                }
            }
        }
    }
}

/*
 * Runs the Core.DatatProtection deletion steps in a fixed order with one context: booking images
 * under WorkingPath\Terminal\BookingImage first, then DeleteAcBookings, DeleteMailbox and
 * DeleteLocation. An exception in any step skips the steps after it and is logged at Debug with
 * its message only.
 */
using System;
using System.IO;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using TcCore.TaskScheduler;

namespace Brabenia.TimeCard.Agent.TcTask
{
    class DeleteBookingImage : TimeCardScheduledTask
    {
        public DeleteBookingImage()
        {
            this.name = "Buchungsbilder löschen";
        }

        public override void ExecuteTask()
        {
            using (var db = Agent.App.CreatePublicCtx())
            {
                try
                {
                    string pathtHistory = System.IO.Path.Combine(Agent.App.Config.Get(Settings.WorkingPath), "Terminal", "BookingImage");
                    Core.DatatProtection.DeleteBookingImages(db, pathtHistory);
                    Core.DatatProtection.DeleteAcBookings(db);
                    Core.DatatProtection.DeleteMailbox(db);
                    Core.DatatProtection.DeleteLocation(db);
                }
                catch (Exception e)
                {
                    Agent.App.log.Debug("Fehler beim Löschen von Daten: " + e.Message);
                }
            }
        }
    }

}

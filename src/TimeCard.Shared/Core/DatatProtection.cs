using System;
using System.IO;
using System.Linq;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.Core
{
    /// <summary>
    /// The data-protection clean-up of the agent's task "Buchungsbilder löschen": booking images,
    /// access-control bookings, the persons' mailbox messages and the booking locations are kept
    /// for the number of days in their tblSETTINGS row (IntValue under timecard.delete.*, named by
    /// viewSettingsKeyname); a missing row or a value of 0 or less keeps them for good.
    /// Each method returns how many items it removed.
    /// </summary>
    public static class DatatProtection
    {
        /// <summary>
        /// Deletes the image files of bookings older than the kept days (the file named after the
        /// stored image path, in rootPath, where the terminal server puts them) and clears the
        /// image reference of their tblBOOKING_EXT row.
        /// </summary>
        public static int DeleteBookingImages(TIMECARDEntities db, string rootPath)
        {
            DateTime? cutoff = Cutoff(db, db.viewSettingsKeyname.First().KeyDeleteBookingImage);
            if (cutoff == null)
                return 0;

            var exts = db.tblBOOKING_EXT.Where(x => x.Image != null && x.tblBOOKING.BookingTime < cutoff.Value).ToList();
            foreach (var ext in exts)
            {
                string file = Path.Combine(rootPath, FileName(ext.Image));
                if (File.Exists(file))
                    File.Delete(file);
                ext.Image = null;
            }
            db.SaveChanges();
            return exts.Count;
        }

        /// <summary>Deletes the access-control bookings older than the kept days.</summary>
        public static int DeleteAcBookings(TIMECARDEntities db)
        {
            DateTime? cutoff = Cutoff(db, db.viewSettingsKeyname.First().KeyDeleteACBookings);
            if (cutoff == null)
                return 0;

            var bookings = db.tblAC_BOOKING.Where(x => x.BookingTime < cutoff.Value).ToList();
            db.tblAC_BOOKING.RemoveRange(bookings);
            db.SaveChanges();
            return bookings.Count;
        }

        /// <summary>
        /// Deletes the persons' messages older than the kept days; a message that an absence
        /// application's history still refers to stays.
        /// </summary>
        public static int DeleteMailbox(TIMECARDEntities db)
        {
            DateTime? cutoff = Cutoff(db, db.viewSettingsKeyname.First().KeyDeleteMailobox);
            if (cutoff == null)
                return 0;

            var messages = db.tblPERSONMESSAGE.Where(x => x.Date < cutoff.Value && !x.tblABSAPP_HISTORY.Any()).ToList();
            db.tblPERSONMESSAGE.RemoveRange(messages);
            db.SaveChanges();
            return messages.Count;
        }

        /// <summary>
        /// Clears the location (position and accuracy) that mobile bookings carry, for bookings
        /// older than the kept days; the bookings stay.
        /// </summary>
        public static int DeleteLocation(TIMECARDEntities db)
        {
            DateTime? cutoff = Cutoff(db, db.viewSettingsKeyname.First().KeyDeleteLocation);
            if (cutoff == null)
                return 0;

            var exts = db.tblBOOKING_EXT.Where(x => (x.LocationX != null || x.LocationY != null || x.Accuracy != null) && x.tblBOOKING.BookingTime < cutoff.Value).ToList();
            foreach (var ext in exts)
            {
                ext.LocationX = null;
                ext.LocationY = null;
                ext.Accuracy = null;
            }
            db.SaveChanges();
            return exts.Count;
        }

        /// <summary>
        /// The start of the kept period: today minus the days of the setting, or null when the
        /// setting is missing or 0 or less.
        /// </summary>
        private static DateTime? Cutoff(TIMECARDEntities db, string key)
        {
            var setting = db.tblSETTINGS.FirstOrDefault(s => s.Key == key);
            int days = setting?.IntValue ?? 0;
            if (days <= 0)
                return null;
            return DateTime.Today.AddDays(-days);
        }

        /// <summary>The file name of a stored image path, which may use Windows separators.</summary>
        private static string FileName(string path)
        {
            int i = path.LastIndexOfAny(new[] { '\\', '/' });
            return i < 0 ? path : path.Substring(i + 1);
        }
    }
}

/*
 * Holds staged bookings and the routine that imports them. Each staging row becomes a tblBOOKING,
 * with optional absence and project rows. The imported staging rows are then deleted, and daily
 * balances are recalculated for every person seen. Failures inside the try blocks are logged at
 * debug level rather than thrown.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using Newtonsoft.Json;
    using NLog;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Linq;

    public partial class tblSHADOW_BOOKING {

        private static Logger Log = LogManager.GetCurrentClassLogger();

        public int Id { get; set; }
        public Nullable<int> PersonId { get; set; }
        public int KeyId { get; set; }
        public System.DateTime BookingTime { get; set; }
        public int BookingType { get; set; }
        public Nullable<int> AbsenceAccount { get; set; }
        public Nullable<int> ProjectId { get; set; }
        public bool ProjectendBooking { get; set; }
        public Nullable<int> ActivityId { get; set; }
        public int Subsystem { get; set; }
        public string TerminalName { get; set; }
        public System.DateTime TimeStamp_ { get; set; }
        public string ImageId { get; set; }

        public static void ImportShadowBookings(TIMECARDEntities ef, List<Int32> dataset = null) {
            // Without a dataset every staging row is loaded; with one, only rows whose Id is
            // listed are loaded, so an empty list loads nothing.
            var l = dataset is null ? ef.tblSHADOW_BOOKING.ToList() : ef.tblSHADOW_BOOKING.Where(x=> dataset.Contains(x.Id)).ToList();
            // Deferred over the loaded list and enumerated only at the end; it also includes
            // persons whose rows were skipped.
            var pL = l.Select(x => x.PersonId).Distinct();
            List<Brabenia.TimeCard.EntityFramework.tblSHADOW_BOOKING> idsToRemove = new List<Brabenia.TimeCard.EntityFramework.tblSHADOW_BOOKING>();
            if(l is null) return;
            foreach (var booking in l) {
                try {
                    var b = new tblBOOKING() {
                        BookingTime = booking.BookingTime,
                        eType = booking.BookingType,
                        eSubSystem = booking.Subsystem,
                        refPerson = booking.PersonId ?? 0
                    };

                    // Imports only rows that have a person and a time from midnight 70 days back
                    // onward; a run at 14:00 still accepts 00:00 of that earlier day.
                    if(b.BookingTime >= DateTime.Now.Date.AddDays(-70) && b.refPerson != 0) {
                        // A booking with the same time, subsystem, type and person is reused
                        // rather than inserted again. Saving a new booking at once gives it the Id
                        // that the rows below reference.
                        var existing = ef.tblBOOKING.FirstOrDefault(x => x.BookingTime == b.BookingTime && x.eSubSystem == b.eSubSystem && x.eType == b.eType && x.refPerson == b.refPerson);
                        if(existing is null) {
                            ef.tblBOOKING.Add(b);
                            ef.SaveChanges();
                        } else b = existing;
                        // Absence and project rows are only queued here; they go out with the next
                        // SaveChanges, either for a later booking or for the final removal. A
                        // ProjectId of -1, and an ActivityId of -1 or null, are stored as 0.
                        if(booking.AbsenceAccount.HasValue && (booking.AbsenceAccount ?? -1) > 0)
                            ef.tblABSENCE_BOOKING.Add(new tblABSENCE_BOOKING() { refBooking = b.Id, refAbsence = booking.AbsenceAccount == -1 ? 0 : booking.AbsenceAccount.Value, Duration = 0, eDurationState = 1, IsWorkingTime = true });
                        if(booking.ProjectId.HasValue && (booking.ProjectId ?? 0) != 0)
                            ef.tblPROJECT_BOOKING.Add(new tblPROJECT_BOOKING() { refBooking = b.Id, Begin = !booking.ProjectendBooking, refProject = booking.ProjectId == -1 ? 0 : booking.ProjectId.Value, refWorkOperations = (booking.ActivityId ?? -1) == -1 ? 0 : booking.ActivityId.Value }); ;
                    }
                    // Rows outside the window or without a person match themselves here too, so
                    // they are deleted without being imported.
                    var removeable = l.First(x => b.refPerson == (x.PersonId ?? 0) && b.eType == x.BookingType && b.eSubSystem == x.Subsystem && b.BookingTime == x.BookingTime);
                    if(removeable != null)
                        idsToRemove.Add(removeable);

                } catch(Exception ex) {
                    Log.Debug(ex, "Error adding Booking:\n" + JsonConvert.SerializeObject(ex));
                    // Detaching added, unsaved bookings keeps a failed insert from being retried
                    // by the next SaveChanges.
                    foreach (var entry in ef.ChangeTracker.Entries<tblBOOKING>().Where(x => x.State == EntityState.Added).ToList())
                        entry.State = EntityState.Detached;
                }
            }
            try {
                // One save deletes the staging rows and writes any absence or project rows still
                // queued. If it fails, the staging rows stay for a later run.
                ef.tblSHADOW_BOOKING.RemoveRange(idsToRemove);
                ef.SaveChanges();
            } catch(Exception nx) {
                Log.Debug(nx, "Error removing booking from shadowbookings:\n" + JsonConvert.SerializeObject(nx));
            }
            foreach (var p in pL) {
                if(!p.HasValue) continue;
                int value = p.Value;
                try {
                    // Recalculates each person from 70 days ago up to now; a failure for one
                    // person is logged and the loop continues.
                    ef.uspCalculateDailyBalance(value, DateTime.Now.AddDays(-70), DateTime.Now, false);
                } catch(Exception ex) {
                    Log.Debug(ex, "Error calculating balance for imported shadowbookingperson:\n" + JsonConvert.SerializeObject(ex));
                }
                
            }
            
        }
    }
}

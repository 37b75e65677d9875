/*
 * Reads eAU sick-leave responses from the eAU database and copies them into the timecard database
 * as illness states: new responses become new states, and responses that reference another
 * response mark matching states as cancelled. For each illness that changed, UpdateSickdays
 * deletes and rebuilds that illness's SZTag bookings, and user notifications are generated for
 * each changed state. UpdateSickdays may move the close date back for the rebuild and restores it
 * afterwards, then recalculates daily balances. IsWorkingDay and DateFromReplace help
 * UpdateSickdays pick the booked days and fill in a missing start date. Unprocessed eAU error-log
 * entries are then mailed and flagged. Every exception is caught and logged at debug level, so
 * callers never see a failure.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using NLog;
using Newtonsoft.Json;
using eAU_DbMgr;
using eAU_Entity.EntityFramework;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.WebServer.Data.Models;
using System.Collections.Generic;
using eAU_Entity;
using IllnessState = Brabenia.TimeCard.EntityFramework.IllnessState;

namespace Brabenia.TimeCard.WebServer.EAU
{
    /// <summary>
    /// Stateless holder of static methods; the only shared state is the class logger.
    /// </summary>
    public class EAUResponse
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Both contexts must be open and usable for writes. SaveChanges on db is called several
        /// times during one run, so a later exception leaves the earlier imports saved.
        /// </summary>
        public static void TransferEAUtoTimecardDB(ContextTIMECARD db, ContextEAU contextEAU)
        {
            try
            {
                log.Debug("eAU Antworten werden ausgewertet ...");
                // The default window of 14 days applies only when the eAU settings table has no
                // row; otherwise the first row's MaxDaysBeforeToday is used.
                var maxDaysBeforeToday = 14;
                var setting = contextEAU.tblSETTINGS.FirstOrDefault();

                if (setting != null)
                {
                    maxDaysBeforeToday = setting.MaxDaysBeforeToday;
                }

                // With a window of 14, a sick leave is processed only if its To date is on or
                // after the date 14 days before today.
                var firstDay = DateTime.Today.AddDays(-maxDaysBeforeToday);
                // Sick leaves without a From date are skipped entirely, so none of their responses
                // are imported.
                var sickLeaves = contextEAU.viewSICKLEAVEs
                    .Where(t => t.To >= firstDay && t.From != null)
                    .ToList();

                foreach (var sickLeave in sickLeaves)
                {
                    // The eAU sick leave refers back to the timecard illness through IdOriginal;
                    // sick leaves with no matching illness are ignored.
                    var illness = db.tblILLNESS.Where(t => t.Id == sickLeave.IdOriginal).FirstOrDefault();

                    if (illness != null)
                    {
                        var changedSomething = false;
                        // Holds the Id of each newly imported state as a positive number and of
                        // each cancelled state as a negated number; the sign selects the
                        // notification text at the end of this illness.
                        var listChangedIllnessState = new List<int>();
                        log.Debug("Sickleave Id " + sickLeave.Id.ToString());

                        var newSickLeaveResponses = contextEAU.ltblSICKLEAVE_RESPONSE
                            .Where(t => t.refSickLeave == sickLeave.Id).ToList();

                        foreach (var response in newSickLeaveResponses)
                        {
                            // A response with refStorno set cancels the earlier response it points
                            // to instead of adding a new state.
                            if (response.refStorno != null)
                            {
                                log.Debug(" Storno von " + response.refStorno.Value.ToString());
                                var stornoResponse = contextEAU.ltblSICKLEAVE_RESPONSE
                                    .Where(t => t.Id == response.refStorno.Value).FirstOrDefault();

                                if (stornoResponse != null)
                                {
                                    // Only FirstStatement and the two hospital states can be
                                    // cancelled here. A state matches the referenced response when
                                    // their Created times are less than 30 seconds apart and the
                                    // dates agree.
                                    foreach (var state in illness.ltblILLNESS_STATE.Where(t=> t.eState == (byte)IllnessState.FirstStatement || t.eState == (byte)IllnessState.Hospitalisierung1 || t.eState == (byte)IllnessState.Hospitalisierung2).ToList())
                                    {
                                        var isCancelled = false;
                                        if (state.From != null)
                                        {

                                            // With a From date, both From and To must be equal.
                                            // Example: state Created 20 seconds after the
                                            // referenced response, with the same From and To, is
                                            // cancelled.
                                            if (Math.Abs(((TimeSpan)(state.Created - stornoResponse.Created)).TotalSeconds) < 30 &&
                                                state.From == stornoResponse.From &&
                                                state.To == stornoResponse.To)
                                                isCancelled = true;
                                        }
                                        else
                                        {
                                            // Without a From date on the state, only To is
                                            // compared besides the 30-second Created window.
                                            if (Math.Abs(((TimeSpan)(state.Created - stornoResponse.Created)).TotalSeconds) < 30 &&
                                                state.To == stornoResponse.To)
                                                isCancelled = true;
                                        }
                                        // Checking Storno keeps an already cancelled state from
                                        // being cancelled again, and from being added to the
                                        // notification list again, when the same response is read
                                        // on a later run.
                                        if (isCancelled && !state.Storno)
                                        {
                                            log.Debug(" ltblILLNESS_STATE wird storniert " + state.Id.ToString());
                                            state.Storno = true;
                                            // The cancellation date is the Created time of the
                                            // cancelling response, not the current time.
                                            state.StornoDate = response.Created;
                                            changedSomething = true;
                                            log.Debug(" ltblILLNESS_STATE Storno sichern in DB " + state.Id.ToString());

                                            db.SaveChanges();
                                            log.Debug(" ltblILLNESS_STATE Storno wurde gesichert in DB " + state.Id.ToString());

                                            // Negated so that the notification loop can tell a
                                            // cancellation from a new state.
                                            listChangedIllnessState.Add(-(state.Id));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A response counts as already imported when an existing state of
                                // the same eState matches it; only then is nothing added. This
                                // makes repeated runs over the same window add each response at
                                // most once when it matches.
                                var responseFound = false;

                                foreach (var state in illness.ltblILLNESS_STATE.Where(t => t.eState == response.eState).ToList())
                                {
                                    // For these status-only states, a Created time within 30
                                    // seconds of the response is enough to match.
                                    if (state.eState == (byte)IllnessState.Still ||
										state.eState == (byte)IllnessState.Manual ||
										state.eState == (byte)IllnessState.Further ||
										state.eState == (byte)IllnessState.NonWorking ||
										state.eState == (byte)IllnessState.NonWorkingConfirm ||
										state.eState == (byte)IllnessState.NextMonthState ||
										state.eState == (byte)IllnessState.StillConfirm || 
										state.eState == (byte)IllnessState.FurtherConfirm || 
										state.eState == (byte)IllnessState.Fit ||
										state.eState == (byte)IllnessState.Nachbescheinigung)
                                    {
                                        if (Math.Abs((state.Created - response.Created).TotalSeconds) < 30)
                                            responseFound = true;
                                    }
                                    // FirstStatement also needs equal dates: From and To when the
                                    // state has a From, otherwise just To.
                                    if (state.eState == (byte)IllnessState.FirstStatement)
                                    {
                                        if (state.From != null)
                                        {
                                            if(Math.Abs((state.Created - response.Created).TotalSeconds) < 30)
                                            {
                                                if (state.From == response.From && state.To == response.To)
                                                    responseFound = true;
                                            }
                                        }
                                        else
                                        {
                                            if (Math.Abs((state.Created - response.Created).TotalSeconds) < 30)
                                            {
                                                if (state.To == response.To)
                                                    responseFound = true;
                                            }
                                        }
                                    }
                                    // Hospital states are matched on To when set, else on KHTo; if
                                    // the state has neither, it never counts as a match.
                                    if (state.eState == (byte)IllnessState.Hospitalisierung1 || state.eState == (byte)IllnessState.Hospitalisierung2)
                                    {
                                        if (state.To != null)
                                        {
                                            if (Math.Abs((state.Created - response.Created).TotalSeconds) < 30)
                                            {
                                                if (state.To == response.To)
                                                    responseFound = true;
                                            }
                                        }
                                        else
                                        {
                                            if (state.KHTo != null)
                                            {
                                                if (Math.Abs((state.Created - response.Created).TotalSeconds) < 30)
                                                {
                                                    if (state.KHTo == response.KHTo)
                                                        responseFound = true;
                                                }
                                            }
                                        }
                                    }
                                }

                                // No existing state matched, so the response is stored as a new
                                // state.
                                if (!responseFound)
                                {
                                    //Wenn ein Folgebescheinigung ohne Beginndatum kommt..
                                    if (response.FollowUp != null && response.FollowUp.Value)
                                    {
                                        // Applies to a follow-up FirstStatement without From on an
                                        // illness that has no FirstStatement with FollowUp false.
                                        // The check does not look at Storno, so a cancelled
                                        // initial certificate still suppresses the note.
                                        if (response.From == null && response.eState == (byte)IllnessState.FirstStatement)
                                        {
                                            if (!db.ltblILLNESS_STATE.Where(t => t.refIllness == illness.Id &&
                                                t.eState == (byte)IllnessState.FirstStatement &&
                                                t.FollowUp != null && t.FollowUp.Value == false).Any())
                                            {
                                                // Adds an explanatory NextMonthState entry, created
                                                // now, that carries only the description; it is
                                                // saved together with the new state by the
                                                // SaveChanges below.
                                                var stateSetEndDate = new ltblILLNESS_STATE
                                                {
                                                    eState = (byte) IllnessState.NextMonthState, 
                                                    Created = DateTime.Now,
                                                    From = null, To = null, FollowUp = null,
                                                    Description = "AU Folgebescheinigung erhalten ohne Beginndatum, " +
                                                    "es gibt jedoch bisher keine Erstbescheinigung mit einem Beginndatum. " +
                                                    "Solange keine Erstbescheinigung vorliegt wird das Datum der Feststellung als erster Tag der Arbeitsunfähigkeit angenommen.",
                                                    DiagnoseDate = null,
                                                    ArbeitsUnfall = null, DArzt = null, Unfall = null, KHFrom = null, 
                                                    KHTo = null, Storno = false, StornoDate = null, refPerson = null
                                                };
                                                illness.ltblILLNESS_STATE.Add(stateSetEndDate);
                                            }
                                        }
                                    }

                                    // Descriptions longer than 1024 characters are cut to their
                                    // first 1024; a 1500-character text keeps characters 0 to
                                    // 1023, and null or empty text is stored as is.
                                    var description = response.Description;

                                    if (!String.IsNullOrEmpty(description) && description.Length > 1024)
                                    {
                                        description = description.Substring(0, 1024);
                                    }

                                    // Copies the response's dates and flags. A new state is never
                                    // cancelled at creation and has no refPerson.
                                    var newState = new ltblILLNESS_STATE
                                    {
                                        eState = response.eState,
                                        Created = response.Created,
                                        From = response.From,
                                        To = response.To,
                                        FollowUp = response.FollowUp,
                                        Description = description,
                                        DiagnoseDate = response.DiagnoseDate,
                                        ArbeitsUnfall = response.ArbeitsUnfall,
                                        DArzt = response.DArzt,
                                        Unfall = response.Unfall,
                                        KHFrom = response.KHFrom,
                                        KHTo = response.KHTo,
                                        Storno = false,
                                        StornoDate = null,
                                        refPerson = null
                                    };

                                    // The serialized state is used only for the debug log line.
                                    string serializedState = JsonConvert.SerializeObject(newState);
                                    log.Debug("neuer IllnessState " + serializedState );

                                    illness.ltblILLNESS_STATE.Add(newState);
                                    // einmal nach EF übergeben, damit beim Neuberechen der Tage auf die neuen Daten zugegriffen werden kann
                                    db.SaveChanges();
                                    // The Id is read after the save above, so the value added to
                                    // the list is the one the save assigned.
                                    listChangedIllnessState.Add(newState.Id);
                                    changedSomething = true;
                                }
                            }
                        }

                        // UpdateSickdays runs once per illness, after all of its responses, and
                        // only if a state was added or cancelled.
                        if (changedSomething)
                        {
                            UpdateSickdays(db, illness);
                        }

                        // One notification per changed state. A negative entry is turned back into
                        // the positive state Id and sent with the cancellation text; new states
                        // get an empty text.
                        foreach (var id in listChangedIllnessState)
                        {
                            if (id < 0)
                            {
                                db.uspGenerateUserNotifications(illness.refPerson,
                                    (int)UserNotificationType.eAU,
                                    -id,
                                    "Diese Bescheinigung wurde vom ausstellenden Arzt, Krankenhaus oder Reha-Einrichtung storniert.");
                            }
                            else
                            {
                                db.uspGenerateUserNotifications(illness.refPerson,
                                    (int)UserNotificationType.eAU,
                                    id,
                                    String.Empty);
                            }
                        }
                    }
                }

                // Error-log entries are handled on every run, even if no sick leave changed.
                var errors = contextEAU.tblERRORLOGs.Where(l => l.ErrorProcessed == false).ToList();

                if (errors.Count > 0)
                {
                    foreach (var e in errors)
                    {
                        // Each entry is mailed separately and flagged as processed; the flags are
                        // saved only in the eAU context, and only when there was at least one
                        // entry.
                        db.uspSendeAUErrorMail("timeCard AU Meldung", e.Description, e.ErrorDate);
                        e.ErrorProcessed = true;
                    }

                    contextEAU.SaveChanges();
                }

                // Saves what is still pending in the timecard context after the loop, such as
                // changes queued by the notification and mail procedures.
                db.SaveChanges();
            }
            catch (DbEntityValidationException e)
            {
                // Collects every entity and property error into one message. The exception is
                // logged at debug level and not rethrown, so changes saved before it stay and
                // pending ones are not written.
                string errorMessages = e.Message + "\n";
                foreach (var eve in e.EntityValidationErrors)
                {
                    errorMessages += string.Format("Entity of type \"{0}\" in state \"{1}\" has the following validation errors:",
                        eve.Entry.Entity.GetType().Name, eve.Entry.State);
                    foreach (var ve in eve.ValidationErrors)
                    {
                        errorMessages += string.Format("- Property: \"{0}\", Error: \"{1}\"",
                            ve.PropertyName, ve.ErrorMessage);
                    }
                }

                log.Debug("DbEntityValidationException " + errorMessages);
            }
            catch (Exception ex)
            {
                // Any other failure is also only logged, so the caller cannot tell that the run
                // stopped early.
                log.Debug("Auswertung der eAU Antworten gescheitert..." + ex);
            }
        }

        /// <summary>
        /// Rebuilds the SZTag bookings of one illness from its messages and states. Bookings are
        /// deleted and recreated only for days after the close date, which is moved back
        /// temporarily when the illness already has bookings close to or before it.
        /// </summary>
        public static void UpdateSickdays(ContextTIMECARD db, tblILLNESS illness)
        {
            // First throws when the settings view or the matching settings row is empty, which
            // ends the run through the caller's catch.
            var keyCloseDate = db.viewSettingsKeyname.Select(t => t.KeyCloseDate).First();
            DateTime? closeDay = db.tblSETTINGS.Where(t => t.Key == keyCloseDate).Select(t => t.DateValue).First();
            DateTime? originalCloseDay = closeDay;

            // A missing close date is treated as today for the calculation; originalCloseDay keeps
            // the null for restoring.
            if (closeDay == null)
            {
                closeDay = DateTime.Today;
            }

            var newCloseDay = closeDay.Value;

            // Earliest booking date of this illness, capped at today when the illness has no
            // bookings or only future ones.
            var minBookingTime = DateTime.Today;
            foreach (var booking in db.tblILLNESS_BOOKING.Where(t => t.refIllness == illness.Id))
            {
                if (booking.tblBOOKING.BookingTime.Date < minBookingTime)
                {
                    minBookingTime = booking.tblBOOKING.BookingTime.Date;
                }
            }

            // If the earliest booking lies on or before the day after the close day, the close
            // date is set to the last day of the month before that booking. Example: an earliest
            // booking on the 10th of a month sets the close day to the last day of the previous
            // month.
            if (closeDay.Value.AddDays(1) >= minBookingTime)
            {
                newCloseDay = new DateTime(minBookingTime.Year, minBookingTime.Month, 1);
                newCloseDay = newCloseDay.AddDays(-1);
                db.uspSetCloseDate(newCloseDay, false);
            }

            // First day on which bookings may be deleted and recreated.
            DateTime closeDayNext = newCloseDay.AddDays(1);

            //Erst mal alle vorhandenen Buchungen NACH dem Abschlusstag löschen
            foreach (var booking in db.tblBOOKING.Where(t => t.refPerson == illness.refPerson && t.eType == (byte)BookingType.SZTag && t.BookingTime >= closeDayNext))
            {
                // Only SZTag bookings whose first illness link belongs to this illness are
                // removed; bookings of the same person linked to other illnesses or to none stay.
                var illnessBooking = booking.tblILLNESS_BOOKING.FirstOrDefault();
                if (illnessBooking != null)
                {
                    if (illnessBooking.refIllness == illness.Id)
                    {
                        db.tblBOOKING.Remove(booking);
                    }
                }
            }

            // allIllnessDates collects the days covered by messages and decides which days are
            // booked; illnessDays collects the days covered by non-cancelled states and only
            // selects the eAU code.
            var allIllnessDates = new List<DateTime>();
            var illnessDays = new List<DateTime>();
            var personId = illness.refPerson;
            var person = db.tblPERSON.Where(t => t.Id == personId).FirstOrDefault();

            // Returns before any booking is created and before any SaveChanges call in this
            // method.
            if (person == null)
                return;

            // Messages are read newest first by Id; a message whose From equals the From of the
            // message handled just before it is skipped. Example: Id 5 with From A and To A+9,
            // then Id 4 with From A and To A+6, adds only A to A+9.
            var oldFromDate = DateTime.MaxValue;

            //Alle Tage ermitteln, an denen der Mitarbeiter eAU Bescheinigungen hat
            foreach (var state in illness.ltblILLNESS_MESSAGE.OrderByDescending(t=> t.Id))
            {
                // Messages without both From and To add no days.
                if (state.From == null)
                    continue;

                if (state.To == null)
                    continue;

                if (state.From.Value != oldFromDate)
                {
                    oldFromDate = state.From.Value;
                    // Each calendar day from From to To is added once, at midnight.
                    for (var day = state.From.Value.Date; day <= state.To.Value.Date; day = day.AddDays(1))
                    {
                        if (allIllnessDates.Contains(day) == false)
                        {
                            allIllnessDates.Add(day);
                        }
                    }
                }
            }

            //Alle Tage ermitteln, an denen der Mitarbeiter AU ist
            foreach (var sickLeave in illness.ltblILLNESS_STATE.Where(t =>
                t.Storno == false &&
                (t.eState == (byte)IllnessState.FollowingStatement ||
                t.eState == (byte)IllnessState.FirstStatement ||
                t.eState == (byte)IllnessState.Hospitalisierung1 ||
                t.eState == (byte)IllnessState.Hospitalisierung2))
                )
            {
                // A state without From gets a start date derived from the illness's FirstStatement
                // entries through DateFromReplace.
                var fromDate = sickLeave.From;
                if (fromDate == null)
                {
                    fromDate = DateFromReplace(db, illness.Id, sickLeave.To);
                }

                // A hospital state without KHTo is skipped when another non-cancelled hospital
                // state with the same From already has KHTo, so the later, more complete entry
                // decides its days.
                if (sickLeave.eState == (byte)IllnessState.Hospitalisierung1 ||
                    sickLeave.eState == (byte)IllnessState.Hospitalisierung2)
                {
                    if (sickLeave.KHTo == null)
                    {
                        if (illness.ltblILLNESS_STATE.Where(t => t.Storno == false && 
                        (t.eState == (byte)IllnessState.Hospitalisierung1 ||
                        t.eState == (byte)IllnessState.Hospitalisierung2) &&
                        t.KHTo != null && t.From == sickLeave.From).Any())
                            continue;
                    }
                }

                // The end date is To, or KHTo when To is missing; states where either end is still
                // null add no days.
                var toDate = sickLeave.To;
                if (toDate == null)
                    toDate = sickLeave.KHTo;

                if (fromDate != null && toDate != null)
                {
                    for (var day = fromDate.Value; day <= toDate.Value; day = day.AddDays(1))
                    {
                        if (illnessDays.Contains(day) == false)
                        {
                            illnessDays.Add(day);
                        }
                    }
                }
            }

            // Earliest day that gets a new booking, starting at today; it is the start of the
            // balance recalculation at the end.
            var firstDay = DateTime.Today;
            // Bookings are made only for message days, and only after newCloseDay. illnessDays
            // is used just to choose the eAU code for each booked day.
            foreach (var day in allIllnessDates.Where(t => t > newCloseDay))
            {
                // Set by IsWorkingDay to the share of the day that remains after holidays and
                // absences.
                var percent = 0;

                // Days that are not working days for the person get no booking.
                if (IsWorkingDay(db, person, day, out percent))
                {
                    if (firstDay > day)
                        firstDay = day;

                    // The booking is placed at 17:59:59 of the sick day.
                    var booking = new tblBOOKING
                    {
                        BookingTime = day.AddHours(18).AddSeconds(-1),
                        eType = (byte)BookingType.SZTag,
                        refPerson = personId,
                        eSubSystem = (byte)BookingSubSystem.Undefined
                    };

                    var bookingExt = new tblBOOKING_EXT
                    {
                        refExecutingPerson = null,
                        Description = "#SICKNOTE#"
                    };

                    // Without eAUAllowed every booking gets Update; otherwise a day covered by a
                    // state gets NonWorkingConfirm, and a day covered only by a message gets
                    // Further.
                    var eAUState = (byte)eAUCode.Update;

                    if (illness.eAUAllowed != null)
                    {
                        if (illnessDays.Contains(day))
                        {
                            eAUState = (byte)eAUCode.NonWorkingConfirm;
                        }
                        else
                        {
                            eAUState = (byte)eAUCode.Further;
                        }
                    }

                    var illnessBooking = new tblILLNESS_BOOKING
                    {
                        refIllness = illness.Id,
                        eAUState = eAUState
                    };

                    // The booking and its related rows are added only when the illness's absence
                    // exists; otherwise the objects built for the day are dropped.
                    var absence = db.tblABSENCE.Where(t => t.Id == illness.refAbsence).FirstOrDefault();

                    if (absence != null)
                    {
                        var absenceBooking = new tblABSENCE_BOOKING
                        {
                            Duration = 0,
                            StartTime = null,
                            IsWorkingTime = absence.IsWorkingTime,
                            refAbsence = absence.Id,
                            eDurationState = (byte)DurationState.AZDisabled
                        };

                        // IsWorkingDay returns true only with percent above 0. Example: a 25
                        // percent holiday leaves 75, giving Duration 75 with AZReduced; 100 gives
                        // AZDisabled and 50 gives AZReducedOnly, both with Duration 0.
                        if (percent == 100)
                        {
                            absenceBooking.Duration = 0;
                            absenceBooking.eDurationState = (byte)DurationState.AZDisabled;
                        }
                        else if (percent == 50)
                        {
                            absenceBooking.Duration = 0;
                            absenceBooking.eDurationState = (byte)DurationState.AZReducedOnly;
                        }
                        else
                        {
                            absenceBooking.Duration = percent;
                            absenceBooking.eDurationState = (byte)DurationState.AZReduced;
                        }

                        booking.tblABSENCE_BOOKING.Add(absenceBooking);
                        booking.tblILLNESS_BOOKING.Add(illnessBooking);
                        booking.tblBOOKING_EXT.Add(bookingExt);
                        db.tblBOOKING.Add(booking);
                    }
                }
            }

            // One save writes the deletions and the new bookings together.
            db.SaveChanges();

            // When the close date was moved back, the original value is restored, which may be
            // null. An unset close date that was not moved compares equal to today here, so no
            // call is made.
            if (closeDay != newCloseDay)
            {
                db.uspSetCloseDate(originalCloseDay, false);
            }

            // Number of days ahead for the balance run; 30 when no setting row exists or its
            // IntValue is null.
            var balanceDaysInFuture = db.tblSETTINGS.Where(sett => sett.Key.Equals(db.viewSettingsKeyname.FirstOrDefault().KeyBalanceFuture))
                .Select(t => t.IntValue).DefaultIfEmpty(30).FirstOrDefault() ?? 30;

            //Hier muss wohl für alle bearbeiteten Tage die Balanzen und Limits neu berechnet werden. 
            //Da ggf. auch ArbeitszeitLimitsProTag betroffen sind, muss hier auch ab dem letzten Bearbeiteten Datum + diese Tätigkeit bis x Tage in der Zukunft durchgeführt werden, da diese nur bis zum Screensave durchgeführt wird
            db.uspCalculateDailyBalance(personId, firstDay, DateTime.Today.AddDays(balanceDaysInFuture), false);
        }

        /// <summary>
        /// Starts at 100 percent and subtracts the Percent of each holiday, vacation or absence
        /// entry of the person's holiday schedule on that exact date. If anything remains, the day
        /// is a working day when the working profile has an entry for that weekday that is not a
        /// day off. Example: a 100 percent public holiday leaves 0 and returns false; a 50 percent
        /// entry on a working Monday returns true with percent 50.
        /// </summary>
        private static bool IsWorkingDay(ContextTIMECARD db, Brabenia.TimeCard.EntityFramework.tblPERSON person, DateTime day, out int percent)
        {
            percent = 100;

            if (person != null)
            {
                // Without a profile for the day the result is false, with percent still at 100.
                var profile = DbHelper.GetTRecProfile(db, person, day);
                if (profile != null)
                {
                    //Urlaub und andere Abwesenheiten ermitteln
                    var holidaySchedule = DbHelper.GetLastCreatedSchedule(db, profile.Id, day, (int)ScheduleSubType.Holiday);
                    if (holidaySchedule != null)
                    {
                        var holidayProfile = holidaySchedule.tblHOLIDAY_PROFILE.FirstOrDefault();
                        if (holidayProfile != null)
                        {
                            foreach (var item in holidayProfile.tblHOLIDAY.Where(t => t.CalendarDate == day &&
                                    (t.eType == (byte)BookingType.Feiertag ||
                                    t.eType == (byte)BookingType.UrlaubAnspruch ||
                                    t.eType == (byte)BookingType.AZUrlaubBEG ||
                                    t.eType == (byte)BookingType.UrlaubSonderBEG ||
                                    t.eType == (byte)BookingType.AbsentBEG)
                                ))
                            {
                                percent -= item.Percent;
                            }
                        }
                    }

                    // A fully covered day, or one covered beyond 100 percent, is never a working
                    // day and skips the schedule lookup.
                    if (percent > 0)
                    {
                        var workingScheduler = DbHelper.GetLastCreatedSchedule(db, profile.Id, day, (int)ScheduleSubType.WorkingScheduler);
                        if (workingScheduler != null)
                        {
                            var workingProfile = workingScheduler.tblWORKING_PROFILE.FirstOrDefault();
                            if (workingProfile != null)
                            {
                                // Turns the weekday into its flag so it can be tested against each
                                // working day's WeekDayMask.
                                int weekDayMask = 0;

                                switch (day.DayOfWeek)
                                {
                                    case DayOfWeek.Sunday:
                                        weekDayMask = (int)WeekDayMask.Sonntag;
                                        break;
                                    case DayOfWeek.Monday:
                                        weekDayMask = (int)WeekDayMask.Montag;
                                        break;
                                    case DayOfWeek.Tuesday:
                                        weekDayMask = (int)WeekDayMask.Dienstag;
                                        break;
                                    case DayOfWeek.Wednesday:
                                        weekDayMask = (int)WeekDayMask.Mittwoch;
                                        break;
                                    case DayOfWeek.Thursday:
                                        weekDayMask = (int)WeekDayMask.Donnerstag;
                                        break;
                                    case DayOfWeek.Friday:
                                        weekDayMask = (int)WeekDayMask.Freitag;
                                        break;
                                    case DayOfWeek.Saturday:
                                        weekDayMask = (int)WeekDayMask.Samstag;
                                        break;
                                }

                                // The first working-day entry whose mask includes this weekday
                                // decides; with no such entry the day is not a working day.
                                var workingDay = workingProfile.tblWORKING_DAY.Where(t => (t.WeekDayMask & weekDayMask) != 0).FirstOrDefault();
                                if (workingDay != null)
                                {
                                    if (workingDay.IsDayOff == false)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Supplies a start date for a state that has only a To date. It takes the From of the
        /// newest initial FirstStatement (FollowUp false) starting on or before To; without one, it
        /// takes the DiagnoseDate of the oldest follow-up FirstStatement. Neither query looks at
        /// Storno.
        /// </summary>
        private static DateTime? DateFromReplace(TIMECARDEntities db, int refIllness, DateTime? To)
        {
            // Without an end date there is nothing to compare against, so no start date is
            // returned.
            if (To == null)
                return null;

            DateTime? dateFrom = default;

            dateFrom = db.ltblILLNESS_STATE
                .Where(t => t.refIllness == refIllness &&
                t.eState == (byte)IllnessState.FirstStatement &&
                t.FollowUp != null && t.FollowUp.Value == false && t.From != null && t.From.Value <= To.Value)
                .OrderByDescending(t => t.Id)
                .Select(t => t.From).DefaultIfEmpty(default).FirstOrDefault();

            // No initial certificate fits, so the diagnosis date of the first follow-up
            // certificate is used, as announced by the NextMonthState note; the result stays null
            // if there is none.
            if (dateFrom == null)
            {
                dateFrom = db.ltblILLNESS_STATE
                    .Where(t => t.refIllness == refIllness &&
                    t.eState == (byte)IllnessState.FirstStatement &&
                    t.FollowUp != null && t.FollowUp.Value == true)
                    .OrderBy(t => t.Id)
                    .Select(t => t.DiagnoseDate).DefaultIfEmpty(default).FirstOrDefault();
            }

            return dateFrom;
        }
    }
}

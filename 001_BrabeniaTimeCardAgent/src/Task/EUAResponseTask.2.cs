/*
 * Turns eAU responses from a separate eAU database into illness states in the time card database,
 * then rebuilds the illness day bookings of every illness that changed. ExecuteTask walks the sick
 * leaves whose end falls inside a configurable look-back window and matches each one to an
 * illness. For each response it either cancels a matching earlier state or adds a new one, using a
 * 30-second tolerance on Created to recognise states it has already imported. UpdateSickdays may
 * move the close date back for the rebuild and restores it afterwards; it uses IsWorkingDay for
 * how much of each day is covered and DateFromReplace for states that lack a start date.
 * Unprocessed eAU error log rows are then mailed and flagged.
 */
using eAU_DbMgr;
using eAU_Entity.EntityFramework;
using Newtonsoft.Json;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.WebServer.Data.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Dynamic;
using System.Linq;

namespace Brabenia.TimeCard.Agent.Task
{
    /// <summary>
    /// Scheduled task whose single entry point is ExecuteTask; the static helpers below share only
    /// the public context that ExecuteTask passes in.
    /// </summary>
    class EUAResponseTask : TcCore.TaskScheduler.TimeCardScheduledTask
    {
        public EUAResponseTask()
        {
            this.name = "Auswertung eAU der Antworten";
        }
        /// <summary>
        /// Runs one pass over both databases and persists each imported or cancelled state at once,
        /// so earlier saves survive when a later step throws into the catch blocks below.
        /// </summary>
        public override void ExecuteTask()
        {
            try
            {

                Agent.App.log.Debug("eAU Antworten werden ausgewertet ...");

                // Both contexts are disposed at the end of the pass; db gets a final SaveChanges
                // only after the eAU context has been disposed.
                using (var db = App.CreatePublicCtx())
                {
                    using (ContextEAU contextEAU = new ContextEAU(App.InitConnectionEAU()))
                    {
                        // Look-back defaults to 14 days when the eAU settings table has no row;
                        // with 14, firstDay is today minus 14 days, and sick leaves that ended
                        // earlier are not read again.
                        int MaxDaysBeforeToday = 14;
                        tblSETTING setting = contextEAU.tblSETTINGS.FirstOrDefault();
                        if (setting != null)
                        {
                            MaxDaysBeforeToday = setting.MaxDaysBeforeToday;
                        }
                        DateTime firstDay = DateTime.Today.AddDays(-MaxDaysBeforeToday);
                        // The sick leaves are materialized first, so further queries on contextEAU
                        // can run while this loop is under way; sick leaves without a From date
                        // are not processed.
                        foreach (var sickLeave in contextEAU.viewSICKLEAVEs.Where(t => t.To >= firstDay && t.From != null).ToList())
                        {
                            // The eAU sick leave points to the time card illness through
                            // IdOriginal, and a sick leave with no matching illness is skipped
                            // entirely.
                            var illness = db.tblILLNESS.Where(t => t.Id == sickLeave.IdOriginal).FirstOrDefault();
                            if(illness != null)
                            {
                                // changeOccured triggers a single booking rebuild per illness, and
                                // createdIllnessId keeps only the Id of the last state created or
                                // cancelled, so one notification is sent per illness.
                                Boolean changeOccured = false;
                                int createdIllnessId = 0;
                                Agent.App.log.Debug("Sickleave Id " + sickLeave.Id.ToString());
                                foreach (ltblSICKLEAVE_RESPONSE response in contextEAU.ltblSICKLEAVE_RESPONSE.Where(t => t.refSickLeave == sickLeave.Id).ToList())
                                {
                                    // A response with refStorno cancels the earlier response it
                                    // references, and that cancellation has to be applied to the
                                    // illness state imported from it.
                                    if (response.refStorno != null)
                                    {
                                        Agent.App.log.Debug(" Storno von " + response.refStorno.Value.ToString());
                                        // When the referenced response no longer exists, this
                                        // storno response changes nothing.
                                        ltblSICKLEAVE_RESPONSE ltblSICKLEAVE_RESPONSE_STORNO = contextEAU.ltblSICKLEAVE_RESPONSE.Where(t => t.Id == response.refStorno.Value).FirstOrDefault();
                                        if(ltblSICKLEAVE_RESPONSE_STORNO != null)
                                        {
                                            // Only states with eState 4 are considered for
                                            // cancellation.
                                            foreach (ltblILLNESS_STATE state in illness.ltblILLNESS_STATE.Where(t => t.eState == 4).ToList())
                                            {
                                                Boolean foundForDelete = false;
                                                if (state.From != null)
                                                {
                                                    // A state counts as the import of the referenced
                                                    // response when both were created less than 30
                                                    // seconds apart and their periods match; for
                                                    // example, Created values 25 seconds apart with
                                                    // equal From and To match, while 31 seconds apart do
                                                    // not.
                                                    if ((Math.Abs((state.Created - ltblSICKLEAVE_RESPONSE_STORNO.Created).TotalSeconds) < 30)
                                                       && state.From == ltblSICKLEAVE_RESPONSE_STORNO.From
                                                           && state.To == ltblSICKLEAVE_RESPONSE_STORNO.To)
                                                    {
                                                        foundForDelete = true;
                                                    }
                                                }
                                                else
                                                {
                                                    // For a state without a start date only To is
                                                    // compared, next to the 30-second creation window.
                                                    if ((Math.Abs((state.Created - ltblSICKLEAVE_RESPONSE_STORNO.Created).TotalSeconds) < 30)
                                                       && state.To == ltblSICKLEAVE_RESPONSE_STORNO.To
                                                       )

                                                    {
                                                        foundForDelete = true;
                                                    }
                                                }


                                                // States that are already cancelled are skipped, so
                                                // a later run neither sets StornoDate again nor
                                                // counts a change.
                                                if (foundForDelete&& !state.Storno)
                                                {
                                                    Agent.App.log.Debug(" ltblILLNESS_STATE wird storniert " + state.Id.ToString());
                                                    state.Storno = true;
                                                    // The cancellation date is the Created time of the
                                                    // storno response, not the time of this run.
                                                    state.StornoDate = response.Created;
                                                    changeOccured = true;

                                                    Agent.App.log.Debug(" ltblILLNESS_STATE Storno sichern in DB " + state.Id.ToString());
                                                   
                                                    // Each cancellation is saved on its own before the
                                                    // loop moves on.
                                                    db.SaveChanges();
                                                    Agent.App.log.Debug(" ltblILLNESS_STATE Storno wurde gesichert in DB " + state.Id.ToString());
                                                    createdIllnessId = state.Id;
                                                }
                                            }
                                        }
                                        
                                    }
                                    else
                                    {
                                        // Duplicates are searched only among the illness states
                                        // with the same eState as the response.
                                        Boolean alreadyExists = false;
                                        foreach (ltblILLNESS_STATE state in illness.ltblILLNESS_STATE.Where(t => t.eState == response.eState).ToList())
                                        {

                                            // For these states a Created time less than 30 seconds
                                            // from the response's Created time is enough to count
                                            // as already imported; an eState not listed here or
                                            // under 4 below never counts as existing.
                                            if ((state.eState == 2) || (state.eState == 3) || (state.eState == 1) || (state.eState == 8)|| (state.eState == 7) || (state.eState == 5))
                                            {
                                                if (Math.Abs((state.Created - response.Created).TotalSeconds) < 30)
                                                {
                                                    alreadyExists = true;
                                                }
                                            }
                                            // For eState 4 the period must also match, comparing
                                            // only To when the state has no From, just as in the
                                            // storno branch above.
                                            if (state.eState == 4)
                                            {
                                                if (state.From != null)
                                                {
                                                    if (Math.Abs((state.Created - response.Created).TotalSeconds) < 30 && state.From == response.From && state.To == response.To)
                                                    {
                                                        alreadyExists = true;
                                                    }
                                                }
                                                else
                                                {
                                                    if (Math.Abs((state.Created - response.Created).TotalSeconds) < 30 && state.To == response.To)
                                                    {
                                                        alreadyExists = true;
                                                    }
                                                }
                                            }
                                        }
                                        if (!alreadyExists)
                                        {
                                            // A follow-up certificate with eState 4 and no start
                                            // date is given an extra eState 7 note, but only while
                                            // the illness has no initial eState 4 certificate
                                            // (FollowUp false).
                                            if (response.FollowUp != null && response.FollowUp == true && response.From == null && response.eState == 4)
                                            {
                                                // This check queries the database directly, so only
                                                // states that have already been saved count as an
                                                // initial certificate.
                                                if (!db.ltblILLNESS_STATE.Where(t => t.refIllness == illness.Id && t.eState == 4
                                                && t.FollowUp != null && t.FollowUp == false).Any())
                                                {
                                                    // The note is only added to the collection here; the
                                                    // SaveChanges after the response's own state is
                                                    // added stores both together.
                                                    illness.ltblILLNESS_STATE.Add(new ltblILLNESS_STATE
                                                    {
                                                        eState = 7,
                                                        Created = DateTime.Now,
                                                        From = null,
                                                        To = null,
                                                        FollowUp = null,
                                                        Description = "AU Folgebescheinigung erhalten ohne Beginndatum, es gibt jedoch bisher keine Erstbescheinigung mit einem Beginndatum. Solange keine Erstbescheinigung vorliegt wird das Datum der Feststellung als erster Tag der Arbeitsunfähigkeit angenommen.",
                                                        DiagnoseDate = null,
                                                        ArbeitsUnfall = null,
                                                        DArzt = null,
                                                        Unfall = null,
                                                        KHFrom = null,
                                                        KHTo = null,
                                                        Storno = false,
                                                        StornoDate = null,
                                                        refPerson = null
                                                    });
                                                }
                                            }
                                            // Descriptions longer than 1024 characters are cut to
                                            // their first 1024; null or empty descriptions are
                                            // copied unchanged.
                                            string description = response.Description;
                                            if (!string.IsNullOrEmpty(description))
                                            {
                                                if (description.Length > 1024)
                                                {
                                                    description = description.Substring(0, 1024);
                                                }
                                            }
                                            // The new state copies the period, follow-up flag,
                                            // diagnosis and accident fields of the response and
                                            // always starts as not cancelled with no refPerson.
                                            ltblILLNESS_STATE ltblILLNESS_STATE_NEW = new ltblILLNESS_STATE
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

                                            var asJson = JsonConvert.SerializeObject(ltblILLNESS_STATE_NEW);
                                            Agent.App.log.Debug("neuer IllnessState " + asJson);

                                            illness.ltblILLNESS_STATE.Add(ltblILLNESS_STATE_NEW);
                                            // The Id of the new state is read after SaveChanges,
                                            // once the database has assigned it, and is used for
                                            // the notification.
                                            db.SaveChanges();
                                            createdIllnessId = ltblILLNESS_STATE_NEW.Id;
                                            changeOccured = true;
                                        }
                                    }
                                    
                                }
                                // The rebuild runs once per illness, after all of its responses
                                // have been handled.
                                if (changeOccured)
                                    UpdateSickdays(db,illness);
                                if (createdIllnessId > 0)
                                {
                                    // The notification refers to the person of the illness and to
                                    // the last state created or cancelled for it.
                                    db.uspGenerateUserNotifications(illness.refPerson, (int)NotificationType.IllnessStateChange, createdIllnessId, string.Empty);
                                }
                            }


                           

                        }
                        // Error logs are handled whether or not any sick leave changed, and the
                        // list is materialized so its rows can be updated inside the loop.
                        List<tblERRORLOG> errorLogsToSend = contextEAU.tblERRORLOGs.Where(l => l.ErrorProcessed == false).ToList<tblERRORLOG>();
                        if(errorLogsToSend.Count > 0)
                        {
                            foreach(tblERRORLOG log in errorLogsToSend)
                            {
                                db.uspSendeAUErrorMail("timeCard AU Meldung", log.Description, log.ErrorDate);
                                // The processed flags are saved together after the loop, so an
                                // exception while mailing leaves every row unflagged and all of
                                // them are mailed again on the next run.
                                log.ErrorProcessed = true;
                            }
                            contextEAU.SaveChanges();
                        }
                    }
                    db.SaveChanges();
                }
            }
            catch (DbEntityValidationException ex)
            {
                // Collects the entity type, entity state and every property error into a single
                // log message, because ex.Message alone does not contain the failing properties.
                string strMsg = ex.Message + "\n";
                foreach (var eve in ex.EntityValidationErrors)
                {
                    strMsg += string.Format("Entity of type \"{0}\" in state \"{1}\" has the following validation errors:",
                        eve.Entry.Entity.GetType().Name, eve.Entry.State);
                    foreach (var ve in eve.ValidationErrors)
                    {
                        strMsg += string.Format("- Property: \"{0}\", Error: \"{1}\"",
                            ve.PropertyName, ve.ErrorMessage);
                    }
                }

                Agent.App.log.Debug("DbEntityValidationException " + strMsg);
            }
            catch (Exception ex)
            {
                // Any other exception is only logged and ends this run; states saved before it
                // stay in the database.
                Agent.App.log.Debug("Auswertung der eAU Antworten gescheitert..." + ex);
            }
        }


        /// <summary>
        /// Rebuilds the illness day bookings of one illness: it opens the period from the illness
        /// start if that period is closed, removes the earlier illness bookings after the close
        /// date, books every working day named in the illness messages with an eAU state, then
        /// restores the close date and recalculates the person's daily balance.
        /// </summary>
        static void UpdateSickdays(CtxTcPublic db, tblILLNESS illness)
        {
            // First() throws when the settings key or its row is missing, and ExecuteTask's catch
            // blocks then end the whole run.
            string keyCloseDate = db.viewSettingsKeyname.Select(t => t.KeyCloseDate).First();
            DateTime? newCloseDay = db.tblSETTINGS.Where(t => t.Key == keyCloseDate).Select(t => t.DateValue).First();
            DateTime? originalCloseDay = newCloseDay;

            // A missing close date is treated as today, so only days from tomorrow onward are
            // rebuilt.
            if (newCloseDay == null)
                newCloseDay = DateTime.Today;
            DateTime? oldCloseDay = newCloseDay;

            // When the illness starts on or before the day after the close date, the close date is
            // moved to the last day of the month before the illness start month; for example, an
            // illness starting on the 10th of a month gives the last day of the previous month.
            if (illness.From != null && (newCloseDay.Value.AddDays(1) >= illness.From.Value))
            {
                newCloseDay = new DateTime(illness.From.Value.Year, illness.From.Value.Month, 1);
                newCloseDay = newCloseDay.Value.AddDays(-1);
                db.uspSetCloseDate(newCloseDay, false);
            }
            // Every removal and new booking below is limited to days from closeDayNext onward.
            DateTime closeDayNext = newCloseDay.Value.AddDays(1);
            // Removes this person's bookings with eType 20 after the close date whose first
            // illness-booking row points to this illness; bookings linked to other illnesses are
            // kept.
            foreach (tblBOOKING booking in db.tblBOOKING.Where(t => t.refPerson == illness.refPerson && t.eType == 20 && t.BookingTime >= closeDayNext).ToList())
            {
                var ills = booking.tblILLNESS_BOOKING.FirstOrDefault();
                if (ills != null && ills.refIllness == illness.Id)
                {

                    db.tblBOOKING.Remove(booking);
                }


            }

            // dtList collects the days named by the illness messages and decides which days are
            // booked; followupList collects the days covered by active eState 4 or 5 states and
            // decides their eAU state.
            List<DateTime> dtList = new List<DateTime>();
            List<DateTime> followupList = new List<DateTime>();


            int personId = illness.refPerson;
            tblPERSON person = db.tblPERSON.Where(t => t.Id == personId).FirstOrDefault();
            // Without a person the method stops here, before the SaveChanges below and before the
            // close date is reset.
            if (person == null)
                return;
            // MaxValue makes the first usable message always differ from dtStart.
            DateTime dtStart = DateTime.MaxValue;


            // Messages are read newest first. A message lacking From or To is skipped.
            foreach (ltblILLNESS_MESSAGE msg in illness.ltblILLNESS_MESSAGE.OrderByDescending(t => t.Id))
            {
                if (msg.From == null)
                {
                    continue;
                }

                if (msg.To == null)
                {
                    continue;
                }


                // A message whose From equals the From of the last expanded message is not
                // expanded; for two messages with the same start, only the newer one's range is
                // booked.
                if (msg.From != dtStart)
                {
                    dtStart = msg.From.Value;
                    // The range runs over whole days and includes both From and To, and a day
                    // already in the list is not added twice.
                    for (DateTime dtTemp = msg.From.Value.Date; dtTemp <= msg.To.Value.Date; dtTemp = dtTemp.AddDays(1))
                    {
                        if (!dtList.Contains(dtTemp))
                            dtList.Add(dtTemp);
                    }
                }

            }

            // Cancelled states and states with other eState values do not add covered days.
            foreach (ltblILLNESS_STATE state in illness.ltblILLNESS_STATE.Where(t => t.Storno == false && (t.eState == 5 || t.eState == 4)))
            {
                var dtFrom = state.From;
                if (dtFrom == null)
                {
                    // A state without a start date gets one from the illness's other certificates,
                    // or keeps none and is skipped.
                    dtFrom = DateFromReplace(db, illness.Id, state.To);
                }

                if (dtFrom != null)
                {
                    if (state.To != null)
                    {
                        // Covered days run from the start date to To inclusive, each stored once.
                        for (DateTime dtTemp = dtFrom.Value; dtTemp <= state.To.Value; dtTemp = dtTemp.AddDays(1))
                        {
                            if (!followupList.Contains(dtTemp))
                                followupList.Add(dtTemp);
                        }
                    }
                }
            }

            DateTime datum = DateTime.Today;
            // Only days after the close date are booked. datum ends as the earliest booked
            // working day and starts the balance recalculation; it stays today when nothing is
            // booked.
            foreach (DateTime dt in dtList.Where(t => t >= closeDayNext))
            {

                int iPercent = 0;
                // iPercent receives the share of the day left after holidays and is only used when
                // the day is a working day.
                if (IsWorkingDay(db, person, dt, out iPercent))
                {
                    if (datum > dt)
                    {
                        datum = dt;
                    }
                    tblBOOKING booking = new tblBOOKING();
                    // Each sick day is booked at 17:59:59 of that day.
                    booking.BookingTime = dt.AddHours(18).AddSeconds(-1);
                    booking.eType = (int)eBookingType.Illness;
                    booking.refPerson = personId;
                    booking.eSubSystem = (int)eSubSystem.Internal;

                    tblBOOKING_EXT booking_Ext = new tblBOOKING_EXT
                    {
                        refExecutingPerson = null,
                        Description = "#SICKNOTE#"

                    };


                    // eAUstate stays 1 when eAU is not allowed for the illness; otherwise it is 2
                    // for days covered by an active eState 4 or 5 state and 3 for all other days.
                    int eAUstate = 1;
                    if (illness.eAUAllowed != null)
                    {
                        if (followupList.Contains(dt))
                        {
                            eAUstate = 2;
                        }
                        else
                        {
                            eAUstate = 3;
                        }
                    }



                    tblILLNESS_BOOKING ills = new tblILLNESS_BOOKING
                    {
                        refIllness = illness.Id,
                        eAUState = eAUstate
                    };
                    // Without the absence referenced by the illness no booking is created for this
                    // day, although datum has already been moved to it.
                    tblABSENCE absence = db.tblABSENCE.Where(t => t.Id == illness.refAbsence).FirstOrDefault();
                    if (absence != null)

                    {
                        tblABSENCE_BOOKING booking_absence = new tblABSENCE_BOOKING
                        {
                            Duration = 0,
                            StartTime = null,
                            IsWorkingTime = absence.IsWorkingTime,
                            refAbsence = absence.Id,
                            eDurationState = 4 // FULL (Ganzer Tag)
                        };
                        // A full remaining share books a full day, 50 books a half day, and any
                        // other share is stored in Duration as minutes; for example, a 25 percent
                        // holiday leaves 75, which is stored with eDurationState 2.
                        if (iPercent == 100)
                        {
                            booking_absence.Duration = 0;

                            booking_absence.eDurationState = 4; //Ganzer Tag

                        }
                        else if (iPercent == 50)
                        {
                            booking_absence.Duration = 0;

                            booking_absence.eDurationState = 3; //Halber Tag
                        }
                        else
                        {
                            booking_absence.Duration = iPercent;
                            booking_absence.eDurationState = 2; //MINUTES


                        }
                        booking.tblABSENCE_BOOKING.Add(booking_absence);

                        booking.tblILLNESS_BOOKING.Add(ills);
                        booking.tblBOOKING_EXT.Add(booking_Ext);
                        db.tblBOOKING.Add(booking);
                    }
                }
            }

            // Saves the removals and new bookings before the close date is restored, because the
            // new bookings lie in the period that was opened above.
            db.SaveChanges();
            if (oldCloseDay != newCloseDay)
            {
                // Restores the value read at the start, which may be null, and only when the close
                // date was moved.
                db.uspSetCloseDate(originalCloseDay, false);
            }
            // The balance is recalculated from the earliest booked day up to 30 days after today.
            db.uspCalculateDailyBalance(personId, datum, DateTime.Today.AddDays(30), false);

        }

        /// <summary>
        /// Reports whether the person works on the given day and, through percent, how much of that
        /// day is still unallocated: matching holidays are subtracted from 100, and a day with
        /// share left counts as working when the person's working profile has a non-free entry for
        /// that weekday.
        /// </summary>
        private static bool IsWorkingDay(CtxTcPublic db, tblPERSON person, DateTime day, out int percent)
        {
            percent = 100;
            //100% default
            if (person != null)
            {

                tblTREC_PROFILE trecProfile = DbHelper.GetTRecProfile((TIMECARDEntities)db, person, day);
                if (trecProfile != null)
                {
                    //Prüfen auf Halbtage
                    tblSCHEDULE schedule = DbHelper.GetLastCreatedSchedule((TIMECARDEntities)db, trecProfile.Id, day, (int)eWorkingStateType.HolidayProfile);
                    if (schedule != null)
                    {
                        tblHOLIDAY_PROFILE holidayProfile = schedule.tblHOLIDAY_PROFILE.FirstOrDefault();
                        if (holidayProfile != null)
                        {
                            // Each free, vacation, working-free, exam or Bildungsurlaub entry on
                            // that date lowers percent by its own Percent; two 50 percent entries
                            // bring it to 0.
                            foreach (tblHOLIDAY tblHOLIDAY in holidayProfile.tblHOLIDAY.Where(t => t.CalendarDate == day && (t.eType == (int)eHolidayType.Free ||  t.eType == (int)eHolidayType.Vacation || t.eType == (int)eHolidayType.WorkingFree || t.eType== (int)eHolidayType.Exam || t.eType == (int)eHolidayType.Bildungsurlaub)).ToList())
                                percent = percent - tblHOLIDAY.Percent; ;
                        }
                    }
                    // A day fully or over-covered by holidays (percent 0 or less) is never a
                    // working day and returns false without reading the working profile.
                    if (percent > 0)
                    {
                        //und prüfen auf Arbeitstag
                        schedule = DbHelper.GetLastCreatedSchedule((TIMECARDEntities)db, trecProfile.Id, day, (int)eWorkingStateType.WorkingProfile);
                        if (schedule != null)
                        {

                            tblWORKING_PROFILE workingProfile = schedule.tblWORKING_PROFILE.FirstOrDefault();
                            if (workingProfile != null)
                            {
                                // Each weekday maps to one bit, Sunday lowest through Saturday
                                // highest, matching WeekDayMask on the working-day rows.
                                int weekDayMask = 0;
                                switch (day.DayOfWeek)
                                {
                                    case DayOfWeek.Sunday:
                                        weekDayMask = 0x1; break; //1
                                    case DayOfWeek.Monday:
                                        weekDayMask = 0x2; break; //2
                                    case DayOfWeek.Tuesday:
                                        weekDayMask = 0x4; break; //4
                                    case DayOfWeek.Wednesday:
                                        weekDayMask = 0x8; break; //8
                                    case DayOfWeek.Thursday:
                                        weekDayMask = 0x10; break; //16
                                    case DayOfWeek.Friday:
                                        weekDayMask = 0x20; break; //32
                                    case DayOfWeek.Saturday:
                                        weekDayMask = 0x40; break; //64
                                }

                                // The first working-day row whose mask contains the day's bit
                                // decides, and it counts only when it is not marked as a day off.
                                tblWORKING_DAY workDay = workingProfile.tblWORKING_DAY.Where(t => (t.WeekDayMask & weekDayMask) != 0).FirstOrDefault();
                                if (workDay != null)
                                {
                                    if (!workDay.IsDayOff)
                                        return true;
                                }
                            }

                        }
                    }
                }

            }
            // Every missing person, profile, schedule or working-day row ends here with false,
            // while percent keeps whatever value was computed.
            return false;
        }



        /// <summary>
        /// Supplies a start date for a certificate that has none, and returns null when the
        /// certificate has no end date either.
        /// </summary>
        private static DateTime? DateFromReplace(CtxTcPublic db, int refIllness, DateTime? To)
        {
            if (To == null)
                return null;
            DateTime? result = null;
            //Prüfen auf vorhandenen AU Beginn
            result = db.ltblILLNESS_STATE.Where(t => t.refIllness == refIllness && t.eState == 4
                    && t.FollowUp != null && t.FollowUp == false && t.From != null && t.From.Value <= To.Value).OrderByDescending(t => t.Id).Select(t => t.From).DefaultIfEmpty(null).FirstOrDefault();

            // Without a usable initial certificate, the diagnosis date of the earliest follow-up
            // eState 4 certificate is used instead, matching the text of the eState 7 note added
            // in ExecuteTask.
            if (result == null)
            {
                result = db.ltblILLNESS_STATE.Where(t => t.refIllness == refIllness && t.eState == 4
                    && t.FollowUp != null && t.FollowUp == true).OrderBy(t => t.Id).Select(t => t.DiagnoseDate).DefaultIfEmpty(null).FirstOrDefault();
            }
            return result;
        }

    }


}

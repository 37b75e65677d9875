/*
 * Recalculates daily balances for every employee who is not deleted and has UseEmployeeLicense
 * set, through stored procedures, and uses a settings row as a shared "calculation running" flag,
 * progress counter and abort switch. RecalculateDailyBalances checks that flag with
 * IsCalculationRunning, sets it, and collects the person ids. It may move the month-end close
 * date, then runs the balance procedure and the nightly notification check for each person. After
 * that it runs the inconsistency and unconfirmed-illness checks and finally clears the flag. Each
 * stage opens its own short-lived context from the Application, so no tracked entity is shared
 * across stages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brabenia.TimeCard.EntityFramework;

using NLog;
using Brabenia.TimeCard.Core;
using Newtonsoft.Json;
using System.Data.Entity;
using System.Diagnostics;

namespace TcCore.Calculations
{
    public class DataBaseFunctions
    {
        /// <summary>
        /// One logger for the whole class; several branches test IsInfoEnabled or IsDebugEnabled to
        /// skip timing and serialization work.
        /// </summary>
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();



        /// <summary>
        /// Opens its own plain context and disposes it once the overload below has returned.
        /// </summary>
        public static bool IsCalculationRunning(Brabenia.TimeCard.Core.Application App)
        {
            using (TIMECARDEntities con = App.CreateTIMECARDEntitiesPlain())
            {

                return IsCalculationRunning(con);
            }
        }



        /// <summary>
        /// Returns true only when the flag row exists, is set, and the balance procedure ran within
        /// the last eleven minutes. An older flag is cleared here. Any exception gives false.
        /// </summary>
        public static bool IsCalculationRunning(Brabenia.TimeCard.EntityFramework.TIMECARDEntities con)
        {
            try
            {  
                // The settings key is read from the CalculationCurrentlyRunning column of the
                // first viewSettingsKeyname row; if no settings row has that key, the result is
                // false.
                tblSETTINGS ts = con.tblSETTINGS.Where(sett => sett.Key.Equals(con.viewSettingsKeyname.FirstOrDefault().CalculationCurrentlyRunning)).FirstOrDefault();
                if (ts != null)
                {
                    if (ts.BooleanValue.GetValueOrDefault(false))
                    {
                        DateTime? val = null;
                        try
                        {
                             // A failure here is logged and leaves val null, which the next check
                             // treats as not running.
                             val = con.uspGetDateOfLastExecutionOfProcedure("uspCalculateDailyBalance").Cast<DateTime?>().FirstOrDefault();
                        }
                        catch(Exception e)
                        {
                            log.Fatal(JsonConvert.SerializeObject(e));
                        }
                        // With no recorded execution the method reports not running but leaves the
                        // flag set.
                        if (val == null) { return false; }

                        // Example: at 10:30 a last execution at 10:18 is 12 minutes old and the
                        // flag is reset; one at 10:20 is 10 minutes old and counts as running.
                        if (val <= DateTime.Now.AddMinutes(-11))
                        {
                            log.Fatal("Calculation reseting...");
                            // The row is queried again before being set to false, then saved in
                            // the same context.
                            ts = con.tblSETTINGS.Where(sett => sett.Key.Equals(con.viewSettingsKeyname.FirstOrDefault().CalculationCurrentlyRunning)).FirstOrDefault();
                            ts.BooleanValue = false;
                            con.SaveChanges();
                            return false;
                        }
                        else
                        {
                            log.Fatal("Calculation is Running.");
                            return true;
                        }        
                       
                    }
                    else
                    {
                        
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // Serializing the exception can fail too, so the fallback logs both the serializer
                // error and the original one at Debug level.
                try
                {
                    log.Fatal("IsCalculationRunning:\n" + JsonConvert.SerializeObject(e));
                }
                catch (Exception se)
                {
                    log.Debug(se, "Serializing error:");
                    log.Debug(e, "Real error");
                }
                return false;
            }
        }
        /// <summary>
        /// A CalculationCurrentlyRunningException is the only failure passed to the caller; all
        /// others are logged, and the running flag is then cleared. withClosing enables both
        /// close-date passes.
        /// </summary>
        public static void RecalculateDailyBalances(Brabenia.TimeCard.Core.Application App,bool withClosing)
        {
            tblSETTINGS ts = null;
            try
            {
                Brabenia.TimeCard.Core.CheckNotifications chkNc;

                // Filled in the first context and read after it is disposed; time_marks gets one
                // duration per successful person, but only while Info logging is on.
                List<int> para_rf_list = new List<int>();
                List<long> time_marks = new List<long>();

                using (TIMECARDEntities con = App.CreateTIMECARDEntitiesPlain())
                {
                    // IsCalculationRunning opens a second, separate context; the flag is then
                    // written through this one.
                    if (!IsCalculationRunning(App))
                    {
                        log.Debug("Aufruf Saldenberechnung");

                        ts = con.tblSETTINGS.Where(sett => sett.Key.Equals(con.viewSettingsKeyname.FirstOrDefault().CalculationCurrentlyRunning)).FirstOrDefault();
                        // Marks the run as started: IntValue 0 clears any abort request, and
                        // StringValue starts the "done|total" progress text.
                        ts.BooleanValue = true;
                        ts.IntValue = 0;
                        ts.StringValue = "0|0";
                        ts.TimestampValue = DateTime.Now;
                        con.SaveChanges();


                        // Untracked query ordered by refPerson, so people are processed in
                        // ascending id order.
                        para_rf_list = ((from t in con.tblEMPLOYEE.AsNoTracking() where (!t.tblPERSON.Deleted && t.UseEmployeeLicense == true) orderby t.refPerson select t.refPerson).ToList());
                    }
                    else
                    {
                        log.Debug("Aufruf Saldenberechnung abgebrochen: Läuft derzeit");
                        // Caught and rethrown below, so the flag-reset block at the end is never
                        // reached and the flag of the other run stays as it is.
                        throw new CalculationCurrentlyRunningException("Calculation Currently Running");
                    }

                }
                using (TIMECARDEntities con = App.CreateTIMECARDEntitiesPlain())
                {
                    bool closingAutomatic = false;
                    var key = con.viewSettingsKeyname.FirstOrDefault().KeyMonthEndClosingAutomatic;

                    tblSETTINGS closing = con.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(key));
                    if (closing != null)
                    {
                        if (closing.BooleanValue.HasValue)
                        {
                            closingAutomatic = closing.BooleanValue.Value;
                        }
                    }
                    // Both must be true; the non-short-circuit & makes no difference with plain
                    // bools.
                    if (closingAutomatic & withClosing)
                    {
                        DateTime firstdayofmonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                        // Any day in April gives the first of April, then the first of March, then
                        // the last second of February as closeto.
                        DateTime closeto = firstdayofmonth.AddMonths(-1).AddSeconds(-1);

                        string keyCloseDate = (from t in con.viewSettingsKeyname select t.KeyCloseDate).First();
                        tblSETTINGS s = (from t in con.tblSETTINGS where t.Key == keyCloseDate select t).First();
                        // A null DateValue makes the < comparison false, so the null test is
                        // needed. A close date already at or past closeto is left as it is.
                        if (s.DateValue < closeto || s.DateValue == null)
                        {
                            log.Debug("Setze neuen Monatsabschluss auf " + closeto.ToString());
                            con.uspSetCloseDate(closeto, false);

                        }

                    }
                }
                // One CheckNotifications instance is reused for every person.
                chkNc = new Brabenia.TimeCard.Core.CheckNotifications();
                log.Info("Liste der Personen vorhanden, Anzahl Personen: " + para_rf_list.Count.ToString());
                log.Info("Starte Berechnung");
                int counter = 0;
                bool abort = false;
                foreach (int pid in para_rf_list)
                {
                    int fetchDaysInFuture = 30;
                    using (TIMECARDEntities con = App.CreateTIMECARDEntitiesPlain())
                    {

                        // DefaultIfEmpty(30) covers a missing settings row; GetValueOrDefault(30)
                        // covers a row whose IntValue is null.
                        fetchDaysInFuture = con.tblSETTINGS.Where(sett => sett.Key.Equals(con.viewSettingsKeyname.FirstOrDefault().KeyBalanceFuture)).Select(t => t.IntValue).DefaultIfEmpty(30).FirstOrDefault().GetValueOrDefault(30);
                        ts = con.tblSETTINGS.Where(sett => sett.Key.Equals(con.viewSettingsKeyname.FirstOrDefault().CalculationCurrentlyRunning)).FirstOrDefault();
                        // IntValue 1 is read as an abort request; the loop stops before this
                        // person, and the follow-up checks below are skipped.
                        if (ts.IntValue != null && ts.IntValue.Value == 1)
                        {
                            abort = true;
                            break;
                        }

                        // Written before this person is processed, e.g. "3|120" while the fourth
                        // of 120 people is about to run.
                        ts.StringValue = counter.ToString() + "|" + para_rf_list.Count().ToString();
                        con.SaveChanges();
                    }

                    // Up to five attempts per person. Success sets tryCnt to 5, and the increment
                    // below then ends the loop. After five failures the person is skipped and
                    // counter still advances.
                    int tryCnt = 0;
                    while (tryCnt < 5)
                    {
                        try
                        {
                            log.Debug("Nächste Person ...");

                            Stopwatch sw = null;
                            using (TIMECARDEntities con = App.CreateTIMECARDEntitiesPlain())
                            {
                                if (log.IsInfoEnabled)
                                {
                                    sw = new Stopwatch();
                                    sw?.Start();
                                }


                                DateTime endDay = DateTime.Now.AddDays(fetchDaysInFuture);
                                // Recalculates from the fixed start date up to now plus
                                // fetchDaysInFuture days.
                                con.uspCalculateDailyBalance(pid, new DateTime(2000, 1, 1), endDay, false);
                                if (log.IsInfoEnabled)
                                {
                                    sw?.Stop();
                                }
                                // Runs in the same context after the procedure; an exception here
                                // also leads to a retry, which runs the procedure again.
                                chkNc.NightlyCheck(con, pid);

                            }
                            if (log.IsInfoEnabled)
                            {
                                log.Info("Saldenberechnung für id = " + pid + " erfolgreich in " + sw?.ElapsedMilliseconds + " msec");
                                try
                                {
                                    // sw is only non-null when Info logging is on, which this
                                    // block already requires; any failure adding the value is
                                    // ignored.
                                    time_marks.Add(sw.ElapsedMilliseconds);
                                }
                                catch
                                {
                                    // do nothing
                                }
                            }
                            tryCnt = 5; // erfolgreich abbrechen
                        }
                        catch (Exception e)
                        {
                            log.Info("Saldenberechnung für id = " + pid + " fehlgeschlagen " + e);
                        }
                        tryCnt++;
                    }

                    counter++;
                }
                log.Info("Saldenberechnung beendet");

                if (log.IsInfoEnabled)
                {
                    // The average uses integer division; an empty list yields 0 for both the
                    // average and the total.
                    log.Info("Saldenberechnung für alle Durchschnitt: " + calculateAverage(time_marks) + " msec");
                    log.Info("Saldenberechnung für alle Gesamtzeit: " + calculateSummary(time_marks) + " msec");
                    // Max and Min throw on an empty sequence, hence the guard.
                    if (time_marks.Any())
                    {
                        log.Info("Saldenberechnung für alle Max: " + time_marks.Max() + " msec");
                        log.Info("Saldenberechnung für alle Min: " + time_marks.Min() + " msec");
                    }
                }

                // Skipped after an abort; the running flag is still cleared at the end.
                if (!abort)
                {
                    CheckInconsistentBookings(App);
                    log.Info("Inkonsistenzprüfung durchgeführt");

                    CheckUnconfirmedIllness(App);
                    log.Info("Prüfung auf unbestätigte Krankmeldungen durchgeführt");


                    try
                    {
                        // This second pass depends only on withClosing, not on the
                        // automatic-closing setting, and uses the same comparison as the first
                        // pass.
                        if (withClosing)
                        {
                            using (TIMECARDEntities con = App.CreateTIMECARDEntitiesPlain())
                            {

                                DateTime firstdayofmonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                                DateTime closeto = firstdayofmonth.AddMonths(-1).AddSeconds(-1);

                                string keyCloseDate = (from t in con.viewSettingsKeyname select t.KeyCloseDate).First();
                                tblSETTINGS s = (from t in con.tblSETTINGS where t.Key == keyCloseDate select t).First();
                                if (s.DateValue < closeto || s.DateValue == null)
                                {
                                    log.Debug("Setze neuen Monatsabschluss auf " + closeto.ToString());
                                    con.uspSetCloseDate(closeto, false);

                                }

                            }
                        }
                    }
                    catch (Exception e1)
                    {
                        // A close-date failure is logged here so that the balance run itself still
                        // counts as finished.
                        log.Fatal("CloseDate: " + JsonConvert.SerializeObject(e1));
                    }
                }
            }
            catch (CalculationCurrentlyRunningException cre)
            {
                throw cre;
            }
            catch (Exception e)
            {
                // Logged and swallowed; execution continues to the flag reset.
                log.Fatal("Saldenberechnung: " + JsonConvert.SerializeObject(e));
            }
            // Reached after success, after an abort and after a general failure, so the flag does
            // not stay set and block later runs.
            try
            {
                using (TIMECARDEntities con = App.CreateTIMECARDEntitiesPlain())
                {

                    ts = con.tblSETTINGS.Where(sett => sett.Key.Equals(con.viewSettingsKeyname.FirstOrDefault().CalculationCurrentlyRunning)).FirstOrDefault();
                    ts.BooleanValue = false;
                    con.SaveChanges();
                }
            }
            catch (Exception e)
            {
                log.Fatal(e, "Saldenberechnung cant reset currently running:\n" + JsonConvert.SerializeObject(e));
            }
        }




        /// <summary>
        /// Integer mean that truncates, e.g. 100 and 101 give 100; returns 0 for an empty list.
        /// </summary>
        private static long calculateAverage(List<long> marks)
        {
            long sum = 0;
            if (marks.Count() == 0) { return sum; }

            foreach (long mark in marks)
            {
                sum += mark;
            }

            return sum / marks.Count();
        }

        /// <summary>
        /// Plain total of all marks; 0 for an empty list.
        /// </summary>
        private static long calculateSummary(List<long> marks)
        {
            long sum = 0;

            foreach (long mark in marks)
            {
                sum += mark;
            }

            return sum;
        }
        /// <summary>
        /// Starts the calculation on a new task and returns at once. The Task is not returned, and
        /// every exception, including CalculationCurrentlyRunningException, is swallowed inside it.
        /// </summary>
        public static void RecalculateDailyBalancesAsync(Brabenia.TimeCard.Core.Application App, bool withClosing)
        {
            Task t = new Task(() =>
            {
                try
                {
                    RecalculateDailyBalances(App, withClosing);
                    log.Debug("Saldenberechnung erfolgreich...");
                }
                catch 
                {
                
                }

            });

            t.Start();
        }



        /// <summary>
        /// Funktion die Inkonsistenzen prüft und gleich Benachrichtigungen auslöst
        /// </summary>
        public static void CheckInconsistentBookings(Brabenia.TimeCard.Core.Application App)
        {
            // Failures are logged and not rethrown, so RecalculateDailyBalances goes on to the
            // illness check.
            try
            {
                log.Debug("Benachrichtigung über inkonsistente Buchungen");
                using (TIMECARDEntities con = App.CreateTIMECARDEntitiesPlain())
                {
                    var today = DateTime.Now.Date;
                    // The window covers the two days before today; today itself is excluded.
                    var todayminus2 = today.AddDays(-2);


                    var baseq = from incoq in con.viewDAILY_INCONSISTENT
                                where incoq.BalanceDate >= todayminus2 && incoq.BalanceDate < today
                                select incoq;

                     var inconsistent_notifications_base = baseq.ToList();
                    
                    // Keeps only rows whose BalanceDate equals today shifted back by the profile's
                    // BeginAddHours, minus one day, truncated to a date. With 0 hours that is
                    // yesterday; with 6 hours, today minus 6h is the previous evening, so the
                    // match is two days ago; with -6 hours it is yesterday.
                    var query = from incoq in baseq
                                join wp in con.tblWORKING_PROFILE on incoq.refWorkingProfile equals wp.Id
                                where DbFunctions.TruncateTime(DbFunctions.AddDays(DbFunctions.AddHours(today, -wp.BeginAddHours), -1)) == incoq.BalanceDate

                                select new { incoq.refPerson, incoq.Id, incoq.BalanceDate, day = DbFunctions.TruncateTime(DbFunctions.AddDays(DbFunctions.AddHours(today, -wp.BeginAddHours), -1)) };


                    var inconsistent_notifications = query.OrderBy(inco => inco.BalanceDate).ToList();

                    if (log.IsDebugEnabled) { log.Debug("Generate Inconotification for: " + JsonConvert.SerializeObject(inconsistent_notifications)); }

                    foreach (var inconsistent_booking in inconsistent_notifications)
                    {
                        // One notification of type 4 per matching row, keyed by the inconsistent
                        // row's Id.
                        con.uspGenerateUserNotifications(inconsistent_booking.refPerson, 4, inconsistent_booking.Id, string.Empty);

                    }

                }

            }
            catch (Exception e)
            {
                log.Fatal("Inkonsistensbenachrichtigung Exception " + e);
            }

        }


        /// <summary>
        /// Funktion die offene Krankmeldungen mit einer gewissen Mindestlaufzeit ( aus der TC3.EXE ) in den Status unbestätigt überführt ( auch von der TC3.EXE )
        /// </summary>
        public static void CheckUnconfirmedIllness(Brabenia.TimeCard.Core.Application App)
        {
            try
            {
                using (TIMECARDEntities con = App.CreateTIMECARDEntitiesPlain())
                {
                    // Seven days unless the eAUOverdue setting supplies an IntValue.
                    int offsetdays = 7;
                    var param = con.uspGetSettings(con.viewSettingsKeyname.FirstOrDefault().eAUOverdue).FirstOrDefault();
                    if (param != null && param.IntValue != null) offsetdays = param.IntValue.Value;

                    // With the default of 7, only bookings whose time is before midnight seven
                    // days ago qualify.
                    DateTime overdueDate = DateTime.Today.AddDays(-offsetdays);

                    List<int> dones = new List<int>();

                    // The list is materialized first, so SaveChanges and procedure calls inside
                    // the loop run on the same context without an open reader.
                    foreach (viewABSENCE_BOOKING_ILL illBooking in (from t in con.viewABSENCE_BOOKING_ILL where t.BookingTime < overdueDate && t.eAUState == 3 select t).ToList() )
                    {
                        DateTime illDay = illBooking.BookingTime.Date;

                        // Matches the first non-cancelled illness with both bounds set whose range
                        // covers the booking's day.
                        tblILLNESS illEntry = (from t in con.tblILLNESS where t.refPerson == illBooking.refPerson && t.Cancellation == false && t.From.HasValue && t.To.HasValue && t.From.Value <= illDay && t.To.Value >= illDay select t).FirstOrDefault();

                        if (illEntry != null)
                        {
                            // Several bookings can fall inside one illness; dones makes sure each
                            // illness gets at most one new state and notification per run.
                            if (!dones.Contains(illEntry.Id))
                            {
                                dones.Add(illEntry.Id);

                                // The newest state by Created decides; an illness with no state
                                // rows is left unchanged.
                                ltblILLNESS_STATE laststate = illEntry.ltblILLNESS_STATE.OrderByDescending(t => t.Created).FirstOrDefault();
                                if (laststate != null)
                                {
                                    // Only adds state 6 when the newest state is not already 6, so
                                    // repeated runs do not stack duplicates.
                                    if (laststate.eState != 6) // eIllnessTypes.EmployeeUnconfirmed
                                    {
                                        ltblILLNESS_STATE newstate = new ltblILLNESS_STATE() { Created = DateTime.Now, eState = 6 };
                                        illEntry.ltblILLNESS_STATE.Add(newstate);

                                        // Saved before the notification so that newstate.Id holds
                                        // the key generated by the database.
                                        con.SaveChanges();

                                        // Notification type 14, referencing the new state row.
                                        con.uspGenerateUserNotifications(illBooking.refPerson, 14, newstate.Id, string.Empty);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are logged at Debug level only and swallowed.
                log.Debug("Überprüfung unbestätigte Krankmeldungen Exception " + e);
            }
        }





    }
}

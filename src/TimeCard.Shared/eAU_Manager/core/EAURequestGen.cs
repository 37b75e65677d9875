/*
 * Decides, for each recent sick leave, whether to queue a new eAU request row, cancel an earlier
 * unanswered one, or wait, and then hands off to a versioned generator that writes the request
 * XML. CreateXMLRequestFile always runs CheckIllnesses first. That method reads settings, sick
 * leaves, their day ranges, earlier requests and the response history, adds new request and
 * history rows to the context, and stores them all with a single SaveChanges at the end. Only
 * after that save does CreateXMLRequestFile choose EAURequestGenV1 or EAURequestGenV2, both of
 * which receive the same context.
 */
using eAU_DbMgr;
using eAU_Entity.EntityFramework;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO.Compression;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Xml.Serialization;

namespace eAU_Manager.core
{
    /// <summary>
    /// Generate EAU request XML file
    /// </summary>
    public class EAURequestGen
    {
        /// <summary>
        /// Generate request XML file with sick leaves to request
        /// </summary>
        /// <param name="db">EF entities</param>
        /// <returns>successful</returns>
        public static bool CreateXMLRequestFile(eAU_TIMECARDEntities db, bool test)
        {
            // Heute neue Krankmeldung?
            CheckIllnesses(db);

            // prüfe metohde
            tblSETTING setting = db.tblSETTINGS.FirstOrDefault();
            // The newer format applies from the eAU_2_0 date itself onward, because the comparison
            // is inclusive (>=). With no settings row, the V1 path is used.
            if(setting != null && DateTime.Today >= setting.eAU_2_0)
            {
                // neues Übertragungsformat
                return EAURequestGenV2.CreateXMLRequestFile(db, test);
            }
            // Reached when there is no settings row or today is still before the eAU_2_0 date.
            return EAURequestGenV1.CreateXMLRequestFile(db, test);
        }

        /// <summary>
        /// Shared static logger; the decision path for each sick leave is traced only at Debug
        /// level.
        /// </summary>
        static readonly NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Added to beginDate before comparing with today. With 1, a request whose begin date is
        /// yesterday or earlier may be queued today, but one beginning today may not.
        /// </summary>
        static readonly int waitDaysBeforeEUA = 1; // seit dem die anfrage gestellt wurde (vorher: FROM+1), erste abfrage nach 1 tag, eigentlich 1 kalendertag, bestätigung ist gleich

        /// <summary>
        /// For every sick leave in the lookback window, either cancels an unanswered request
        /// (cancelled sick leaves) or finds the first uncovered sick day and queues a request for
        /// it. Nothing is stored until the final SaveChanges, so an exception anywhere leaves the
        /// database untouched for this run.
        /// </summary>
        static void CheckIllnesses(eAU_TIMECARDEntities db)
        {
            // einstellungen laden
            int x = 14;
            // The default of 14 only survives when no settings row exists, and it is then raised
            // to 60 anyway. The effective window is the larger of MaxDaysBeforeToday and 60: a
            // setting of 30 gives 60, a setting of 90 gives 90.
            tblSETTING dbsetting = db.tblSETTINGS.FirstOrDefault();
            if (dbsetting != null)
                x = dbsetting.MaxDaysBeforeToday;
            if (x < 60) x = 60;

            DateTime um = DateTime.Today;
            // Sick leaves whose To lies on or after this date are checked. With x = 60, one that
            // ended 61 days ago is ignored.
            DateTime limitDate = um.AddDays(-x);

            // From must have a value, because it is read with .Value both below and when shifting
            // the begin date.
            foreach (viewSICKLEAVE sickLeave in db.viewSICKLEAVEs.Where(t => t.To >= limitDate && t.From.HasValue))
            {
                log.Debug("Überprüfe Krankheitsfall " + sickLeave.Id);

                string personalNoAlpha = sickLeave.PersonalNoAlpha;
                DateTime refDate = sickLeave.From.Value;

                // prüfe stornierung
                if (sickLeave.Storno || sickLeave.Cancellation)
                {
                    // A cancelled sick leave never gets a new request. Its only possible action is
                    // a cancellation (storno) request for an earlier request that is still open.
                    log.Debug("Stornierte Krankmeldung " + sickLeave.Id);

                    // gibt es ein bestehendes eAU request?
                    foreach (ltblSICKLEAVE_REQUEST sickLeaveRequest in db.ltblSICKLEAVE_REQUEST.Where(t => t.refSickleave == sickLeave.Id))
                    {
                        log.Debug("Request " + sickLeaveRequest.Id);
                        // wurde dieses bereits beantwortet? sonst muss das nachgesendet werden
                        bool nonYetResponse = false;
                        // A request with no response rows at all counts as open.
                        if (!sickLeaveRequest.tblEAU_RESPONSE.Any())
                        {
                            nonYetResponse = true;
                        }
                        else
                        {
                            // welches ist die letzte/aktuelle antwort?
                            // die ist entweder 4,7 (=unbeantwortet)
                            var response = sickLeaveRequest.tblEAU_RESPONSE.OrderByDescending(t => t.Id).FirstOrDefault();

                            // Only the newest response, by highest Id, decides. An earlier final
                            // answer followed by a later 4, 7 or 9 still counts as open.
                            if (response != null &&
                                response.AU_Kennzeichen.HasValue &&
                                (response.AU_Kennzeichen.Value == 4 || response.AU_Kennzeichen.Value == 7 || response.AU_Kennzeichen.Value == 9)) // oder 9 (= in weiterleitungsverfahren)
                            {
                                nonYetResponse = true;
                            }
                        }

                        if (nonYetResponse)
                        {
                            log.Debug("Request " + sickLeaveRequest.Id + " ist unbeantwortet ");
                            // gibt es bereits einen storno?
                            if (!db.ltblSICKLEAVE_REQUEST.Any(t => t.refStorno == sickLeaveRequest.Id))
                            {
                                // The Any check above runs against the saved rows and keeps a
                                // second cancellation from being queued for the same request on
                                // later runs.
                                log.Debug("Neue eAU Abfrage wird eingestellt. Diese storniert eine frühere Abfrage.");

                                // storniere mit dieser anfrage das vorherige request
                                ltblSICKLEAVE_REQUEST stornoRequest = new ltblSICKLEAVE_REQUEST()
                                {
                                    PersonalNoAlpha = personalNoAlpha,
                                    Begin = sickLeaveRequest.Begin,
                                    Created = DateTime.Now,
                                    refEAURequest = null,
                                    refSickleave = sickLeave.Id,
                                    refStorno = sickLeaveRequest.Id
                                };
                                // The cancellation is itself a request row: it copies the original
                                // Begin, and refStorno points at the cancelled request so that the
                                // check above finds it next time.
                                db.ltblSICKLEAVE_REQUEST.Add(stornoRequest);

                                // history-eintrag für gui
                                ltblSICKLEAVE_RESPONSE sickLeaveResponse = new ltblSICKLEAVE_RESPONSE()
                                {
                                    refSickLeave = sickLeave.Id,
                                    eState = (int)eAUKennzeichen.request,
                                    Created = DateTime.Now,
                                    From = sickLeaveRequest.Begin,
                                    To = null,
                                    Description = "Stornierung der bereits gestellten eAU Anfrage vom " + sickLeaveRequest.Created.ToString("dd.MM.yyyy HH:mm:ss")
                                };
                                // Adds a history row of kind request, which becomes the newest
                                // history entry for this sick leave.
                                db.ltblSICKLEAVE_RESPONSE.Add(sickLeaveResponse);
                            }
                            else
                                log.Debug("eAU Abfrage wurde bereits storniert.");

                            // At most one open request per cancelled sick leave is handled per
                            // run. Any further open requests are only reached on later runs, once
                            // this one already has its cancellation.
                            break;
                        }
                    }

                    // Skips the gap search below for cancelled sick leaves in every case.
                    continue;
                }

                // prüfe sende-erneut / spezialmodus
                tblSICKLEAVE tblsl = db.tblSICKLEAVEs.Where(t => t.Id == sickLeave.Id).FirstOrDefault();
                // SendAgain skips every waiting rule below and also allows days that already had a
                // request. It is cleared only when a new request is queued.
                if (tblsl.SendAgain)
                {
                    // This branch bypasses the open-request, waiting-period and cancellation
                    // checks, and the already-requested-day check further down.
                    log.Debug("eAU Anfrage wird erneut gesendet aufgrund Eintrag in Datenbank.");
                    // send again flag löschen beim speichern, sonst alle meldungen einmal nachsenden
                }
                else
                {
                    // prüfe ob offene anfragen existieren
                    bool nonYetResponse = false;
                    // Unlike the cancellation branch, this check counts only requests without any
                    // response row. Answers with 4, 7 or 9 are instead handled by the waiting
                    // periods on the history below.
                    foreach (ltblSICKLEAVE_REQUEST sickLeaveRequest in db.ltblSICKLEAVE_REQUEST.Where(t => t.refSickleave == sickLeave.Id))
                    {
                        if (!sickLeaveRequest.tblEAU_RESPONSE.Any())
                        {
                            nonYetResponse = true;
                        }
                    }
                    if (nonYetResponse)
                    {
                        log.Debug("Es gibt eine offene eAU Anfrage, keine weitere Anfrage.");
                        continue;
                    }

                    // prüfe anfrage-historie
                    ltblSICKLEAVE_RESPONSE lastResponse = db.ltblSICKLEAVE_RESPONSE.Where(t => t.refSickLeave == sickLeave.Id).OrderByDescending(t => t.Id).FirstOrDefault();
                    // lastResponse is the newest history row by Id. It may be a request row added
                    // here on an earlier run, in which case none of the waits below apply.
                    if (lastResponse != null)
                    {
                        // Waiting periods are measured from the exact Created timestamp: 14 days
                        // for in_Pruefung and weiterleitungsverfahren, 28 days for in_Pruefung2. A
                        // row created at 10:00 on day D allows a new query from 10:00 on day D+14.
                        if (lastResponse.eState == (int)eAUKennzeichen.in_Pruefung)
                        {
                            // auch datum kontrollieren
                            if (lastResponse.Created.AddDays(14) > DateTime.Now)
                            {
                                log.Debug("Letzte Antwort war eine eAU mit Kennzeichen 4 (Nachweis liegt nicht vor), noch keine 14 Tage vergangen. Wird erreicht um " + lastResponse.Created.AddDays(14).ToString("dd.MM.yyyy HH.mm:ss"));
                                continue;
                            }
                        }
                        else if (lastResponse.eState == (int)eAUKennzeichen.in_Pruefung2)
                        {
                            // auch datum kontrollieren
                            if (lastResponse.Created.AddDays(28) > DateTime.Now)
                            {
                                log.Debug("Letzte Antwort war eine eAU mit Kennzeichen 7 (in Prüfung), noch keine 28 Tage vergangen. Wird erreicht um " + lastResponse.Created.AddDays(28).ToString("dd.MM.yyyy HH.mm:ss"));
                                continue;
                            }
                        }
                        else if (lastResponse.eState == (int)eAUKennzeichen.weiterleitungsverfahren)
                        {
                            // auch datum kontrollieren
                            if (lastResponse.Created.AddDays(14) > DateTime.Now)
                            {
                                log.Debug("Letzte Antwort war eine eAU mit Kennzeichen 9 (Weiterleitungsverfahren), noch keine 14 Tage vergangen. Wird erreicht um " + lastResponse.Created.AddDays(14).ToString("dd.MM.yyyy HH.mm:ss"));
                                continue;
                            }
                        }
                        else if (lastResponse.eState == (int)eAUKennzeichen.keine_Kasse)
                        {
                            // This outcome blocks further queries for the sick leave for good,
                            // unless SendAgain is set.
                            log.Debug("Letzte Antwort war eine eAU mit Kennzeichen 1 (Krankenkasse nicht zuständig). Vermeide erneute Abfrage, führt zum selben Ergebnis");
                            continue;
                        }
                    }


                    // storno sonderfall, bevor erneute abfrage gestellt wird - neue prüfung erforderlich - bereits gestellte request bereits gesendet - (ziel, erneute abfrage erst stellen, sobald gesendet wurde)
                    // 1. suche storno-datensätze <-- finde letztes storno zu dieser krankmeldung
                    var stornoSickLeaveID = db.viewSICKLEAVEs.Where(t => t.Storno && t.PersonalNoAlpha == personalNoAlpha).OrderBy(t => t.Id).Select(t => t.Id).ToList();
                    // Lists every cancelled sick leave of the same person, regardless of dates,
                    // ordered by Id, so Last() is the one with the highest Id.
                    if (stornoSickLeaveID.Count() > 0)
                    {
                        int pSickLeaveID = stornoSickLeaveID.Last();
                        // The newest request (by Created) for that cancelled sick leave. If it is
                        // younger than 14 days, this sick leave waits; if no request exists, there
                        // is no wait.
                        ltblSICKLEAVE_REQUEST stornoRequest = db.ltblSICKLEAVE_REQUEST.Where(t => t.refSickleave == pSickLeaveID).ToList().OrderBy(t => t.Created).LastOrDefault();

                        // 2. prüfe ob dieser datensatz bereits aktiv ist (14tage)
                        if (stornoRequest != null)
                        {
                            if (stornoRequest.Created.AddDays(14) > DateTime.Now)
                            {
                                // 2.1 wenn ja <-- bisherige krankmeldung ist aktiv (nicht storno)
                                log.Debug("Es gibt eine stornierte Krankmeldung, noch keine 14 Tage vergangen. Wird erreicht um " + stornoRequest.Created.AddDays(14).ToString("dd.MM.yyyy HH.mm:ss"));
                                continue;
                            }
                        }
                    }
                }

                // Every calendar day covered by the sick leave's ranges, each counted once. Ranges
                // 3rd–5th and 5th–6th give 3, 4, 5, 6.
                List<DateTime> possibleIllnessDates = new List<DateTime>();
                foreach (ltblSICKLEAVE_RANGE sickLeavePart in db.ltblSICKLEAVE_RANGE.Where(t => t.refSickLeave == sickLeave.Id))
                {
                    for (DateTime date = sickLeavePart.From.Date; date <= sickLeavePart.To.Date; date = date.AddDays(1))
                    {
                        if (!possibleIllnessDates.Contains(date))
                            possibleIllnessDates.Add(date);
                    }
                }

                // finde eau-datensätze in diesem zeitraum
                List<DateTime> availableAUDates = new List<DateTime>();
                // toDate is not reset between responses: each response with To or KHTo overwrites
                // it, KHTo wins over To, and the last one in query order sticks.
                DateTime? toDate = DateTime.Now; // alles bis zum zeitpunkt der abfrage (wen genesung gilt die anfrage quasi als erledigt, dann weitere abfragen nur noch bei folgebescheinigung zulässig
                // entweder gibt es zum 1.1. explizit eine folgebescheinigung, dann wird diese eingereiht, oder die genesung war 1.1.
                foreach (ltblSICKLEAVE_RESPONSE sickLeaveResponse in db.ltblSICKLEAVE_RESPONSE.Where(t => t.refSickLeave == sickLeave.Id && (t.To != null || t.KHTo != null )))
                {
                    toDate = sickLeaveResponse.To;
                    if (sickLeaveResponse.KHTo != null)
                        toDate = sickLeaveResponse.KHTo;

                    // Skips responses that a later row cancels (its refStorno points here) as well
                    // as responses that are themselves cancellations.
                    if (!db.ltblSICKLEAVE_RESPONSE.Any(t => t.refStorno == sickLeaveResponse.Id || ((t.Id == sickLeaveResponse.Id) && (t.refStorno != null))))
                    {
                        // The start of the covered span comes from the response's own From;
                        // failing that, from the newest folgebesch row with FollowUp false and
                        // From on or before toDate; failing that, from the DiagnoseDate of the
                        // oldest folgebesch row with FollowUp true.
                        DateTime? followUpBegin = sickLeaveResponse.From;
                        if (followUpBegin == null)
                            followUpBegin = db.ltblSICKLEAVE_RESPONSE.Where(t => t.refSickLeave == sickLeave.Id && t.eState == (int)eAUKennzeichen.folgebesch && (t.FollowUp != null && t.FollowUp.Value == false && t.From != null && t.From <= toDate)).OrderByDescending(t => t.Id).Select(t => t.From).FirstOrDefault();
                        if (followUpBegin == null)
                            followUpBegin = db.ltblSICKLEAVE_RESPONSE.Where(t => t.refSickLeave == sickLeave.Id && t.eState == (int)eAUKennzeichen.folgebesch && (t.FollowUp != null && t.FollowUp.Value == true)).OrderBy(t => t.Id).Select(t => t.DiagnoseDate).FirstOrDefault();

                        // Days from followUpBegin through toDate, inclusive, count as covered. If
                        // followUpBegin is after toDate, no day is added.
                        if (followUpBegin != null)
                        {
                            // von followupbegin bis followupto zu availableaudates addieren
                            for (DateTime date = followUpBegin.Value.Date; date <= toDate.Value.Date; date = date.AddDays(1))
                            {
                                if (!availableAUDates.Contains(date))
                                    availableAUDates.Add(date);
                            }
                        }
                    }
                }

                // MaxValue means no uncovered day was found. Being later than today, it falls into
                // the nothing-to-do branch below.
                DateTime firstEmptyDate = DateTime.MaxValue;
                // Walks the sick days in date order and stops at the first one that is not covered
                // and, unless SendAgain is set, is not already the Begin of an earlier request.
                // With days 3–6, 3–4 covered and a request already begun on the 5th, the result is
                // the 6th.
                foreach (DateTime possibleDate in possibleIllnessDates.OrderBy(t => t.Date))
                {
                    if (!availableAUDates.Contains(possibleDate))
                    {
                        if (!tblsl.SendAgain)
                        {
                            if (db.ltblSICKLEAVE_REQUEST.Any(t => t.refSickleave == sickLeave.Id && t.Begin == possibleDate))
                            {
                                // skip this
                                continue;
                            }
                        }

                        // found
                        firstEmptyDate = possibleDate;
                        break;
                    }
                }

                // erster (mit eau) tag ermittelt?
                if (firstEmptyDate > DateTime.Today)
                {
                    // (kein krankheitstag ohne eau oder erster krankheitstag liegt in der zukunft.)
                    log.Debug("Kein Krankheitstag ohne AU oder erster Krankheitstag liegt in der Zukunft.");
                }
                else
                {
                    // abfrage zum ersten tag neu, ohne eau starten
                    log.Debug("Erster Krankheitstag ohne eAU " + firstEmptyDate.ToString("dd.MM.yyyy"));

                    // Only when the gap is the sick leave's first day is the earliest query pushed
                    // back by AURequiredPeriod. From on the 1st with a period of 3 gives beginDate
                    // on the 4th and, with one wait day, the first query on the 5th.
                    DateTime beginDate = firstEmptyDate;
                    if (firstEmptyDate == sickLeave.From.Value)
                    {
                        // gilt für eAU 1.0 (eAU 1,00 gilt für 3 Kalendertage) NGÜ: gilt für 3 Kalendertage ohne zu prüfen (auch für FT)
                        beginDate = firstEmptyDate.AddDays(sickLeave.AURequiredPeriod);
                    }

                    // If beginDate plus the wait day is still after today, nothing is queued and
                    // the same gap is found again on the next run.
                    log.Debug("Früheste Abfrage möglich: " + beginDate.AddDays(waitDaysBeforeEUA).ToString("dd.MM.yyyy"));

                    // nächste Anfrage erst dann erstellen, wenn das gelten der aktuellen abfrage abgelaufen ist
                    if (beginDate.AddDays(waitDaysBeforeEUA) > DateTime.Today)
                    {
                        // zu früh um eAU abfrage wieder zu stellen
                        log.Debug("Noch zu früh um eAU Abfrage zu stellen.");
                    }
                    else
                    {
                        log.Debug("Neue eAU Abfrage wird eingestellt.");

                        // anfrage erstellen
                        ltblSICKLEAVE_REQUEST sickLeaveRequest = new ltblSICKLEAVE_REQUEST()
                        {
                            PersonalNoAlpha = personalNoAlpha,
                            Begin = firstEmptyDate,
                            Created = DateTime.Now,
                            refEAURequest = null,
                            refSickleave = sickLeave.Id,
                            refStorno = null
                        };
                        // Begin is the uncovered day itself, not the shifted beginDate. That is
                        // the value the already-requested check compares with on later runs.
                        db.ltblSICKLEAVE_REQUEST.Add(sickLeaveRequest);

                        // history-eintrag für gui
                        ltblSICKLEAVE_RESPONSE sickLeaveResponse = new ltblSICKLEAVE_RESPONSE()
                        {
                            refSickLeave = sickLeave.Id,
                            eState = (int)eAUKennzeichen.request,
                            Created = DateTime.Now,
                            From = firstEmptyDate,
                            To = null,
                            Description = null
                        };
                        db.ltblSICKLEAVE_RESPONSE.Add(sickLeaveResponse);
                        // SendAgain is cleared only when a request is actually queued. Cancelled
                        // sick leaves and the waiting paths leave the flag set.
                        tblsl.SendAgain = false; // storno wichtig bei special flag, z.B: einmalige anfrage um 5pm
                    }
                }
            }
            // One save covers all rows added and all SendAgain changes made in the loop. The
            // generator chosen afterwards therefore sees them.
            db.SaveChanges();
        }
    }
}

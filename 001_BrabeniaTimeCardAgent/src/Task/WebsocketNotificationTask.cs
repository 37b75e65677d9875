/*
 * Signals connected clients when new application messages or unread person messages have appeared
 * since the previous run. ExecuteTask opens a context and passes the scheduler's previous run time
 * to SendMessageUpdate. SendMessageUpdate reads two last-processed ids from tblSETTINGS, checks
 * the id range above each one, sends notifications, and stores the current maximum ids back.
 * Application messages get one broadcast, while person messages get one notification per affected
 * person. Normally only ids above the stored mark count; with a zero mark, or when the last run is
 * over an hour old, messages from the last 15 minutes are checked instead.
 */
using Newtonsoft.Json;
using NLog;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brabenia.TimeCard.Agent.Task
{
    public class WebSocketNotificationTask : TcCore.TaskScheduler.TimeCardScheduledTask
    {
        private static ILogger Log = LogManager.GetCurrentClassLogger();

        public WebSocketNotificationTask()
        {
            name = "Aufforderung zur Aktualisierung";
        }

        public override void ExecuteTask()
        {
            try
            {
                using (ContextTIMECARD db = App.CreateCtx())
                {
                    SendMessageUpdate(db, OldLastExecution);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the run here and is logged only at Debug level; a mark
                // already saved before the failure stays stored.
                Log.Debug("Fehler beim Versand der Erinnerungen: " + Newtonsoft.Json.JsonConvert.SerializeObject(ex));
            }
        }

        /// <summary>
        /// Returns two flags: index 0 tells whether the application broadcast was sent, index 1
        /// whether any person was notified.
        /// </summary>
        public static bool[] SendMessageUpdate(ContextTIMECARD db, DateTime? OldLastExecution)
        {
            bool[] state = new bool[2];
            // With no previous run the date falls back to 2000-01-01, so the check below always
            // selects a full update. Example: last run 10:00, now 11:05: 10:00 + 60 min = 11:00 <
            // 11:05, so fullupdate is true.
            DateTime olde = OldLastExecution ?? new DateTime(2000, 1, 1);
            //zum Anfang und danach alle 60 Minuten wird ein globaler UPDATE VORGANG auf die Clients abgefeuert damit 
            //Nachrichten die in der Zwischenzeit eingetroffen sind nicht hängen bleiben.
            //Dies ist ein sehr selten anzunehmender Grenzfall
            bool fullupdate = (olde.Add(TimeSpan.FromMinutes(60)) < DateTime.Now);

            var intlastpersonal = 0;
            var intlastapplication = 0;

            // The settings view supplies the key names under which the two last-processed ids are
            // stored.
            var v = db.viewSettingsKeyname.First();
            var lastpersonal = v.KeyMessagenotifcationLastpersonalmessage;
            var lastmessage = v.KeyMessagenotifcationLastapplicationmessage;
            List<tblSETTINGS> settings = db.tblSETTINGS.Where((s) => s.Key == lastpersonal || s.Key == lastmessage).ToList();
            tblSETTINGS lastp = settings.Where(s => s.Key == lastpersonal).FirstOrDefault();
            tblSETTINGS lasta = settings.Where(s => s.Key == lastmessage).FirstOrDefault();
            intlastpersonal = lastp.IntValue ?? 0;
            intlastapplication = lasta.IntValue ?? 0;
            DateTime nowminus15 = DateTime.Now.AddMinutes(-15);
            int stateCreated = 1;

            int maxapplication = 0;
            try
            {
                // The maximum id is read once before querying, so the check and the stored mark
                // cover the same range; rows added meanwhile get higher ids and are found next
                // run. If Max throws, as on an empty table, the value stays 0.
                maxapplication = db.tblAPPLICATIONMESSAGE.Select(p => p.Id).Max();
            }
            catch (Exception ex)
            { }

            bool wassent = false;
            if ((intlastapplication == 0) | fullupdate)
            {
                //ermittle alle Nachrichten bis hierhin
                wassent = db.tblAPPLICATIONMESSAGE.Where(a => a.Date >nowminus15 && a.eState == stateCreated && a.Id <= maxapplication).Any();
            }
            else
            {
                wassent = db.tblAPPLICATIONMESSAGE.Where(a => a.Id > intlastapplication && a.eState == stateCreated && a.Id <= maxapplication).Any(); // wurde auch tatsächlich eine verschickt?
            }
            if (wassent ) { 
                //übertrage den letzten Stand 
                db.NotifyClients(typeof(tblAPPLICATIONMESSAGE), 0); // eine nachricht aktualisiert alle gleich. Der Wert spielt hier keine Rolle
                Log.Fatal("Send Websocketnotification for tblAPPLICATIONMESSAGE performed");
                state[0] = true;
            }
            else { 
                Log.Debug("Send Websocketnotification for tblAPPLICATIONMESSAGE not performed");
                state[0] = false;
            }


            // The mark advances to the captured maximum whether or not a notification went out.
            lasta.IntValue = maxapplication;
            db.SaveChangesWithoutNotify();



            var maxpersonal = 0;
            try
            {
                maxpersonal = db.tblPERSONMESSAGE.Select(p => p.Id).Max();
            }
            catch (Exception ex)
            { }
            var idstoupdate = new List<int>();
            if ((intlastpersonal == 0) | fullupdate)
            {
                // Only unread messages count, and Distinct makes each person appear once, so a
                // person with three new messages is notified once.
                idstoupdate = db.tblPERSONMESSAGE.Where(p => p.Date >nowminus15 && p.ReadDate == null && p.Id <= maxpersonal).Select(a => a.refPerson).Distinct().ToList();
            }
            else
            {
                idstoupdate = db.tblPERSONMESSAGE.Where(p => p.Id > intlastpersonal && p.Id <= maxpersonal && p.ReadDate == null).Select(a => a.refPerson).Distinct().ToList(); // wurde auch tatsächlich eine verschickt?
            }
            // The person mark is saved before the notifications are sent.
            lastp.IntValue = maxpersonal;
            db.SaveChangesWithoutNotify();
            if (idstoupdate.Count() > 0)
            {
                state[1] = true;
                //übertrage den letzten Stand wenn es neue gab. Andernfall alles noch mal.
                foreach (var i in idstoupdate)
                {
                    db.NotifyClients(typeof(tblPERSONMESSAGE), i);  // Alle anderen sind doch gar nicht betroffen....
                }
                Log.Fatal("Send Websocketnotification for tblPERSONMESSAGE performed");
            }
            else { 
                state[1] = false;
                Log.Fatal("Send Websocketnotification for tblPERSONMESSAGE not performed");
            }

            return state;
        }
    }

}

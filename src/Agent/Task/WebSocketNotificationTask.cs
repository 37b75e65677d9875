using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using TcCore.TaskScheduler;
using Brabenia.TimeCard.EntityFramework;

using NLog;
using Brabenia.TimeCard.DbMgr;

namespace Brabenia.TimeCard.Agent.Task
{
    public class WebSocketNotificationTask : TimeCardScheduledTask
    {
        private static ILogger Log = LogManager.GetCurrentClassLogger();

        public WebSocketNotificationTask()
        {
            this.name = "Aufforderung zur Aktualisierung";
        }
        public override void ExecuteTask()
        {
            try
            {
                using (ContextTIMECARD db = Agent.App.CreateCtx())
                {
                    SendMessageUpdate(db, this.OldLastExecution);
                }
            }
            catch (Exception ex)
            {
                Log.Debug("Fehler beim Versand der Erinnerungen: " + Newtonsoft.Json.JsonConvert.SerializeObject(ex));
            }
        }

        /// <summary>
        /// Returns two flags: [0] is true if application messages were announced, [1] is true if
        /// any personal notices went out. The last seen message ids are kept in tblSETTINGS under
        /// key names read from viewSettingsKeyname.
        /// </summary>
        public static bool[] SendMessageUpdate(ContextTIMECARD db, DateTime? OldLastExecution)
        {
            bool[] rellog = new bool[2];
            string lastpersonal;
            string lastmessage;
            DateTime nowminus15;
            int stateCreated;
            int maxapplication;
            int intlastapplication;
            int maxpersonal;
            int intlastpersonal;
            tblSETTINGS intLastMessage;
            tblSETTINGS intLastPersonal;
            // Without a previous run the date 2000-01-01 is used, so the first run is always a
            // forced pass.
            DateTime olE = OldLastExecution ?? new DateTime(2000, 1, 1);
            bool executenow = (olE + TimeSpan.FromMinutes(60) < DateTime.Now); //Einmal in der Stunde auf Verdacht unabhängig von den Unterschiedsprüfungen einen Versand anstoßen.

            // 1. Nachrichten holen
            intlastpersonal = 0;
            intlastapplication = 0;

            var viewSetting = db.viewSettingsKeyname.First();
            lastpersonal = viewSetting.KeyMessagenotifcationLastpersonalmessage;
            lastmessage = viewSetting.KeyMessagenotifcationLastapplicationmessage; ;
            // Both stored ids are loaded in one query. The two key names come from the first row
            // of viewSettingsKeyname.
            var allitems = db.tblSETTINGS.Where(s => s.Key == lastpersonal || s.Key == lastmessage).ToList();

            intLastMessage = allitems.Where(s => s.Key == lastmessage).FirstOrDefault();
            intLastPersonal = allitems.Where(s => s.Key == lastpersonal).FirstOrDefault();

            // A stored id of 0 or null means no last id is known, and the 15-minute window below
            // is used instead.
            intlastpersonal = intLastPersonal.IntValue ?? 0;
            intlastapplication = intLastMessage.IntValue ?? 0;

            // 2. Nachrichten holen
            nowminus15 = DateTime.Now.AddMinutes(-15);
            stateCreated = 1;
            maxapplication = 0;

            try
            {
                // If this fails, maxapplication stays 0. The "Id <= 0" filter then finds nothing,
                // and 0 is stored, so the next run falls back to the time window.
                maxapplication = db.tblAPPLICATIONMESSAGE.Select(p => p.Id).Max();
            }
            catch (Exception e) { 
                //wenn die Tabelle leer ist, ist die Max-Funktion nicht aufrufbar
            }

            bool foundsomeA = false;
            // Both queries are capped at maxapplication, the id read above. Rows inserted after
            // that read are picked up next run, because the stored id becomes maxapplication.
            if (intlastapplication == 0 || executenow) {
                //wenn wir die Nachrichtenid nicht haben, bzw ein erzwungener Durchlauf ansteht, holen wir nur Nachrichten der letzten 15min
                foundsomeA = db.tblAPPLICATIONMESSAGE.Where(a => a.Date > nowminus15 && a.eState == stateCreated && a.Id <= maxapplication).Any();
            }
            else {
                //wir haben eine letzte Nachrichtenid abgelegt und verwenden diese
                foundsomeA = db.tblAPPLICATIONMESSAGE.Where(a => a.Id > intlastapplication && a.eState == stateCreated && a.Id <= maxapplication).Any();
            }


            if (foundsomeA)
            {
                //  Websocketupdate anstoßen
                db.NotifyClients(typeof(tblAPPLICATIONMESSAGE), 0);
                Log.Fatal("Send Websocketnotification for tblAPPLICATIONMESSAGE performed");
                rellog[0] = true;
            }
            else {
                Log.Debug("Send Websocketnotification for tblAPPLICATIONMESSAGE not performed");
                rellog[0] = false;
            }

            // The stored id is advanced whether or not a notice was sent.
            intLastMessage.IntValue = maxapplication;
            db.SaveChangesWithoutNotify(); // Wir wollen hier keine Websocketnotification auf die Settings. Daher die gesonderte Funktion.

            // 3. Personalrückmledungen
            maxpersonal = 0;

            try
            {
                maxpersonal = db.tblPERSONMESSAGE.Select(p => p.Id).Max();
            }
            catch (Exception e)
            {
                //wenn die Tabelle leer ist, ist die Max-Funktion nicht aufrufbar
            }

            // wenn die letzte Nachricht vor über 15 Minuten kam, kann das hier noch funktionieren.
            List<int> allmailpersonalIds = new List<int>();
            // Only unread messages count, and each person is notified once. For example, three
            // unread messages for person 7 and one for person 9 give two notifications.
            if (intlastpersonal == 0 || executenow) {
                // wenn wir die Nachrichten nicht kennen erstmal alle holen
                allmailpersonalIds = db.tblPERSONMESSAGE.Where(p => p.Date > nowminus15 && p.ReadDate == null && p.Id <= maxpersonal)
                    .Select(a => a.refPerson)
                    .Distinct().ToList();

            }
            else { 
                //wir haben eine letzte Nachrichtenid abgelegt und verwenden diese
                allmailpersonalIds = db.tblPERSONMESSAGE.Where(p => p.Id > intlastpersonal && p.Id <= maxpersonal && p.ReadDate == null).Select(a => a.refPerson).Distinct().ToList();
            }
            // This is saved before the notices below are sent, so a failure while notifying does
            // not undo the stored id.
            intLastPersonal.IntValue = maxpersonal;
            db.SaveChangesWithoutNotify();

            if (allmailpersonalIds.Count() > 0)
            {
                rellog[1] = true;
                foreach (var mailPid in allmailpersonalIds)
                {
                    db.NotifyClients(typeof(tblPERSONMESSAGE), mailPid);
                }
                Log.Fatal("Send Websocketnotification for tblPERSONMESSAGE performed");
            }
            else { 
                rellog[1] = false;
                Log.Fatal("Send Websocketnotification for tblPERSONMESSAGE not performed");
            }
            
            return rellog;
        }



    }
}

using System;
using System.Security.Cryptography;
using NLog;
using Newtonsoft.Json;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using TcCore.TaskScheduler;
using System.Linq;

namespace Brabenia.TimeCard.Agent.TcTask.Task
{
    /// <summary>
    /// Scheduler-Task, der den Task zur Lizenzprüfung steuert.
    /// Setzt den Ausführungszeitpunkt des bestehenden Lizenzprüfungstasks je nach Einstellung
    /// auf einen zufälligen Zeitpunkt nach dem Offset oder fest auf 01:30 Uhr.
    /// </summary>
    public class TcTaskScheduleLicenseCheck : TimeCardScheduledTask
    {
        /// <summary>
        /// Only the hours, minutes and seconds are used as the earliest random time. With the 22:55
        /// span in ExecuteTask, it keeps the latest time before 02:30 the next day.
        /// </summary>
        public static TimeSpan offset = new TimeSpan(3, 35, 0);

        public TcTaskScheduleLicenseCheck()
        {
            name = "Lizenzprüfungssteuerung";
        }

        public override void ExecuteTask()
        {
            Log.Debug("Start Task");
            try
            {
                using (var ctx = App.CreateCtx())
                {
                    string name = new TcLicenceCheckTask().Name;
                    // If no task carries the licence check task's name, nothing is changed or
                    // saved.
                    var licTask = ctx.tblSCHEDULED_TASK.Where(t => t.Name == name).FirstOrDefault();
                    if (licTask != null)
                    {
                        Log.Debug("task found");

                        bool callRandom = false;

                        //ExecuteRandom wird vollautomatisch für Testversionen, Classic Single System Installationen oder Kunden, die immer versionsgleich auf alle Systeme updaten verwendet
                        //Alle anderen Kunden sollen nach Möglichkeit weiterhin manuell setzen
                        //-----> get from ApplicationProperties by key
                        try
                        {
                            var app = new ApplicationProperties();
                            // If reading the setting throws, callRandom stays false and the fixed
                            // 01:30 branch runs.
                            callRandom = app.Get(Settings.WithRandomWaitForLicenseTask).Equals("true", StringComparison.InvariantCultureIgnoreCase);
                        }
                        catch (Exception e)
                        {
                            App.log.Fatal(e, JsonConvert.SerializeObject(e));
                        }

                        if (callRandom)
                        {
                            try
                            {
                                var rndBuff = new byte[4];
                                var max = new TimeSpan(22, 55, 0);

                                RNGCryptoServiceProvider.Create().GetBytes(rndBuff);
                                // The span is 82500 seconds, so rndSeconds is in 0..82499. For
                                // example, 03:35:00 plus 82499 s gives 02:29:59 on the next day.
                                int rndSeconds = (int)(BitConverter.ToUInt32(rndBuff, 0) % max.TotalSeconds);

                                App.log.Debug("RandomSeconds: {0} seconds", rndSeconds);

                                var date = licTask.Date;

                                // This keeps the task's current calendar day and replaces only the
                                // time of day with the offset.
                                DateTime today = new DateTime(date.Year, date.Month, date.Day, offset.Hours, offset.Minutes, offset.Seconds);
                                DateTime next = today.AddSeconds(rndSeconds);     //also..Explicitly add random time

                                //write the execution time into the taks, if task isn't exectured it will wait until...
                                SetLicenseCheckTime(licTask, next, App.log);
                                ctx.SaveChangesWithoutNotify();
                            }
                            catch (Exception e)
                            {
                                App.log.Fatal(e, JsonConvert.SerializeObject(e));
                            }
                        }
                        else    //Die meisten Kunden setzen den Zeitpunkt der Lizenzprüfung fest lediglich auf 1.30 Uhr
                        {
                            var date = licTask.Date; 
                            licTask.Date = new DateTime(date.Year, date.Month, date.Day, 1, 30, 0);
                            // This branch always moves LastExecution back one day, whatever its
                            // date is.
                            if (licTask.LastExecution.HasValue) licTask.LastExecution = licTask.LastExecution.Value.AddDays(-1);   //Execute Task in time
                            ctx.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Fatal(JsonConvert.SerializeObject(e));
            }
        }

        /// <summary>
        /// Da der Task auf dem Server mit der Offset auf UTC Basis läuft, ist es etwas mühsam am hier den LastExecution auf den gewünschten Zeitpunkt zu justieren.
        /// </summary>
        /// <param name="licTask"></param>
        /// <param name="nextExecution"></param>
        public static void SetLicenseCheckTime(tblSCHEDULED_TASK licTask, DateTime nextExecution, Logger log = null)
        {
            licTask.Date = nextExecution;

            log?.Fatal("NextExcution: {0}", nextExecution.ToString());

            // Times up to 02:30 come from the fixed 01:30 or from random times past midnight. A
            // LastExecution from yesterday is moved to today. For any later time, a LastExecution
            // from today is moved back to yesterday. LastExecution values on other days stay
            // unchanged.
            if (nextExecution.TimeOfDay >= TimeSpan.FromSeconds(0) && nextExecution.TimeOfDay <= new TimeSpan(2, 30, 0))
            {
                log?.Debug("Between 00:00 and 02:30");
                // DateTime.Today is the local date. Only the date parts are compared, so the time
                // of LastExecution does not matter here.
                if (licTask.LastExecution.HasValue && licTask.LastExecution.Value.Date.Subtract(DateTime.Today).TotalDays == -1)  //It is Yesterday
                {
                    licTask.LastExecution = licTask.LastExecution.Value.AddDays(1);
                    log?.Debug("Day Added from LastExecution");
                }
            }
            else
            {
                log?.Debug("Between 03:30 and 23:59");
                if (licTask.LastExecution.HasValue && licTask.LastExecution.Value.Date.Subtract(DateTime.Today).TotalDays == 0)  //It is Today
                {
                    licTask.LastExecution = licTask.LastExecution.Value.AddDays(-1);
                    log?.Debug("Day Substracted from LastExecution");
                }
            }
        }
    }
}

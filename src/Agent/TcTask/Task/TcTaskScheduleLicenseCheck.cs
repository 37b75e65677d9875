/*
 * Scheduled task that resets the start time of the licence check task, which it finds by name in
 * tblSCHEDULED_TASK. When the WithRandomWaitForLicenseTask property reads "true", the check moves
 * to 03:35 plus a random number of seconds on its current date, and SetLicenseCheckTime adjusts
 * LastExecution relative to today. Otherwise the check is fixed at 01:30 and LastExecution moves
 * back one day. Failures at each stage are logged as Fatal with the exception serialized to JSON,
 * and they never leave ExecuteTask.
 */
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using System;
using Newtonsoft.Json;
using NLog;
using System.Linq;
using TcCore.TaskScheduler;
using System.Security.Cryptography;

namespace Brabenia.TimeCard.Agent.TcTask.Task
{
    public class TcTaskScheduleLicenseCheck : TimeCardScheduledTask
    {
        /// <summary>
        /// Start of the randomized window. Only its hours, minutes and seconds are used.
        /// </summary>
        public static TimeSpan offset = new TimeSpan(3, 35, 0);

        public TcTaskScheduleLicenseCheck() : base()
        {
            this.name = "Lizenzprüfungssteuerung";
        }

        public override void ExecuteTask()
        {
            Log.Debug("Start Task");
            try
            {
                using (ContextTIMECARD ctx = Agent.App.CreateCtx())
                {
                    // The row name comes from a new TcLicenceCheckTask instance, so it always
                    // matches that task's Name.
                    string name = new TcLicenceCheckTask().Name;
                    var licTask = ctx.tblSCHEDULED_TASK.FirstOrDefault(t => t.Name == name);

                    if (licTask != null)
                    {
                        Log.Debug("task found");
                        bool withRandDelay = false;
                        try
                        {
                            //RANDOM DELAY
                            withRandDelay = new ApplicationProperties().Get(Settings.WithRandomWaitForLicenseTask).Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        catch (Exception e)
                        {
                           Agent.App.log.Fatal(e, JsonConvert.SerializeObject(e));
                        }

                        if (withRandDelay)
                        {
                            try
                            {
                                byte[] buffer = new byte[4];
                                // 22h55m is 82,500 seconds. Added to 03:35, the latest possible
                                // result is 02:29:59 on the following day.
                                var timespan = new TimeSpan(22, 55, 0);

                                RandomNumberGenerator.Create().GetBytes(buffer);
                                // The modulo gives a value from 0 to 82,499. For example, a raw
                                // value of 100,000 gives 17,500 seconds, so the new time is 03:35
                                // + 4h51m40s = 08:26:40.
                                var randomSeconds = (int)(BitConverter.ToUInt32(buffer, 0) % timespan.TotalSeconds);

                                Agent.App.log.Debug("RandomSeconds: {0} seconds", randomSeconds);

                                DateTime nextExecution = licTask.Date;

                                // The task's date is kept and its time of day is replaced.
                                DateTime newExecution = new DateTime(nextExecution.Year, nextExecution.Month, nextExecution.Day, offset.Hours, offset.Minutes, offset.Seconds);
                                DateTime updatedLicCheckTime = newExecution.AddSeconds(randomSeconds);

                                SetLicenseCheckTime(licTask, updatedLicCheckTime, Agent.App.log);

                                // This branch saves with SaveChangesWithoutNotify, while the fixed
                                // branch uses SaveChanges.
                                ctx.SaveChangesWithoutNotify();
                            }
                            catch (Exception e)
                            {
                                Agent.App.log.Fatal(e, JsonConvert.SerializeObject(e));
                            }
                        }
                        else
                        {
                         
                            DateTime nextExecution = licTask.Date;
                            DateTime newExecution = new DateTime(nextExecution.Year, nextExecution.Month, nextExecution.Day, 1, 30, 0);

                            licTask.Date = newExecution;
                            if (licTask.LastExecution.HasValue)
                                licTask.LastExecution = licTask.LastExecution.Value.AddDays(-1);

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
        /// Sets the task's Date, then shifts LastExecution by one day. Which way it moves depends
        /// on whether the new time falls within 00:00–02:30 inclusive and on how LastExecution's
        /// date compares with today, not with the new execution date.
        /// </summary>
        public static void SetLicenseCheckTime(tblSCHEDULED_TASK licTask, DateTime nextExecution, Logger log=null)
        {
            
            licTask.Date = nextExecution;
            log?.Fatal("NextExcution: {0}",nextExecution.ToString());
            // The lower bound always holds, so only the 02:30 limit actually decides the branch.
            if (nextExecution.TimeOfDay >= TimeSpan.FromSeconds(0) && nextExecution.TimeOfDay <= new TimeSpan(2, 30, 0))
            {
                log?.Debug("Between 00:00 and 02:30");

                if (licTask.LastExecution.HasValue)
                {
                    
                    var lastExecDay = licTask.LastExecution.Value.Date;

                    // If the last run was yesterday, it moves to today. For example, if today is
                    // the 10th, a LastExecution of the 9th at 01:30 becomes the 10th at 01:30.
                    if ((lastExecDay - DateTime.Today).TotalDays == -1)
                    {
                        licTask.LastExecution = licTask.LastExecution.Value.AddDays(1);
                        log?.Debug("Day Added from LastExecution");
                    }                   
                }
            }
            else
            {
                // This branch covers every time of day after 02:30.
                log?.Debug("Between 03:30 and 23:59");

                if (licTask.LastExecution.HasValue)
                {

                    var lastExecDay = licTask.LastExecution.Value.Date;

                    // If the last run was today, it moves back to yesterday. A run on any other
                    // day is left as it is.
                    if ((lastExecDay - DateTime.Today).TotalDays == 0)
                    {
                        licTask.LastExecution = licTask.LastExecution.Value.AddDays(-1);
                        log?.Debug("Day Substracted from LastExecution");
                    }

                   
                }


            }
        }
    }
}

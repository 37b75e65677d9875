/*
 * Seeds a fixed list of system tasks into the schedule tables, then polls those tables every
 * minute and runs each task that is due. A seed pairs a tblSCHEDULED_TASK holding the timing with
 * a tblSCHEDULED_SYS_TASK holding the assembly-qualified name of an EAUScheduledTask subclass,
 * linked by refSCHEDULED_TASK. Each poll asks TimeCardScheduleHelper whether a task is ready.
 * Execute then stamps LastExecution, creates the type by reflection and runs ExecuteTask on its
 * own Task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using eAU_Entity.EntityFramework;
using NLog;

namespace eAU_Agent
{
    public class EAUScheduler {

        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Built once per process, so Startdate and the random offset are fixed at first use. The
        /// first seed uses Interval 10 with mask 64 (bit 6, Saturday) and a time of 06:00 plus up
        /// to 43199 seconds, so before 18:00. With LastExecution null it runs on the first poll,
        /// and after that on Saturdays once that time is reached. The second seed uses Interval 3
        /// with hour 4, so it repeats every 4 hours. Its LastExecution starts as now, which puts
        /// its first run about 4 hours later.
        /// </summary>
        public static List<SystemTaskContainer> timecardSystemTasks = new List<SystemTaskContainer>() {
                new SystemTaskContainer(new tblSCHEDULED_TASK() { Name = new UpdateBeitragssatzdatei().Name,
                                                                 Interval = 10, Startdate = DateTime.Now , Date = new DateTime(1900,1,1,6,0,0).AddSeconds(AddRandomSeconds()), LastExecution = null , WEEKDAYS = 64, Description = "Aktualisiert die Beitragssatzdatei (Verzeichnis der Krankenkassen)." , UserAlterAllowed = false } ,
                                        new tblSCHEDULED_SYS_TASK() { Task = new UpdateBeitragssatzdatei().GetTaskName } ),

                   new SystemTaskContainer(new tblSCHEDULED_TASK() { Name = new GenerateNeweAURequest().Name,
                                                                 Interval = 3, Startdate = DateTime.Now , Date = new DateTime(1900,1,1,4,0,0), LastExecution = DateTime.Now , WEEKDAYS = 0, Description = "Prüft ob neue eAU Anfragen für aktuelle Krankheitsfälle gestellt werden können." , UserAlterAllowed = false } ,
                                        new tblSCHEDULED_SYS_TASK() { Task = new GenerateNeweAURequest().GetTaskName } )

                   };

        private static int AddRandomSeconds() {
            Random random = new Random();
            // Next excludes its upper bound, so the offset is 1 to 43199 seconds.
            var so = random.Next(1, 43200);
            return so;
        }

        public EAUScheduler()
        {
            try {
                eAU_Agent_Service.App.Config.Get(Brabenia.TimeCard.Core.Settings.AUTO_ALARM_INTERVAL, null);
            } catch(Exception ex) {
               log.Fatal(ex);
            }

            // InitSchedule is async void, so this call returns at its first await, and polling may
            // begin before seeding finishes.
            InitSchedule();

            PollingTask();
        }

        private void PollingTask() {
            // The async lambda binds as an Action, so the Task counts as done at its first await
            // while the loop keeps running. A failed poll is logged, and the 60-second wait still
            // follows.
            var task = new Task(async () => 
            {
                while (true)
                {
                    try
                    {
                        LoadSceduleFromDatabase();
                    }
                    catch (Exception ex)
                    {
                        eAU_Agent_Service.App.log.Error(ex);
                    }
                    await Task.Delay(1000 * 60);
                }
            });
            task.Start();
        }

        public async void InitSchedule()
        {
            try {
            using (var con = eAU_Agent_Service.App.CreatePublicCtx())
            {
                    
                log.Debug("Init Schedule into Database");

                var sysTasks = con.tblSCHEDULED_SYS_TASK.ToArray<tblSCHEDULED_SYS_TASK>();

                foreach (var task in timecardSystemTasks)
                {
                    //select SCHEDULED_SYS_TASK where task.task equals task
                    try
                    {
                        // Only the full type name before the first comma is compared, so a changed
                        // assembly part of the name does not seed a duplicate. Two matches make
                        // SingleOrDefault throw into the catch below.
                        var existingScheduledTask = sysTasks.SingleOrDefault<tblSCHEDULED_SYS_TASK>(x => x.Task.Split(',')[0] == task.SystemTask.Task.Split(',')[0]);

                        if (existingScheduledTask == null) { 
                            // The task is saved first so that its generated Id exists before the
                            // system row references it through refSCHEDULED_TASK.
                            con.tblSCHEDULED_TASK.Add(task.Task);
                            await con.SaveChangesAsync();
                            task.SystemTask.refSCHEDULED_TASK= task.Task.Id;                        
                            con.tblSCHEDULED_SYS_TASK.Add(task.SystemTask);
                            await con.SaveChangesAsync();
                        }
                    } catch(Exception ex) 
                    {
                        log.Fatal(ex);
                        // Detaching both entities keeps a failed insert from being retried by a
                        // later SaveChangesAsync in this loop.
                        con.Entry(task.SystemTask).State = System.Data.Entity.EntityState.Detached;
                        con.Entry(task.Task).State = System.Data.Entity.EntityState.Detached;
                    }
                }
            }
            } catch(Exception ex) {
                log.Fatal(ex);
            }
        }

        public void LoadSceduleFromDatabase()
        {
            try
            {            
                using (var con = eAU_Agent_Service.App.CreatePublicCtx())
                {
                    var tasks = con.tblSCHEDULED_TASK.Where<tblSCHEDULED_TASK>(x => x.Id >= 0).ToList<tblSCHEDULED_TASK>();

                    foreach (var task in tasks)
                    {
                        // Startdate must be strictly in the past; the interval rules live in
                        // TimeCardScheduleHelper.ReadyForNextExecution.
                        if (task.Startdate < DateTime.Now && TimeCardScheduleHelper.ReadyForNextExecution(task))
                        {
                            Execute(task, con);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure ends this whole poll and is logged only at Debug level; the next poll
                // retries a minute later.
                eAU_Agent_Service.App.log.Debug("Scheduler failed to LoadSceduleFromDatabase " + ex.ToString() );
            }
        }

        private void Execute(tblSCHEDULED_TASK task, eAU_DbMgr.CtxEAUPublic con)
        {
            try
            {
                tblSCHEDULED_TASK execTask = con.tblSCHEDULED_TASK.SingleOrDefault(x => x.Id == task.Id);

                if (execTask != null)
                {
                    // LastExecution is saved before the job starts, so later polls see the task as
                    // run even while it is still running or after it has failed.
                    execTask.LastExecution = DateTime.Now;
                    con.SaveChangesWithoutNotify();
                }

                if (execTask.tblSCHEDULED_SYS_TASK != null)
                {                    

                    var sysTask = execTask.tblSCHEDULED_SYS_TASK.SingleOrDefault<tblSCHEDULED_SYS_TASK>(x => x.refSCHEDULED_TASK == task.Id);

                    if(sysTask != null)
                    {
                        //presevering the namespace and reloading everthing is safer then just doing the type 
                        Type type = Type.GetType(sysTask.Task);

                        // The stored name must resolve to an EAUScheduledTask subclass with a
                        // parameterless constructor; otherwise the outer catch logs the failure.
                        EAUScheduledTask instance = (EAUScheduledTask)Activator.CreateInstance(type);
                        // The job Task is never awaited, so a long job does not hold up polling
                        // and several jobs may overlap. Exceptions inside the job are logged with
                        // the task name.
                        var t1 = new Task(() =>
                        {
                            try
                            {
                                instance.ExecuteTask();
                            }
                            catch (Exception ex)
                            {
                                eAU_Agent_Service.App.log.Error("Execution of task failed: " + task.Name + "\n" +                                 
                                    ex.ToString());
                            }
                        });
                        t1.Start();
                    }
                }

            }
            catch (Exception ex)
            {
                eAU_Agent_Service.App.log.Error("Execution of task failed: " + task.Name + "\n" +
                    ex.ToString());
            }
        }

        
    }
}

/*
 * Runs the agent's scheduled jobs from the database. The constructor seeds missing system tasks
 * from the static timecardSystemTasks list through InitScedule. It then starts a loop that every
 * ten seconds reads all scheduled tasks with a non-negative Id and executes those that
 * TimeCardScheduleHelper reports as due. Executing a task stamps LastExecution, creates the job
 * class by reflection from the stored system-task type name, and runs it on its own task with the
 * previous execution time. InitScedule is async void and not awaited, so seeding may still be
 * running when polling starts; the loop's first ten-second wait covers that.
 */
using NLog;
using Brabenia.TimeCard.Agent.TcTask;
using Brabenia.TimeCard.Agent.TcTask.Task;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Brabenia.TimeCard.Agent.Task;
using TcCore;
using TcCore.TaskScheduler;
 

namespace Brabenia.TimeCard.Agent
{
    public class TimeCardScheduler
    {
        /// <summary>
        /// Log
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

    
        /// <summary>
        ///  Constructor
        /// </summary>
        public TimeCardScheduler()
        {


     
                      // Writes a start marker to the event log only when the IntegrationTest
                      // setting has a value; a failure reading the configuration is logged as
                      // fatal and does not stop the scheduler from starting.
                      try
                      {
                        if (Agent.App.Config.Get(Core.Settings.IntegrationTest) != null)
                        TcCore.Eventloglog.Eventlog.WriteErrorToEventlog("Scheduler initialized.");
                      }
                      catch (Exception ex)
                      {
                          log.Fatal(ex);
                      }
      


            //Init the Scedule from the Database
            InitScedule();

            //Let the Polling Task Run
            PollingTask();
        }
        /// <summary>
        /// Polling for normal Tasks
        /// </summary>
        private void PollingTask()
        {
            // new Task with an async lambda wraps an async void delegate: tsk completes at the
            // first await, after which the loop keeps running by itself on the thread pool, so tsk
            // cannot be used to wait for or observe the loop.
            System.Threading.Tasks.Task tsk = new System.Threading.Tasks.Task(async delegate
             {
                 //Wait for configuration, that all Systemic task are initialized
                 await System.Threading.Tasks.Task.Delay(10000);
                 // Loops for the life of the process with no way to stop it. Each pass loads and
                 // starts due tasks, then waits ten seconds. A pass therefore begins about every
                 // ten seconds plus the loading time, because executed jobs run on their own
                 // tasks.
                 while (true)
                 {
                     
                     
                     // LoadSceduleFromDatabase catches its own errors; this catch is a second
                     // guard so that no exception can end the loop.
                     try
                     {
                        
                         LoadSceduleFromDatabase();
                     }
                     catch(Exception ex)
                     {
                      
                        Agent.App.log.Error(ex);
                     }
                     // Errors from the delay are ignored so the loop always goes on to the next
                     // pass.
                     try
                     {
                         await System.Threading.Tasks.Task.Delay(10000);
                     }catch
                     {

                     }
                 }
             });

            // Start schedules the task at once, so the constructor returns while the loop keeps
            // running.
            tsk.Start();
        }
      
        /// <summary>
        ///  Intialize the new task in the Database, if a task have been added to the system
        /// </summary>
        public async void InitScedule()
        {
            // This runs once per service start. It inserts only system tasks whose type is not yet
            // in the database, so restarts add no duplicates and tasks added by an update appear
            // automatically.
            // An unreachable database is logged: thrown out of this async void it would end the service.
            try {
            using (CtxTcPublic con = Agent.App.CreatePublicCtx())
            {
                log.Debug("Init Scedule into Database");
                // Existing system-task rows are read once before the loop; rows inserted by this
                // loop are not added to the array, which is enough as long as each list entry
                // names a different class.
                tblSCHEDULED_SYS_TASK[] sysTasks = con.tblSCHEDULED_SYS_TASK.ToArray<tblSCHEDULED_SYS_TASK>();


                // The list entries were built once, when the TimeCardScheduler type was first
                // used, so their Startdate, LastExecution and today-based Date values come from
                // that moment. For example, ReminderTask gets 04:30:00 plus rand.Next(3600)
                // seconds, a value between 04:30:00 and 05:29:59.
                foreach (var task in TimeCardScheduler.timecardSystemTasks)
                {
                    try
                    {
                       // Only the text before the first comma of each Task string is compared. For
                       // a string such as 'Ns.SendmailTask, AgentAssembly' only 'Ns.SendmailTask'
                       // counts, and changes to the rest do not create a new row. If two stored
                       // rows share that prefix, SingleOrDefault throws, the catch below logs it
                       // and this entry is skipped.
                       if((sysTasks.SingleOrDefault(x => x.Task.Split(',')[0] ==  task.SystemTask.Task.Split(',')[0])) == null)
                        {
                            // The scheduled task is saved first so that the database assigns its
                            // Id, which the system task needs as refSCHEDULED_TASK before it can
                            // be saved.
                            con.tblSCHEDULED_TASK.Add(task.Task);
                            await con.SaveChangesAsync();
                            task.SystemTask.refSCHEDULED_TASK = task.Task.Id;
                            con.tblSCHEDULED_SYS_TASK.Add(task.SystemTask);
                            await con.SaveChangesAsync();
                        }


                    }
                    catch (Exception ex)
                    {
                        log.Fatal(ex);
                        // The context is shared by all iterations, so the failed entities are
                        // detached; otherwise the next entry's SaveChangesAsync would try to save
                        // them again.
                        con.Entry(task.SystemTask).State = System.Data.Entity.EntityState.Detached;
                        con.Entry(task.Task).State = System.Data.Entity.EntityState.Detached;
                    }

                }
            }
            } catch (Exception ex) { log.Fatal(ex); }

          
        }
        /// <summary>
        /// Load tasks that we want to execute
        /// </summary>
        public void LoadSceduleFromDatabase()
        {
            // Errors here are logged only at Debug level and never reach the polling loop, which
            // then just waits and tries again.
            try
            {
                using (CtxTcPublic con = Agent.App.CreatePublicCtx())
                {

                    // ToList reads all rows before the loop so that Execute can query and save
                    // through the same context while the list is walked; rows with a negative Id
                    // are never scheduled.
                    foreach (tblSCHEDULED_TASK actTask in con.tblSCHEDULED_TASK.Where(x => x.Id >= 0).ToList())
                    {
                        
                            // Tasks whose Startdate lies in the future are skipped; seeded system
                            // tasks get the time the list was built, so they are eligible at once.
                            if (actTask.Startdate < DateTime.Now)
                            {
                                
                                // Whether the task is due is decided by
                                // TimeCardScheduleHelper.ReadyForNextExecution from the row's
                                // stored values.
                                if(TimeCardScheduleHelper.ReadyForNextExecution(actTask))
                                    Execute(actTask, con);

                            }


                    }
                }
            }
            catch (Exception ex)
            {
                Agent.App.log.Debug("Scheduler failed to LoadSceduleFromDatabase " + ex.ToString());
            }
        }

        /// <summary>
        /// Execute a Task in the configurated time.
        /// </summary>
        private void Execute(tblSCHEDULED_TASK task, CtxTcPublic con)
        {
            try
            {
                // The row is looked up again by Id in this context so that the following change to
                // LastExecution is saved through con.
                tblSCHEDULED_TASK niceTask = con.tblSCHEDULED_TASK.SingleOrDefault(x => x.Id == task.Id);
                // The previous value is kept before it is overwritten so the job can learn when it
                // last ran.
                DateTime? oldLastExecution= niceTask.LastExecution;
                if (niceTask != null)
                {
                    // LastExecution is set to now and saved before the job starts. The stored row
                    // therefore already shows this run when the next polling pass, about ten
                    // seconds later, checks it, even if the job is still running.
                    niceTask.LastExecution = DateTime.Now;
                    con.SaveChangesWithoutNotify();

                }
                //Only run systemtasks in the scheduler!
                if (niceTask.tblSCHEDULED_SYS_TASK != null)
                {
                    // Uses the system-task row linked to this task; SingleOrDefault throws if
                    // several rows are linked, and the outer catch then logs the failure without
                    // running anything.
                    tblSCHEDULED_SYS_TASK task1 = niceTask.tblSCHEDULED_SYS_TASK.SingleOrDefault(x => x.refSCHEDULED_TASK == task.Id);
                    if (task1 != null)
                    {
                     
                       
                        // task1.Task must be a type name that Type.GetType can resolve, for a
                        // class deriving from TimeCardScheduledTask with a parameterless
                        // constructor. An unresolved name, a missing constructor or a different
                        // base class throws here and is logged by the outer catch, after
                        // LastExecution has already been saved.
                        Type myType = Type.GetType(task1.Task);
                        var taskObject = (TimeCardScheduledTask)Activator.CreateInstance(myType);
                        taskObject.OldLastExecution = oldLastExecution;
                        // The job runs on its own task so a long job does not hold up the polling
                        // loop or the context; nothing waits on tsk, so its exceptions are logged
                        // inside the task rather than reaching the caller.
                        System.Threading.Tasks.Task tsk = new System.Threading.Tasks.Task(() =>
                        {
                            try
                            {
                                taskObject.ExecuteTask();
                            }
                            catch (Exception ex)
                            {
                                Agent.App.log.Error("Execution of task failed: " + task.Name + "\n" + ex.ToString());

                            }

                        });
                        tsk.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches lookup, save and reflection failures for this task only, so the
                // remaining tasks of the current pass are still checked.
                Agent.App.log.Error("Execution of task failed: " + task.Name + "\n" + ex.ToString());
            }
        }

    

      

        

        //We need an Random, for each instance, for example for reminder etc
        static Random rand = new Random();
        //System Tasks, added if system updated
        public static List<SystemTaskContainer> timecardSystemTasks = new List<SystemTaskContainer>()
        {
            new SystemTaskContainer(new tblSCHEDULED_TASK()
                {
                    Name = new CheckTerminalDreiOnlineTask().Name,
                    Interval = 4,
                    Startdate = DateTime.Now,
                    Date = new DateTime(1900, 1, 1, 0, 0, 7),
                    LastExecution = DateTime.Now,
                    WEEDAYS = 0,
                    Description = "Prüft ob das Terminal 3 sich im vorgegebenen Zeitraum gemeldet hat.",
                    UserAlterAllowed = false,



                }, new tblSCHEDULED_SYS_TASK()
                {                    
                    Task = new CheckTerminalDreiOnlineTask().GetTaskName
                }

                ),
  new SystemTaskContainer(new tblSCHEDULED_TASK()
            {
                Name = new DeleteBookingImage().Name,
                Interval = 6,
                Startdate = DateTime.Now,
                Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 02, 30, 00),
                LastExecution = DateTime.Now,
                WEEDAYS = 0,
                Description = "Löscht die Buchungsbilder welche älter als der eingestellte Zeitraum sind.",
                UserAlterAllowed = true,



            }, new tblSCHEDULED_SYS_TASK()
            {
                Task = new DeleteBookingImage().GetTaskName
            }

            ),
            new SystemTaskContainer(new tblSCHEDULED_TASK()
            {
                Name = new RecalculateBallanceTask().Name,
                Interval = 6,
                Startdate = DateTime.Now,
                Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 00, 00, 00),
                LastExecution = DateTime.Now,
                WEEDAYS = 0,
                Description = "Hier werden die Tagessalden neu berechnet, und  auf Inkonsistenzen geprüft.",
                UserAlterAllowed = true,



            }, new tblSCHEDULED_SYS_TASK()
            {
                Task = new RecalculateBallanceTask().GetTaskName
            }

    ),
    new SystemTaskContainer(new tblSCHEDULED_TASK()
            {
                Name = new TcTaskBackupDB().Name,
                Interval = 6,
                Startdate = DateTime.Now,
                Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 02, 00, 00),
                LastExecution = DateTime.Now,
                WEEDAYS = 0,
                Description =  "Erstellt ein Backup der Datenbank, an dem in der Software hinterlegent Dateipfad. Ziehen Sie in betracgt das Backup auf einem Netzlaufwerk zu hinterlegen,"+
                               " um im Falle eines Systemausfalls die Datei nicht zu verlieren.",
                UserAlterAllowed = true,



            }, new tblSCHEDULED_SYS_TASK()
            {
                Task = new TcTaskBackupDB().GetTaskName
            }

    ),
     new SystemTaskContainer(new tblSCHEDULED_TASK()
     {
         Name = new TcTaskBackupFileRemove().Name,
         Interval = 6,
         Startdate = DateTime.Now,
         Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 02, 30, 00),
         LastExecution = DateTime.Now,
         WEEDAYS = 0,
         Description = "Dieser Task löscht alle Sicherungen welche älter als einen Monat sind, bewahrt aber die letzte Sicherung des Monats auf, um Speicherplatz zu sparen.",
         UserAlterAllowed = true,



     }, new tblSCHEDULED_SYS_TASK()
     {
         Task = new TcTaskBackupFileRemove().GetTaskName
     }

),

new SystemTaskContainer(new tblSCHEDULED_TASK()
     {
         Name = new RestartSQLServerTask().Name,
         Interval = 10,
         Startdate = DateTime.Now,
         Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 03, 00, 00),
         LastExecution = DateTime.Now,
         WEEDAYS = 0,
         Description = "Der SQL Server wird neu gestartet",
         UserAlterAllowed = true,



     }, new tblSCHEDULED_SYS_TASK()
     {
         Task = new RestartSQLServerTask().GetTaskName
     }

),
 

               new SystemTaskContainer(new tblSCHEDULED_TASK()
               {
                   Name = new TcLicenceCheckTask().Name,
                   Interval = 6,
                   Startdate = DateTime.Now,
                   Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 01,30,00),
                   LastExecution = DateTime.Now,
                   WEEDAYS = 0,
                   Description = "Lizenz wird am Server erneuert.",
                   UserAlterAllowed = false,



               }, new tblSCHEDULED_SYS_TASK()
               {
                   Task = new TcLicenceCheckTask().GetTaskName
               }
),
 new SystemTaskContainer(new tblSCHEDULED_TASK()
 {
     Name = new ZuKoUpdateTask().Name,
     Interval = 6,
     Startdate = DateTime.Now,
     Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 00, 30, 00),
     LastExecution = DateTime.Now,
     WEEDAYS = 0,
     Description = "Stößt Aktualisierung der ZuKo-Daten in den ZBBa und Accessbox an.",
     UserAlterAllowed = false,



 }, new tblSCHEDULED_SYS_TASK()
 {
     Task = new ZuKoUpdateTask().GetTaskName
 }
),
            new SystemTaskContainer(new tblSCHEDULED_TASK()
            {
                Name = new UpdateT3Task().Name,
                Interval = 1,
                Startdate = DateTime.Now,
                Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 00, 30, 00),
                LastExecution = DateTime.Now,
                WEEDAYS = 0,
                Description = "Aktualisiert Firmware der T3",
                UserAlterAllowed = false,



            }, new tblSCHEDULED_SYS_TASK()
            {
                Task = new UpdateT3Task().GetTaskName
            }
),

//Backgroundtask (not removable)
    new SystemTaskContainer(new tblSCHEDULED_TASK()
               {
                   Name = new OpentimeTask().Name,
                   Interval = 2,
                   Startdate = DateTime.Now,
                   Date = new DateTime(1900, 1, 1, 00, 10, 00),
                   LastExecution = DateTime.Now,
                   WEEDAYS = 0,
                   Description = "Ermittelt Offenzeiten der Eingänge",
                   UserAlterAllowed = false,



               }, new tblSCHEDULED_SYS_TASK()
               {
                   Task = new OpentimeTask().GetTaskName
               }

),

 new SystemTaskContainer(new tblSCHEDULED_TASK()
 {
     Name = new EUAResponseTask().Name,
     Interval = 2,
     Startdate = DateTime.Now,
     Date = new DateTime(1900, 1, 1, 00, 01, 00),
     LastExecution = DateTime.Now,
     WEEDAYS = 0,
     Description = "Wertet eAU Rückmeldungen aus",
     UserAlterAllowed = false,



 }, new tblSCHEDULED_SYS_TASK()
 {
     Task = new EUAResponseTask().GetTaskName
 }

),
new SystemTaskContainer(new tblSCHEDULED_TASK()
{
        Name = new TcTaskScheduleLicenseCheck().Name,
        Interval = 6,
        Startdate = DateTime.Now,
        Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, TcTaskScheduleLicenseCheck.offset.Hours ,TcTaskScheduleLicenseCheck.offset.Minutes-5,TcTaskScheduleLicenseCheck.offset.Seconds),
        LastExecution = DateTime.Now,
        WEEDAYS = 0,
        Description = "Legt die nächste Erneuerung der Lizenzen fest",
        UserAlterAllowed = false,
    }, new tblSCHEDULED_SYS_TASK()
    {
        Task = new TcTaskScheduleLicenseCheck().GetTaskName
    }
),
    new SystemTaskContainer(new tblSCHEDULED_TASK()
               {
                   Name = new SendmailTask().Name,
                   Interval = 2,
                   Startdate = DateTime.Now,
                   Date = new DateTime(1900, 1, 1, 00, 01, 00),
                   LastExecution = DateTime.Now,
                   WEEDAYS = 0,
                   Description = "Verschickt EMails",
                   UserAlterAllowed = false,



               }, new tblSCHEDULED_SYS_TASK()
               {
                   Task = new SendmailTask().GetTaskName
               }

),

new SystemTaskContainer(new tblSCHEDULED_TASK()
{
    Name = new NotificationsTask().Name,
    Interval = 2,
    Startdate = DateTime.Now,
    Date = new DateTime(1900, 1, 1, 00, 01, 00),
    LastExecution = DateTime.Now,
    WEEDAYS = 0,
    Description = "Verschickt Benachrichtigungen",
    UserAlterAllowed = false,



}, new tblSCHEDULED_SYS_TASK()
{
    Task = new NotificationsTask().GetTaskName
}

),

 new SystemTaskContainer(new tblSCHEDULED_TASK()
               {
                   Name = new ReminderTask().Name,
                   Interval = 6,
                   Startdate = DateTime.Now,
                   Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 04, 30, 00).AddSeconds(rand.Next(3600)),
                   LastExecution = DateTime.Now,
                   WEEDAYS = 0,
                   Description = "Verschickt Erinnerungen",
                   UserAlterAllowed = false,



               }, new tblSCHEDULED_SYS_TASK()
               {
                   Task = new ReminderTask().GetTaskName
               }

),

  new SystemTaskContainer(new tblSCHEDULED_TASK()
            {
                Name = new WebSocketNotificationTask().Name,
                Interval = 2,
                Startdate = DateTime.Now,
                Date = new DateTime(1900, 1, 1, 00, 01, 00),
                LastExecution = DateTime.Now,
                WEEDAYS = 0,
                Description = "Versendet Aktualisierungsaufforderungen per Websocket.",
                UserAlterAllowed = false,



            }, new tblSCHEDULED_SYS_TASK()
            {
                Task = new WebSocketNotificationTask().GetTaskName
            }

)
    };
}
    }

/*
 * Keeps a fixed set of built-in scheduled jobs, seeds them into the database, and then polls the
 * database to run any job whose time has come. The static constructor builds the list of jobs.
 * Each entry pairs a schedule row with a row naming the task class. Constructing a
 * TimeCardScheduler first inserts every built-in job that has no matching row yet, then starts a
 * loop that reads all schedule rows every ten seconds. For each row that has passed its start date
 * and is due, the loop stamps LastExecution and runs the task class on a background task. Due-ness
 * itself is decided by TimeCardScheduleHelper.ReadyForNextExecution.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using Brabenia.TimeCard.Agent.TcTask;
using Brabenia.TimeCard.Agent.TcTask.Task;
using Brabenia.TimeCard.Agent.Task;
using Brabenia.TimeCard.Core;
using TcCore.Eventloglog;
using TcCore.TaskScheduler;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.Agent
{
    /// <summary>
    /// Only one instance is expected per agent process, because the constructor starts a polling
    /// loop with no stop condition.
    /// </summary>
    public class TimeCardScheduler
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Used only to spread the reminder job's start time over a random second within an hour.
        /// </summary>
        private static Random rand = new Random();
        /// <summary>
        /// Holds the built-in jobs that InitScedule inserts when missing. Each container pairs a
        /// schedule row (timing, description, whether users may edit it) with a row whose Task
        /// string is passed to Type.GetType at run time. The string must therefore resolve to a
        /// TimeCardScheduledTask subclass.
        /// </summary>
        public static List<SystemTaskContainer> timecardSystemTasks;

        /// <summary>
        /// Runs once per process, so every DateTime.Now and the random offset below are fixed at
        /// first use of the class. They only matter when a row is first inserted.
        /// </summary>
        static TimeCardScheduler()
        {
            timecardSystemTasks = new List<SystemTaskContainer>();
            // Jobs dated 1 January 1900 carry only a time component, here seven seconds, rather
            // than a wall-clock hour of today. How Interval and Date combine into a due time is
            // decided by TimeCardScheduleHelper, not here.
            timecardSystemTasks.Add(new SystemTaskContainer(new tblSCHEDULED_TASK()
            {
                Name = new CheckTerminalDreiOnlineTask().Name,
                Interval = 4,
                Startdate = DateTime.Now,
                Date = new DateTime(1900, 1, 1, 0, 0, 7),
                LastExecution = DateTime.Now,
                WEEDAYS = 0,
                Description = "Prüft ob das Terminal 3 sich im vorgegebenen Zeitraum gemeldet hat.",
                UserAlterAllowed = false
            }, new tblSCHEDULED_SYS_TASK()
            {
                Task = new CheckTerminalDreiOnlineTask().GetTaskName
            }));
            // Runs at the same 02:30 time of day as the backup-file cleanup further down. It
            // deletes booking images older than the configured retention period.
            timecardSystemTasks.Add(new SystemTaskContainer(new tblSCHEDULED_TASK()
            {
                Name = new DeleteBookingImage().Name,
                Interval = 6,
                Startdate = DateTime.Now,
                Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 02, 30, 00), // 02:30;
                LastExecution = DateTime.Now,
                WEEDAYS = 0,
                Description = "Löscht die Buchungsbilder welche älter als der eingestellte Zeitraum sind.",
                UserAlterAllowed = true
            },
             new tblSCHEDULED_SYS_TASK()
             {
                 Task = new DeleteBookingImage().GetTaskName
             }));

            timecardSystemTasks.Add(new SystemTaskContainer(new tblSCHEDULED_TASK()
            {
                Name = new RecalculateBallanceTask().Name,
                Interval = 6,
                Startdate = DateTime.Now,
                Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0), // 00:00
                LastExecution = DateTime.Now,
                WEEDAYS = 0,
                Description = "Hier werden die Tagessalden neu berechnet, und  auf Inkonsistenzen geprüft.",
                UserAlterAllowed = true
            },
             new tblSCHEDULED_SYS_TASK()
             {
                 Task = new RecalculateBallanceTask().GetTaskName
             }));

            timecardSystemTasks.Add(new SystemTaskContainer(new tblSCHEDULED_TASK()
            {
                Name = new TcTaskBackupDB().Name,
                Interval = 6,
                Startdate = DateTime.Now,
                Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 02, 00, 00), // 02:00
                LastExecution = DateTime.Now,
                WEEDAYS = 0,
                Description = "Erstellt ein Backup der Datenbank, an dem in der Software hinterlegent Dateipfad. Ziehen Sie in betracgt das Backup auf einem Netzlaufwerk zu hinterlegen, um im Falle eines Systemausfalls die Datei nicht zu verlieren.",
                UserAlterAllowed = true
            },
             new tblSCHEDULED_SYS_TASK()
             {
                 Task = new TcTaskBackupDB().GetTaskName
             }));
            timecardSystemTasks.Add(new SystemTaskContainer(new tblSCHEDULED_TASK()
            {
                Name = new TcTaskBackupFileRemove().Name,
                Interval = 6,
                Startdate = DateTime.Now,
                Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 02, 30, 00), // 02:30
                LastExecution = DateTime.Now,
                WEEDAYS = 0,
                Description = "Dieser Task löscht alle Sicherungen welche älter als einen Monat sind, bewahrt aber die letzte Sicherung des Monats auf, um Speicherplatz zu sparen.",
                UserAlterAllowed = true
            },
             new tblSCHEDULED_SYS_TASK()
             {
                 Task = new TcTaskBackupFileRemove().GetTaskName
             }));
            // This is the only built-in job with Interval 10. Its meaning comes from
            // TimeCardScheduleHelper.ReadyForNextExecution, like every other Interval value.
            timecardSystemTasks.Add(
               new SystemTaskContainer(
                   new tblSCHEDULED_TASK()
                   {
                       Name = new RestartSQLServerTask().Name,
                       Interval = 10,
                       Startdate = DateTime.Now,
                       Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 03, 00, 00), // 03:00
                       LastExecution = DateTime.Now,
                       WEEDAYS = 0,
                       Description = "Der SQL Server wird neu gestartet",
                       UserAlterAllowed = true
                   },
                    new tblSCHEDULED_SYS_TASK()
                    {
                        Task = new RestartSQLServerTask().GetTaskName
                    }
               )
           );

            // The licence renewal and the following licence-scheduling job both have
            // UserAlterAllowed false, so their rows are flagged as not user-editable.
            timecardSystemTasks.Add(
                new SystemTaskContainer(
                    new tblSCHEDULED_TASK()
                    {
                        Name = (new TcLicenceCheckTask()).Name,
                        Interval = 6,
                        Startdate = DateTime.Now,
                        Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 01, 30, 00), // 01:30
                        LastExecution = DateTime.Now,
                        WEEDAYS = 0,
                        Description = "Lizenz wird am Server erneuert.",
                        UserAlterAllowed = false
                    },
                     new tblSCHEDULED_SYS_TASK()
                     {
                         Task = new TcLicenceCheckTask().GetTaskName
                     }
                )
            );
            timecardSystemTasks.Add(
                new SystemTaskContainer(
                    new tblSCHEDULED_TASK()
                    {
                        Name = (new ZuKoUpdateTask()).Name,
                        Interval = 6,
                        Startdate = DateTime.Now,
                        Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 00, 30, 00), // 00:30
                        LastExecution = DateTime.Now,
                        WEEDAYS = 0,
                        Description = "Stößt Aktualisierung der ZuKo-Daten in den ZBBa und Accessbox an.",
                        UserAlterAllowed = false
                    },
                     new tblSCHEDULED_SYS_TASK()
                     {
                         Task = new ZuKoUpdateTask().GetTaskName
                     }
                )
            );
            // This is the only built-in job with Interval 1, while sharing the 00:30 time of day
            // with the ZuKo update above.
            timecardSystemTasks.Add(
                new SystemTaskContainer(
                    new tblSCHEDULED_TASK()
                    {
                        Name = (new UpdateT3Task()).Name,
                        Interval = 1,
                        Startdate = DateTime.Now,
                        Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 00, 30, 00), // 00:30
                        LastExecution = DateTime.Now,
                        WEEDAYS = 0,
                        Description = "Aktualisiert Firmware der T3",
                        UserAlterAllowed = false
                    },
                     new tblSCHEDULED_SYS_TASK()
                     {
                         Task = new UpdateT3Task().GetTaskName
                     }
                )
            );
            // The next five entries (open times, eAU responses skipped over one, mail,
            // notifications, websocket) use the 1900 date with a minute-level time and Interval 2.
            // They are the frequently recurring jobs, unlike the daily wall-clock ones.
            timecardSystemTasks.Add(
                new SystemTaskContainer(
                    new tblSCHEDULED_TASK()
                    {
                        Name = (new OpentimeTask()).Name,
                        Interval = 2,
                        Startdate = DateTime.Now,
                        Date = new DateTime(1900, 1, 1, 0, 10, 0),
                        LastExecution = DateTime.Now,
                        WEEDAYS = 0,
                        Description = "Ermittelt Offenzeiten der Eingänge",
                        UserAlterAllowed = false
                    },
                    new tblSCHEDULED_SYS_TASK()
                    {
                        Task = new OpentimeTask().GetTaskName
                    }
                )
            );
            timecardSystemTasks.Add(
                new SystemTaskContainer(
                    new tblSCHEDULED_TASK()
                    {
                        Name = (new EUAResponseTask()).Name,
                        Interval = 2,
                        Startdate = DateTime.Now,
                        Date = new DateTime(1900, 1, 1, 0, 1, 0),
                        LastExecution = DateTime.Now,
                        WEEDAYS = 0,
                        Description = "Wertet eAU Rückmeldungen aus",
                        UserAlterAllowed = false
                    },
                    new tblSCHEDULED_SYS_TASK()
                    {
                        Task = new EUAResponseTask().GetTaskName
                    }
                )
            );
            // The time of day is built from the hour, minute and second parts of
            // TcTaskScheduleLicenseCheck.offset with five minutes taken off the minute part. For
            // example, an offset of 01:20:00 gives 01:15:00.
            timecardSystemTasks.Add(
                new SystemTaskContainer(
                    new tblSCHEDULED_TASK()
                    {
                        Name = (new TcTaskScheduleLicenseCheck()).Name,
                        Interval = 6,
                        Startdate = DateTime.Now,
                        Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, TcTaskScheduleLicenseCheck.offset.Hours, TcTaskScheduleLicenseCheck.offset.Minutes - 5, TcTaskScheduleLicenseCheck.offset.Seconds),
                        LastExecution = DateTime.Now,
                        WEEDAYS = 0,
                        Description = "Legt die nächste Erneuerung der Lizenzen fest",
                        UserAlterAllowed = false
                    },
                     new tblSCHEDULED_SYS_TASK()
                     {
                         Task = new TcTaskScheduleLicenseCheck().GetTaskName
                     }
                )
            );
            timecardSystemTasks.Add(
               new SystemTaskContainer(
                   new tblSCHEDULED_TASK()
                   {
                       Name = new SendmailTask().Name,
                       Interval = 2,
                       Startdate = DateTime.Now,
                       Date = new DateTime(1900, 1, 1, 0, 1, 0),
                       LastExecution = DateTime.Now,
                       WEEDAYS = 0,
                       Description = "Verschickt EMails",
                       UserAlterAllowed = false
                   },
                   new tblSCHEDULED_SYS_TASK()
                   {
                       Task = new SendmailTask().GetTaskName
                   }
               )
           );
            timecardSystemTasks.Add(
              new SystemTaskContainer(
                  new tblSCHEDULED_TASK()
                  {
                      Name = new NotificationsTask().Name,
                      Interval = 2,
                      Startdate = DateTime.Now,
                      Date = new DateTime(1900, 1, 1, 0, 1, 0),
                      LastExecution = DateTime.Now,
                      WEEDAYS = 0,
                      Description = "Verschickt Benachrichtigungen",
                      UserAlterAllowed = false
                  },
                  new tblSCHEDULED_SYS_TASK()
                  {
                      Task = new NotificationsTask().GetTaskName
                  }
              )
          );
            // Adds 0 to 3599 seconds to 04:30, so the reminder runs somewhere between 04:30:00 and
            // 05:29:59. For example, a random value of 1234 gives 04:50:34. The value is drawn
            // once, when the static constructor runs.
            timecardSystemTasks.Add(
               new SystemTaskContainer(
                   new tblSCHEDULED_TASK()
                   {
                       Name = new ReminderTask().Name,
                       Interval = 6,
                       Startdate = DateTime.Now,
                       Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 04, 30, 00).AddSeconds(rand.Next(3600)), //4:30:00 + random up to 1 hour
                       LastExecution = DateTime.Now,
                       WEEDAYS = 0,
                       Description = "Verschickt Erinnerungen",
                       UserAlterAllowed = false
                   },
                    new tblSCHEDULED_SYS_TASK()
                    {
                        Task = new ReminderTask().GetTaskName
                    }
               )
           );
            timecardSystemTasks.Add(
                new SystemTaskContainer(
                    new tblSCHEDULED_TASK()
                    {
                        Name = new WebSocketNotificationTask().Name,
                        Interval = 2,
                        Startdate = DateTime.Now,
                        Date = new DateTime(1900, 1, 1, 0, 1, 0),
                        LastExecution = DateTime.Now,
                        WEEDAYS = 0,
                        Description = "Versendet Aktualisierungsaufforderungen per Websocket.",
                        UserAlterAllowed = false
                    },
                    new tblSCHEDULED_SYS_TASK()
                    {
                        Task = new WebSocketNotificationTask().GetTaskName
                    }
                )
            );
        }

        /// <summary>
        /// Setup failures here are only logged, so seeding and polling still start even if reading
        /// the integration-test setting throws.
        /// </summary>
        public TimeCardScheduler()
        {
            try
            {
                // Writing to the event log only when the IntegrationTest setting is present gives
                // tests a visible marker that the scheduler came up.
                if (App.Config.Get(Settings.IntegrationTest, null) != null)
                {
                    Eventlog.WriteErrorToEventlog("Scheduler initialized.");
                }
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
            }

            // InitScedule is async void and is not awaited. It returns at its first await, so the
            // polling loop can start while seeding is still inserting rows. Any row inserted later
            // is picked up on a following pass.
            InitScedule();
            PollingTask();
        }

        /// <summary>
        /// Starts an endless background loop that calls LoadSceduleFromDatabase, then waits ten
        /// seconds, so passes never overlap. The 10 s delay runs after each pass, which makes the
        /// period ten seconds plus the time the pass takes.
        /// </summary>
        private void PollingTask()
        {
            // Passing an async lambda to the Task constructor makes it an async void action. The
            // started Task completes at the first await, and the loop keeps running on its own
            // from then on.
            new System.Threading.Tasks.Task(async () =>
            {
                while (true)
                {
                    try
                    {
                        // Errors from a pass are logged and swallowed so the loop never ends. The
                        // empty outer catch also covers a failure inside the logging call.
                        try
                        {
                            LoadSceduleFromDatabase(); // TC Scheduled Tasks
                        }
                        catch (Exception ex2)
                        {
                            App.log.Error(ex2);
                        }
                    }
                    catch
                    {
                    }
                    await System.Threading.Tasks.Task.Delay(10000);
                }
            }).Start();
        }

        /// <summary>
        /// Adds each built-in job to the database unless a system-task row for the same type
        /// already exists. Existing rows, including any user changes to their timing, are left
        /// untouched.
        /// </summary>
        public async void InitScedule()
        {
            try
            {
            using (CtxTcPublic con = App.CreatePublicCtx())
            {
                Agent.TimeCardScheduler.log.Debug("Init Scedule into Database");
                // All system-task rows are read once into memory, so the check below does not
                // query per job. Rows inserted during this loop are not in the array.
                tblSCHEDULED_SYS_TASK[] sysTasks = con.tblSCHEDULED_SYS_TASK.ToArray();
                foreach (SystemTaskContainer task in timecardSystemTasks)
                {
                    try
                    {
                        // Only the part before the first comma is compared, so a Task string that
                        // differs in the assembly portion still counts as the same job.
                        // SingleOrDefault throws when two stored rows share that type part, and
                        // the catch below then skips this job.
                        if (sysTasks.SingleOrDefault(x => x.Task.Split(',')[0] == task.SystemTask.Task.Split(',')[0]) == null)
                        {
                            // The schedule row is saved on its own first so its database-generated
                            // Id is available to set refSCHEDULED_TASK on the system-task row.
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
                        con.Entry(task.SystemTask).State = EntityState.Detached;
                        con.Entry(task.Task).State = EntityState.Detached;
                    }
                }
            }
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
            }
        }

        /// <summary>
        /// Makes one polling pass. All schedule rows with a non-negative Id are checked, and each
        /// row whose Startdate is in the past and that TimeCardScheduleHelper reports as due is
        /// handed to Execute with the same context. Any failure ends the whole pass and is logged
        /// only at Debug level.
        /// </summary>
        public void LoadSceduleFromDatabase()
        {
            try
            {
                using (CtxTcPublic con = App.CreatePublicCtx())
                {
                    // ToList loads every row before the loop, so the queries and saves in Execute
                    // do not run while this query's reader is still open.
                    foreach (tblSCHEDULED_TASK task in con.tblSCHEDULED_TASK.Where(x => x.Id >= 0).ToList())
                    {
                        if (task.Startdate < DateTime.Now)
                        {
                            if (TimeCardScheduleHelper.ReadyForNextExecution(task))
                            {
                                Execute(task, con);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.Debug("Scheduler failed to LoadSceduleFromDatabase " + ex);
            }
        }

        /// <summary>
        /// Marks a due task as run and starts it on a background task. LastExecution is written
        /// before the job starts, so the next poll ten seconds later no longer sees it as due, even
        /// while it is still running. A job is never run twice in parallel by this loop unless the
        /// save fails.
        /// </summary>
        private void Execute(tblSCHEDULED_TASK task, CtxTcPublic con)
        {

            try
            {
                // Re-reading by Id on the same context returns the tracked instance of the row.
                // The change below is then saved for that row.
                tblSCHEDULED_TASK t = con.tblSCHEDULED_TASK.SingleOrDefault(x => x.Id == task.Id);
                // The previous value is kept before it is overwritten, so the job can see when it
                // last ran. It stays null if the row has vanished.
                DateTime? LastExecution = t?.LastExecution;

                if (t != null)
                {
                    t.LastExecution = DateTime.Now;
                    con.SaveChangesWithoutNotify();
                }
                // The system-task navigation is searched for the entry pointing back at this row.
                // A schedule row without one is only stamped and not run.
                if (t?.tblSCHEDULED_SYS_TASK != null)
                {
                    tblSCHEDULED_SYS_TASK st = t.tblSCHEDULED_SYS_TASK.SingleOrDefault(x => x.refSCHEDULED_TASK == task.Id);
                    if (st != null)
                    {
                        // Type.GetType returns null for a name it cannot resolve.
                        // Activator.CreateInstance then throws, and the outer catch logs the
                        // failure, after LastExecution has already been saved.
                        var type = Type.GetType(st.Task);
                        // The cast fails with an exception if the stored type is not a
                        // TimeCardScheduledTask. That is also reported through the outer catch.
                        TimeCardScheduledTask instance = (TimeCardScheduledTask)Activator.CreateInstance(type);
                        instance.OldLastExecution = LastExecution;
                        // The job runs fire-and-forget, so a slow job does not delay the polling
                        // pass. Its own exceptions are logged here with the task name, because
                        // nothing awaits this Task.
                        new System.Threading.Tasks.Task(() =>
                        {
                            try
                            {
                                instance.ExecuteTask();
                            }
                            catch (Exception ex)
                            {
                                App.log.Error("Execution of task failed: " + task.Name + "\n" + ex);
                            }
                        }).Start();
                    }
                }
            }
            catch (Exception ex)
            {
                // This covers failures in reading, stamping or instantiating the task, and logs
                // them at Error level with the task's name. The pass then continues with the next
                // row.
                App.log.Error("Execution of task failed: " + task.Name + "\n" + ex);
            }
        }
    }
}

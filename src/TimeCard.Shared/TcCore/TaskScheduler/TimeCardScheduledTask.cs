using System;
using NLog;

namespace TcCore.TaskScheduler
{
    /// <summary>
    /// A system task of the agent's scheduler. The scheduler seeds one tblSCHEDULED_TASK row per
    /// task (named Name) linked to a tblSCHEDULED_SYS_TASK row (Task = GetTaskName), creates the
    /// task again from that type name when the row is due, hands it the time of its previous run
    /// and calls ExecuteTask.
    /// </summary>
    public class TimeCardScheduledTask
    {
        protected Logger Log { get; private set; }

        /// <summary>
        /// Stays empty unless a subclass sets it. It becomes the Name of the seeded schedule row.
        /// </summary>
        protected string name = string.Empty;

        public string Name => name;

        /// <summary>
        /// Stored in tblSCHEDULED_SYS_TASK.Task and resolved again with Type.GetType, so a task
        /// keeps its type name and namespace once stored.
        /// </summary>
        public string GetTaskName => GetType().AssemblyQualifiedName;

        /// <summary>
        /// The LastExecution of the schedule row before this run; null on the first run.
        /// </summary>
        public DateTime? OldLastExecution { get; set; }

        public TimeCardScheduledTask()
        {
            Log = LogManager.GetLogger(GetType().Name);
        }

        /// <summary>
        /// The task's work, run when its schedule row is due. Subclasses override it.
        /// </summary>
        public virtual void ExecuteTask()
        {
        }
    }
}

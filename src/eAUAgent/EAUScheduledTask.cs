using NLog;

namespace eAU_Agent
{
    /// <summary>
    /// Custom class for defining systemTransientScheduledTasks
    /// </summary>
    public class EAUScheduledTask {

        protected Logger Log { get; private set; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Stays empty unless a subclass sets it. It becomes the Name of the seeded schedule row.
        /// </summary>
        protected string name = string.Empty;

        public string Name => name;

        /// <summary>
        /// This value is stored in tblSCHEDULED_SYS_TASK.Task and resolved again with Type.GetType.
        /// A subclass must therefore keep its type name and namespace once stored.
        /// </summary>
        public string GetTaskName => this.GetType().AssemblyQualifiedName;


        public EAUScheduledTask() { 
        }

        /// <summary>
        /// Function that will be executed when its rdy for nex execution. Must be overwritten in the inherited class
        /// </summary>
        public virtual void ExecuteTask() {
        }

    }
}

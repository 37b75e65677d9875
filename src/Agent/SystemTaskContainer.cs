/*
 * Holds one scheduled-task row together with the system-task row that names the class to run, so
 * both can be declared side by side and inserted as a pair. The scheduler saves Task first and
 * then copies its generated Id into SystemTask.refSCHEDULED_TASK.
 */
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.Agent
{
    public class SystemTaskContainer
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SystemTaskContainer(tblSCHEDULED_TASK task, tblSCHEDULED_SYS_TASK systemTask)
        {
            this.Task = task;
            this.SystemTask = systemTask;
        }

        /// <summary>
        /// Schedule Task
        /// </summary>
        private tblSCHEDULED_TASK task;

        public tblSCHEDULED_TASK Task
        {
            get
            {
                return task;
            }

            set
            {
                task = value;
            }
        }

        /// <summary>
        /// System Task
        /// </summary>
        private tblSCHEDULED_SYS_TASK systemTask;

        public tblSCHEDULED_SYS_TASK SystemTask
        {
            get
            {
                return systemTask;
            }

            set
            {
                systemTask = value;
            }
        }
    }
}

using eAU_Entity.EntityFramework;

namespace eAU_Agent
{
    /// <summary>
    /// Internal class to store the related tblSCHEDULED_TASK and tblSCHEDULED_SYS_TASK which can together initialize a new system job that can be executed wit an EAUSchedulerService
    /// </summary>
    public class SystemTaskContainer
    {
        /// <summary>
        /// Pairs a schedule row with its system-task row. refSCHEDULED_TASK on the system row can
        /// only be set once the schedule row has been saved and has an Id.
        /// </summary>
        private tblSCHEDULED_TASK task;
        private tblSCHEDULED_SYS_TASK systemTask;

        public SystemTaskContainer(tblSCHEDULED_TASK task, tblSCHEDULED_SYS_TASK systemTask)
        {
            this.task = task;
            this.systemTask = systemTask;
        }

        public tblSCHEDULED_TASK Task { get => task; set => task = value; }
        public tblSCHEDULED_SYS_TASK SystemTask { get => systemTask; set => systemTask = value; }
    }
}

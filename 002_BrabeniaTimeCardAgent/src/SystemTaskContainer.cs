/*
 * Holds one scheduled task record together with its matching system-task record, so both can be
 * passed around as a single object; the constructor and the settable properties fill the two
 * backing fields.
 */
using Brabenia.TimeCard.Core.Scheduling;
using Brabenia.TimeCard.EntityFramework;
using System.Threading.Tasks;

namespace Brabenia.TimeCard.Agent
{
    public class SystemTaskContainer
    {

        tblSCHEDULED_TASK task;
        tblSCHEDULED_SYS_TASK systemTask;
        public tblSCHEDULED_TASK Task { get => task; set => task = value; }
        public tblSCHEDULED_SYS_TASK SystemTask { get => systemTask; set => systemTask = value; }

        public SystemTaskContainer(tblSCHEDULED_TASK task, tblSCHEDULED_SYS_TASK systemTask)
        {
            this.Task = task;
            this.SystemTask = systemTask;
        }
    }
}

/*
 * Pairs a Task string with a scheduled task through a nullable refSCHEDULED_TASK, so a row may
 * exist with no link.
 */
using System;

namespace eAU_Entity.EntityFramework
{
    public class tblSCHEDULED_SYS_TASK
    {
        public int Id { get; set; }
        public string Task { get; set; }
        public Nullable<int> refSCHEDULED_TASK { get; set; }
    
        public virtual tblSCHEDULED_TASK tblSCHEDULED_TASK { get; set; }
    }
}

/*
 * Four entity classes: one pairs a device with a project plus an isFirst flag, and three pair a
 * project, a user or a work operation with an eSubSystem code.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class lltblPROJECT_DEVICES
    {
        public int refDevice { get; set; }
        public int refProject { get; set; }
        public bool isFirst { get; set; }

        public virtual tblDEVICE tblDEVICE { get; set; }
        public virtual tblPROJECT tblPROJECT { get; set; }
    }

    public class lltblPROJECT_SUBSYSTEMS
    {
        public int refProject { get; set; }
        public int eSubSystem { get; set; }

        public virtual tblPROJECT tblPROJECT { get; set; }
    }

    /// <summary>
    /// The only class here with its own Id; the other three hold just two values and navigations.
    /// </summary>
    public class lltblUSER_SUBSYSTEMS
    {
        public int Id { get; set; }
        public int refUser { get; set; }
        public int eSubSystem { get; set; }

        public virtual tblUSER tblUSER { get; set; }
    }

    public class lltblWORKOPERATION_SUBSYSTEMS
    {
        public int refWorkoperation { get; set; }
        public int eSubSystem { get; set; }

        public virtual tblWORK_OPERATIONS tblWORK_OPERATIONS { get; set; }
    }
}

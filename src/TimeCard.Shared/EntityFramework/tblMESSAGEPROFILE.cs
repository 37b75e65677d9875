/*
 * Entity for a message profile: a name, six SendTo flags, a system default code, and collections
 * of group and person links, scheduled reports and special list entries. The constructor starts
 * each of the four collections empty, so a new profile can take links before it is saved.
 */
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblMESSAGEPROFILE
    {
        public tblMESSAGEPROFILE()
        {
            this.ltblGROUP_MESSAGEPROFILE = new HashSet<ltblGROUP_MESSAGEPROFILE>();
            this.ltblPERSON_MESSAGEPROFILE = new HashSet<ltblPERSON_MESSAGEPROFILE>();
            this.tblSCHEDULED_REPORT = new HashSet<tblSCHEDULED_REPORT>();
            this.tblMESSAGEPROFILESPECIALLIST = new HashSet<tblMESSAGEPROFILESPECIALLIST>();
        }

        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The six SendTo flags are independent and all false on a new instance, so a profile can
        /// select any mix of recipients, including none. Code that builds a profile must set each
        /// wanted flag itself.
        /// </summary>
        public bool SendToGroupLeader { get; set; }

        public bool SendToDepartmentLeader { get; set; }

        public bool SendToPerson { get; set; }

        public bool SendToSupervisor { get; set; }

        public bool SendToGroup { get; set; }

        public bool SendToDepartment { get; set; }

        public int SystemDefaultProfile { get; set; }

        public virtual ICollection<ltblGROUP_MESSAGEPROFILE> ltblGROUP_MESSAGEPROFILE { get; set; }

        public virtual ICollection<ltblPERSON_MESSAGEPROFILE> ltblPERSON_MESSAGEPROFILE { get; set; }

        public virtual ICollection<tblSCHEDULED_REPORT> tblSCHEDULED_REPORT { get; set; }

        public virtual ICollection<tblMESSAGEPROFILESPECIALLIST> tblMESSAGEPROFILESPECIALLIST { get; set; }
    }
}

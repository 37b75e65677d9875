/*
 * Entity row linking a report to a group and a person; refReport is required, while refGroup and
 * refPerson are each nullable.
 */
using System.Data.SqlClient;

namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblREPORTPERMISSION
    {
        public int Id { get; set; }
        public int refReport { get; set; }
        public int? refGroup { get; set; }
        public int? refPerson { get; set; }

        public virtual tblGROUP tblGROUP { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
        public virtual tblREPORT_XTRA_STORAGE tblREPORT_XTRA_STORAGE { get; set; }
    }
}

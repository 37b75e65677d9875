/*
 * Entity row linking a message profile, with a Category, to a person and a group, each of which is
 * optional since both references are nullable.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblPERSON_MESSAGEPROFILE
    {
        public int Id { get; set; }
        public int? refPerson { get; set; }
        public int refMessageProfile { get; set; }
        public int Category { get; set; }
        public int? refGroup { get; set; }

        public virtual tblGROUP tblGROUP { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
        public virtual tblMESSAGEPROFILE tblMESSAGEPROFILE { get; set; }
    }
}

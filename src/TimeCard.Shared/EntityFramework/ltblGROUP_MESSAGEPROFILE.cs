/*
 * Entity row linking a group to a message profile, with an int Category.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblGROUP_MESSAGEPROFILE
    {
        public int Id { get; set; }
        public int refGroup { get; set; }
        public int refMessageProfile { get; set; }
        public int Category { get; set; }

        public virtual tblGROUP tblGROUP { get; set; }
        public virtual tblMESSAGEPROFILE tblMESSAGEPROFILE { get; set; }
    }
}

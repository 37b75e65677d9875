/*
 * Entity row tying a required wage export profile to an optional group and an optional person,
 * each reference with its navigation.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblWAGEEXPORT_PERSON_GROUP
    {
        public int Id { get; set; }
        public int? refGroup { get; set; }
        public int? refPerson { get; set; }
        public int refWageExportProfile { get; set; }

        public virtual tblWAGEEXPORTPROFILE tblWAGEEXPORTPROFILE { get; set; }

        public virtual tblGROUP tblGROUP { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }        
    }
}

/*
 * Entity row linking an absence to a wage export parameter by non-nullable int references with
 * navigations.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblWAGEEXPORT_ABSENCE
    {
        public int Id { get; set; }
        public int refAbsence { get; set; }
        public int refWageExportParameter { get; set; }

        public virtual tblABSENCE tblABSENCE { get; set; }
        public virtual tblWAGEEXPORTPARAMETER tblWAGEEXPORTPARAMETER { get; set; }
    }
}

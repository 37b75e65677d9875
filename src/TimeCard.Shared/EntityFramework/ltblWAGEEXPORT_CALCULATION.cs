/*
 * Entity row linking a calculation to a wage export parameter by non-nullable int references with
 * navigations.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblWAGEEXPORT_CALCULATION
    {
        public int Id { get; set; }
        public int refCalculation { get; set; }
        public int refWageExportParameter { get; set; }

        public virtual tblCALCULATION tblCALCULATION { get; set; }
        public virtual tblWAGEEXPORTPARAMETER tblWAGEEXPORTPARAMETER { get; set; }
    }
}

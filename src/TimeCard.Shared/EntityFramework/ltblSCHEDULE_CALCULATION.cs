/*
 * Entity row linking a tblSCHEDULE_MULTIPLE to a calculation, with a Show flag; both references
 * are required.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblSCHEDULE_CALCULATION
    {
        public int Id { get; set; }

        public int refScheduleMulti { get; set; }

        public int refCalculation { get; set; }

        public bool Show { get; set; }

        public virtual tblCALCULATION tblCALCULATION { get; set; }

        public virtual tblSCHEDULE_MULTIPLE tblSCHEDULE_MULTIPLE { get; set; }
    }
}

/*
 * Entity row holding a double Leave amount with eType and eFirstAt codes for a tblSCHEDULE.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblSCHEDULE_LEAVE
    {
        public int Id { get; set; }

        public int refSchedule { get; set; }

        public double Leave { get; set; }

        public int eType { get; set; }
        public int eFirstAt { get; set; }

        public virtual tblSCHEDULE tblSCHEDULE { get; set; }
    }
}

/*
 * Entity row holding one decimal Value for a tblSCHEDULE, exact in base ten.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblSCHEDULE_DECIMAL
    {
        public int Id { get; set; }

        public int refSchedule { get; set; }

        public decimal Value { get; set; }

        public virtual tblSCHEDULE tblSCHEDULE { get; set; }
    }
}

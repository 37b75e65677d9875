/*
 * Entity row holding one int Value for a tblSCHEDULE.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblSCHEDULE_INT
    {
        public int Id { get; set; }

        public int refSchedule { get; set; }

        public int Value { get; set; }

        public virtual tblSCHEDULE tblSCHEDULE { get; set; }
    }
}

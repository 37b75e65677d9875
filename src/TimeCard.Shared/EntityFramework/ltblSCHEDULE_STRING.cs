/*
 * Entity row holding one string Value for a tblSCHEDULE; Value may be null.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblSCHEDULE_STRING
    {
        public int Id { get; set; }

        public int refSchedule { get; set; }

        public string Value { get; set; }

        public virtual tblSCHEDULE tblSCHEDULE { get; set; }
    }
}

/*
 * Entity row holding one bool Value for a tblSCHEDULE; sibling classes hold int, decimal and
 * string values.
 */
using System.Data.Entity;
using System.Data.SqlClient;

namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblSCHEDULE_BIT
    {
        public int Id { get; set; }

        public int refSchedule { get; set; }

        public bool Value { get; set; }

        public virtual tblSCHEDULE tblSCHEDULE { get; set; }
    }
}

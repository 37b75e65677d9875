/*
 * Entity row holding a person reference and a group reference, each with its navigation property,
 * plus its own Id.
 */
using System.Data.Entity;
using System.Linq.Expressions;

namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblPERSON_APPLICATIONGROUPS
    {
        public int Id { get; set; }
        public int refPerson { get; set; }
        public int refGroup { get; set; }

        public virtual tblGROUP tblGROUP { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
    }
}

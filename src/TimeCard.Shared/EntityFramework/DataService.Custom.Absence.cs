/*
 * Entity row holding refAbsence, an eSubSystem code and a tblABSENCE navigation; it declares no Id
 * property.
 */
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class lltblABSENCE_SUBSYSTEMS
    {
        public int refAbsence { get; set; }
        public int eSubSystem { get; set; }

        public virtual tblABSENCE tblABSENCE { get; set; }
    }
}

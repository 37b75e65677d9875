/*
 * Entity for a function with its number and its licence, use and class type codes; the constructor
 * starts its user profile link collection empty.
 */
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblFUNCTION
    {
        public tblFUNCTION()
        {
            this.ltblUSERPROFILE_FUNCTION = new HashSet<ltblUSERPROFILE_FUNCTION>();
        }

        public int No { get; set; }

        public int LicenceType { get; set; }

        public int UseType { get; set; }

        public int ClassType { get; set; }

        public virtual ICollection<ltblUSERPROFILE_FUNCTION> ltblUSERPROFILE_FUNCTION { get; set; }
    }
}

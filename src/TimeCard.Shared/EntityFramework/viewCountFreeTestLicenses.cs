/*
 * Holds a name with a count; Count is nullable, so a missing count reads as null, not 0.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewCountFreeTestLicenses
        {
            public string NameType { get; set; }
            public Nullable<int> Count { get; set; }
        }
    
}

/*
 * Has the same name-and-nullable-count shape as viewCountFreeTestLicenses.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewCountLics
        {
            public string NameType { get; set; }
            public Nullable<int> Count { get; set; }
        }
    
}

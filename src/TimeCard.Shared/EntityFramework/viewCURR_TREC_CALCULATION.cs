/*
 * Holds one calculation assignment row with a validity window, a display flag and a caption, tied
 * to a group or person reference.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewCURR_TREC_CALCULATION
        {
            public int Id { get; set; }
            public int refScheduleMulti { get; set; }
            public System.DateTime ValidFrom { get; set; }
            public Nullable<System.DateTime> ValidTo { get; set; }
            public int refCalculation { get; set; }
            public bool Show { get; set; }
            public string Caption { get; set; }
            /// <summary>
            /// refGroup and refPerson are both nullable; nothing here requires that exactly one of
            /// them is set.
            /// </summary>
            public Nullable<int> refGroup { get; set; }
            public Nullable<int> refPerson { get; set; }
        }
    
}

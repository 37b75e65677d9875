/*
 * Pairs a record's own fields (Id, eCorrType, Finished, BalanceDate, Queue, refPerson) with a
 * further set of nullable columns from hId through ActionTime in one flat row.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewCORRAPP_LAST_HISTORY
        {
            public int Id { get; set; }
            /// <summary>
            /// hId, hrefPerson, refCorrApp, eActionType and ActionTime are all nullable, so a row
            /// can carry the leading record with every one of these empty.
            /// </summary>
            public Nullable<int> hId { get; set; }
            public int eCorrType { get; set; }
            public bool Finished { get; set; }
            public System.DateTime BalanceDate { get; set; }
            public int Queue { get; set; }
            public int refPerson { get; set; }
            public Nullable<int> hrefPerson { get; set; }
            public Nullable<int> refCorrApp { get; set; }
            public Nullable<int> eActionType { get; set; }
            public string Description { get; set; }
            public Nullable<System.DateTime> ActionTime { get; set; }
        }
    
}

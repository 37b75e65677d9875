/*
 * Holds one absence application row with the same seventeen properties as
 * viewABSAPP_ALL_WITH_F_REJECTED_APPROVED. A value of one type cannot stand in for the other.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class viewABSAPP_ALL_WITH_NF_CREATED_EDITED {
        public int Id { get; set; }
        public int refPerson { get; set; }
        public int refAbsence { get; set; }
        public int DetailsId { get; set; }
        public int refAbsApp { get; set; }
        public bool Finished { get; set; }
        public int eType { get; set; }
        public System.DateTime Begin { get; set; }
        public System.DateTime End { get; set; }
        /// <summary>
        /// WeekDayMask and Duration are plain ints, so they default to 0 and cannot report absence.
        /// </summary>
        public int WeekDayMask { get; set; }
        public int Duration { get; set; }
        /// <summary>
        /// Factor may be null, so arithmetic on it yields null unless the value is unwrapped first.
        /// </summary>
        public Nullable<int> Factor { get; set; }
        public Nullable<byte> Queue { get; set; }
        public int eTimeType { get; set; }
        public bool CalcOnHolidays { get; set; }
        public bool CalcOnLeisureTime { get; set; }
        public int eActionType { get; set; }
    }
}

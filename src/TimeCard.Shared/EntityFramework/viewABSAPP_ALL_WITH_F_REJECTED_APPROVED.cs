/*
 * Holds one absence application row as plain get/set properties. Its seventeen properties match
 * viewABSAPP_ALL_WITH_NF_CREATED_EDITED exactly, yet the classes are distinct, so shared handling
 * needs separate mapping or copying.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class viewABSAPP_ALL_WITH_F_REJECTED_APPROVED {
        public int Id { get; set; }
        public int refPerson { get; set; }
        public int refAbsence { get; set; }
        public int DetailsId { get; set; }
        public int refAbsApp { get; set; }
        public bool Finished { get; set; }
        public int eType { get; set; }
        /// <summary>
        /// Begin and End are both required, but nothing here checks that Begin is at or before End.
        /// </summary>
        public System.DateTime Begin { get; set; }
        public System.DateTime End { get; set; }
        public int WeekDayMask { get; set; }
        public int Duration { get; set; }
        /// <summary>
        /// Factor and Queue are nullable; Queue is a byte, so it holds 0 to 255.
        /// </summary>
        public Nullable<int> Factor { get; set; }
        public Nullable<byte> Queue { get; set; }
        public int eTimeType { get; set; }
        public bool CalcOnHolidays { get; set; }
        public bool CalcOnLeisureTime { get; set; }
        public int eActionType { get; set; }
    }
}

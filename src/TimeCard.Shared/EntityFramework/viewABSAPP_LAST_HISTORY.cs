/*
 * Holds one absence application row joined with a history entry. It shares most fields with the
 * viewABSAPP_ALL classes but has no refAbsApp property. It adds HistoryId, ApplicantPersonId,
 * AsDeputy, ActionTime and Description.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class viewABSAPP_LAST_HISTORY {
        public int Id { get; set; }
        public int refPerson { get; set; }
        public int refAbsence { get; set; }
        public int DetailsId { get; set; }
        public bool Finished { get; set; }
        public int eType { get; set; }
        public System.DateTime Begin { get; set; }
        public System.DateTime End { get; set; }
        public int WeekDayMask { get; set; }
        public int Duration { get; set; }
        public Nullable<int> Factor { get; set; }
        public Nullable<byte> Queue { get; set; }
        public int eTimeType { get; set; }
        public bool CalcOnHolidays { get; set; }
        public bool CalcOnLeisureTime { get; set; }
        public int HistoryId { get; set; }
        /// <summary>
        /// ApplicantPersonId and AsDeputy are nullable, while ActionTime and eActionType are
        /// required, so a history entry may lack an applicant.
        /// </summary>
        public Nullable<int> ApplicantPersonId { get; set; }
        /// <summary>
        /// A test such as AsDeputy == true treats null as false.
        /// </summary>
        public Nullable<bool> AsDeputy { get; set; }
        public System.DateTime ActionTime { get; set; }
        public int eActionType { get; set; }
        public string Description { get; set; }
    }
}

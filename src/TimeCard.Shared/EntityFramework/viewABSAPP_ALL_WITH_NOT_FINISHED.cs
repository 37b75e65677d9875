/*
 * Holds one absence application row. It carries the same seventeen properties as the other
 * viewABSAPP_ALL classes, followed by Name, Firstname, Surname and PersonId. It has no behaviour,
 * so joins and filtering happen elsewhere.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class viewABSAPP_ALL_WITH_NOT_FINISHED {
        public int Id { get; set; }
        public int refPerson { get; set; }
        public int refAbsence { get; set; }
        public int DetailsId { get; set; }
        public int refAbsApp { get; set; }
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
        public int eActionType { get; set; }
        public string Name { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
        /// <summary>
        /// PersonId and refPerson are both required ints, and nothing in this class keeps them
        /// equal.
        /// </summary>
        public int PersonId { get; set; }
    }
}

/*
 * Entity row giving a decimal Value for a project, and optionally a work operation, under a
 * tblSCHEDULE_MULTIPLE.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblSCHEDULE_HOURLYRATE
    {
        public int Id { get; set; }
        public int refScheduleMulti { get; set; }
        public int refProject { get; set; }
        /// <summary>
        /// Nullable, unlike refProject and refScheduleMulti.
        /// </summary>
        public int? refWorkOperations { get; set; }

        public decimal Value { get; set; }

        public virtual tblPROJECT tblPROJECT { get; set; }
        public virtual tblSCHEDULE_MULTIPLE tblSCHEDULE_MULTIPLE { get; set; }
        public virtual tblWORK_OPERATIONS tblWORK_OPERATIONS { get; set; }
    }
}

/*
 * Entity classes for three kinds of per-day records; each holds Id, refDailyBalance, eType and a
 * tblDAILY_BALANCE navigation, and only ltblDAILY_INCONSISTENT adds refTypeObject.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblDAILY_TIMEVIOLATION
    {
        public int Id { get; set; }

        public int refDailyBalance { get; set; }

        public int eType { get; set; }

        /// <summary>
        /// Virtual, so Entity Framework can override it in a proxy and load the row on first
        /// access.
        /// </summary>
        public virtual tblDAILY_BALANCE tblDAILY_BALANCE { get; set; }
    }

    public class ltblDAILY_INCONSISTENT
    {
        public int Id { get; set; }

        public int refDailyBalance { get; set; }

        public int eType { get; set; }

        /// <summary>
        /// The only nullable value across these three classes.
        /// </summary>
        public int? refTypeObject { get; set; }

        public virtual tblDAILY_BALANCE tblDAILY_BALANCE { get; set; }
    }

    public class ltblDAILY_COREVIOLATION
    {
        public int Id { get; set; }

        public int refDailyBalance { get; set; }

        public int eType { get; set; }

        public virtual tblDAILY_BALANCE tblDAILY_BALANCE { get; set; }
    }
}

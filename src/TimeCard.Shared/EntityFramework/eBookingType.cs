/*
 * Holds twenty-one booking kinds as settable int properties, one per name, all zero until
 * assigned.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class eBookingType
    {
        public int CO { get; set; }
        public int GO { get; set; }
        public int Project { get; set; }
        public int PrjFree { get; set; }
        public int Absence { get; set; }
        public int AbsApp { get; set; }
        public int AbsGO { get; set; }
        /// <summary>
        /// The Ignore-prefixed names (IgnoreAutoB, IgnoreProRec, IgnoreEval) are three separate
        /// values, not flags combined in one field.
        /// </summary>
        public int IgnoreAutoB { get; set; }
        public int AbsCO { get; set; }
        /// <summary>
        /// The sys-prefixed names form a group of seven, several mirroring names above, such as
        /// sysCO beside CO and sysGO beside GO.
        /// </summary>
        public int sysGO { get; set; }
        public int sysPH { get; set; }
        public int sysAutoB { get; set; }
        public int sysBreak { get; set; }
        public int sysMinB { get; set; }
        public int sysStop { get; set; }
        public int sysCO { get; set; }
        public int sysProject { get; set; }
        public int Illness { get; set; }
        public int IgnoreProRec { get; set; }
        public int IgnoreEval { get; set; }
        public int HolidayBan { get; set; }
    }
}

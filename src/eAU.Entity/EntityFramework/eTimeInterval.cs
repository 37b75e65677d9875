/*
 * Maps a row of integer columns, one per named time interval, read through the eTimeIntervals set;
 * nothing here computes the values.
 */
namespace eAU_Entity.EntityFramework
{
    public class eTimeInterval
    {
        public int NOW { get; set; }
        public int MINUTE { get; set; }
        public int HOUR { get; set; }
        public int SECOND { get; set; }
        public int STARTOFDAY { get; set; }
        public int DAYLY { get; set; }
        public int WEEKLY { get; set; }
        public int MONTHLY { get; set; }
        public int ANUALY { get; set; }
        public int WEEKDAYS { get; set; }
        public int DATE { get; set; }
    }
}

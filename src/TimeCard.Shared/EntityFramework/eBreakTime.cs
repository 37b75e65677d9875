/*
 * Three break time modes, working, fixed and interval, as settable ints.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class eBreakTime
    {
        public int Working { get; set; }
        public int Fixed { get; set; }
        public int Interval { get; set; }
    }
}

/*
 * Four booking duration units, from second and percent to half and full day, as settable ints.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class eBookingDuration
    {
        public int Second { get; set; }
        public int Percent { get; set; }
        public int HalfDay { get; set; }
        public int FullTime { get; set; }
    }
}

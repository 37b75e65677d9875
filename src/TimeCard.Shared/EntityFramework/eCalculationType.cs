/*
 * Five calculation kinds, from working time to post-calculation, as settable int properties
 * without initializers.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class eCalculationType
    {
        public int WorkingTime { get; set; }
        public int Absence { get; set; }
        public int Project { get; set; }
        public int Surcharge { get; set; }
        public int PostCalculation { get; set; }
    }
}

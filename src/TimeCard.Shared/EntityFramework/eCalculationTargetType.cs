/*
 * Four calculation target kinds as settable int properties, each zero until assigned.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class eCalculationTargetType
    {
        public int Working { get; set; }
        public int Flexi { get; set; }
        public int Present { get; set; }
        public int Manual { get; set; }
    }
}

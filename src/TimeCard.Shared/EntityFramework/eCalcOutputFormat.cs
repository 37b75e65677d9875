/*
 * Two output units for calculations, hours and days, as settable int properties.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// RC geändert
    /// </summary>
    public partial class eCalcOutputFormat
    {
        public int Hours { get; set; }
        public int Days { get; set; }
    }
}

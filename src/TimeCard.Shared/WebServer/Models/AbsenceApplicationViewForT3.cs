namespace Brabenia.TimeCard.WebServer.Models
{
    public class AbsenceApplicationViewForT3
    {
        /// <summary>
        /// Wrapped view that this class extends with the close-date flag.
        /// </summary>
        public AbsenceApplicationView absenceApplicationView { get; set; }
        /// <summary>Determines wheather the request can be changed regarding the close date.</summary>
        public bool CanBeChangedByCloseDate { get; set; } = true;
    }
}

namespace Brabenia.TimeCard.Core.UtilityClasses
{
    /// <summary>
    /// One free-field entry of a calculation template (CalculationTemplateDetailsView.FreeFields).
    /// </summary>
    public class FreeFieldEntryView
    {
    }
}

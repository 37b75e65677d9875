namespace Brabenia.TimeCard.Core.Contracts.Models
{
    /// <summary>
    /// The output format of a calculation account (CalculationView.OutputFormat), as the terminal
    /// balances read it; the codes of CalcOutputFormat.
    /// </summary>
    public enum OutputFormat
    {
        Hours = Brabenia.TimeCard.EntityFramework.CalcOutputFormat.Hours,
        Days = Brabenia.TimeCard.EntityFramework.CalcOutputFormat.Days,
    }
}

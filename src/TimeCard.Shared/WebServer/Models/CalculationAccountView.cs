/*
 * Names a calculation account and says whether its values count days.
 */
namespace Brabenia.TimeCard.WebServer.Models
{
    public class CalculationAccountView
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsDays { get; set; }
    }
}

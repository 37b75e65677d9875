/*
 * One absence on a day, with its id, name and duration in seconds.
 */
namespace Brabenia.TimeCard.WebServer.Models
{
    public class DailyAbsenceView
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int DurationInSec { get; set; }
    }
}

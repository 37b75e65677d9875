/*
 * Time spent on one project in a day, in seconds, with an optional work operation.
 */
namespace Brabenia.TimeCard.WebServer.Models
{
    public class DailyProjectsView
    {
        public int ProjectId { get; set; }
        public int? WorkOperationsId { get; set; }
        public string Name { get; set; }
        public string WorkOperations { get; set; }
        public int DurationInSec { get; set; }
    }
}

/*
 * Short list entry for a break-time rule: id, name and type as an int.
 */
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Core.UtilityClasses;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class BreaktimeView
    {
        public int Id { get; set; }
        public string Name { get; set; } 
        public int Type { get; set; }
    }
}

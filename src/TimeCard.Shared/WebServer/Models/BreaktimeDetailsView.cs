/*
 * Carries every setting of one break-time rule for editing: its BreakTime type, duration, two
 * times kept as text, and its flags.
 */
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class BreaktimeDetailsView
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Typed as the BreakTime enum, while BreaktimeView.Type is a plain int.
        /// </summary>
        public BreakTime Type { get; set; }
        public int Duration { get; set; }
        public string FirstTime { get; set; }
        public string SecondTime { get; set; }
        public bool CreateAtBegin { get; set; }
        public bool WithBreathingTime { get; set; }
        public bool IsUsed { get; set; }
        public bool IsActive { get; set; }
        public bool CompletePresent { get; set; }
    }
}

/*
 * Holds an evaluation time range as text, in both default and custom form, with a flag that picks
 * the default.
 */
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class EvaluationView
    {
        public bool UseDefaultEvaluation { get; set; }

        public string DefaultFrom { get; set; }
        public string DefaultTo { get; set; }

        public string From { get; set; }
        public string To { get; set; }
    }
}

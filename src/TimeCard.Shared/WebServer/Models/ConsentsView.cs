/*
 * Records whether a user has given consent yet, and which of two kinds of information they accept.
 */
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class ConsentsView
    {
        public bool HasAlreadyGivenConsent { get; set; }
        public bool ConsentForImportantInfo { get; set; }
        public bool ConsentForGeneralInfo { get; set; }
    }
}

/*
 * Carries an email address tied to an AbsAppId, with its own Id.
 */
namespace Brabenia.TimeCard.WebServer.Models
{
    public class AbsAppInformationView
    {
        public int Id { get; set; }
        public int AbsAppId { get; set; }
        public string Email { get; set; }
    }
}

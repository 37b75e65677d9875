/*
 * Flags for which parts of correction requests are enabled: the request itself, bookings,
 * evaluation, pause and AZProfil.
 */
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class CorrAppSettingsView
    {
        public bool HasCorrApp { get; set; }
        public bool HasCorrAppBookings { get; set; }
        public bool HasCorrAppEval { get; set; }
        public bool HasCorrAppPause { get; set; }
        public bool HasCorrAppAZProfil { get; set; }
    }
}

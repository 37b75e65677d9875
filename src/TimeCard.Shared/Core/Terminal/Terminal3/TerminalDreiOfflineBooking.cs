using System;

namespace Brabenia.TimeCard.Core.Terminal.Terminal3
{
    public class TerminalDreiOfflineBooking
    {
        public int id { get; set; } = -1; // db id if via server service
        public string date { get; set; } = null; // booking date
        public System.Guid pictureid { get; set; } = System.Guid.Empty; // if not present -> guid empty
        public bool isCardId { get; set; } = true; // false -> uid (pin)
        public int userId { get; set; } = -1; // id of the timecard user
        public int ProjectID { get; set; } = -1; // PJ id
        public int ActivityID { get; set; } = -1; // AI id
        public int code { get; set; } = -1; // missing code = valid, else reason for rejection (if come/go)
        public int failCounter { get; set; } = 0; // TerminalDrei fail counter
        public int pkAZkonto { get; set; } = -1; // PKAZKONTO als eindeutige Code für komibinationem mit AUSWEIS
        public BookingType  type = BookingType.Come;

        public enum BookingType { Come = 0, Go, Picture, Alarm, Project, Unknown, ProjectEnd };


    }
}

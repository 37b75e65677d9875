namespace Brabenia.TimeCard.TerminalServer.Models.Terminal.Data
{
    /// <summary>
    /// Why a door terminal reports an access booking (AlertBooking.Alert, stored as
    /// tblAC_BOOKING.eReason): a card was accepted (for good or for the time being), the
    /// terminal's internal alarm went off, the shutter was closed, or a person raised an alarm
    /// (access refused).
    /// </summary>
    public enum AlertBookingReason
    {
        ACCESSCENTERALLOWED = 1,
        ACCESSCENTERALLOWEDTEMP = 2,
        ACCESSCENTERINTERNALALARM = 3,
        ACCESSCENTERSHUTTERCLOSED = 4,
        ACCESSCENTERUSERALARM = 5,
    }
}

namespace Brabenia.TimeCard.TerminalServer.Models.Terminal.Data
{
    /// <summary>
    /// Why a door terminal reports an access booking (AlertBooking.Alert, stored as
    /// tblAC_BOOKING.eReason): a card was accepted (for good or for the time being), the
    /// terminal's internal alarm went off, the shutter was closed, or a person raised an alarm
    /// (access refused). Codes of their own in the column, beside the access check's and the
    /// terminals' messages (IAccessControlManagerState, which leaves 56 to 99 free).
    /// </summary>
    public enum AlertBookingReason
    {
        ACCESSCENTERALLOWED = 60,
        ACCESSCENTERALLOWEDTEMP = 61,
        ACCESSCENTERINTERNALALARM = 62,
        ACCESSCENTERSHUTTERCLOSED = 63,
        ACCESSCENTERUSERALARM = 64,
    }
}

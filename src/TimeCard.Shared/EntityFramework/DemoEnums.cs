namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>The incidents of a time-recording profile that send a message (tblINC_MSG_PROFILE.SendMsgMask, one bit each).</summary>
    [System.Flags]
    public enum IncidentMessageType
    {
        Absence = 0x01,
    }

    /// <summary>When a leave entitlement is first granted (ltblSCHEDULE_LEAVE.eFirstAt).</summary>
    public enum FirstAt
    {
        /// <summary>Anew with each start of the leave year.</summary>
        Restart = 1,
    }

    /// <summary>What a surcharge counts (tblSURCHARGE.eCalculationType).</summary>
    public enum SurchargeCalculationType
    {
        Hours = 1,
        Days = 2,
        DaysAndHours = 3,
    }

    /// <summary>
    /// The end of an absence booking (tblABSENCE_BOOKING.eDurationState): a valid end makes it last the whole
    /// day; without one the absence is open, measured in seconds from its booking time.
    /// </summary>
    public enum SburEdType
    {
        InvalidEnd = BookingDuration.Second,
        ValidEnd = BookingDuration.FullTime,
    }
}

/*
 * Card technology codes and, per technology, sub-type codes; each detail enum reserves 0 as
 * UNKNOWN.
 */
namespace SeltaVia.Alternativ.AssaAbloy.Credentials
{
    /// <summary>
    /// Technology codes start at 1, so a 0 cast to this type has no named member.
    /// </summary>
    public enum MainDetails
    {
        MIFARE = 0x01,
        ICLASS = 0x02,
        LOW_FREQUENCY = 0x03,
        RESERVED = 0x04,
        PICOPASS = 0x05,
        LEGIC = 0x06,
        SIO = 0x07
    }

    public enum MIFARE_Details
    {
        UNKNOWN = 0x00,
        CLASSIC_1K = 0x01,
        CLASSIC_4K = 0x02,
        ULTRALIGHT = 0x03,
        DESFIRE = 0x04,
        MIFARE_PLUS = 0x05
    }

    public enum LEGIC_Details
    {
        UNKNOWN = 0,
        PRIME = 1,
        ISO15693 = 2,
        ISO14443A = 3,
        ISO14443B = 4,
        INSIDE_Secure = 5,
        FeliCa_subset = 6
    }

    public enum SIO_Details
    {
        UNKNOWN = 0,
        ISO14443A = 1,
        ISO14443B = 2,
        MIFARE_CLASSIC_SE = 3,
        MIFARE_DESFIRE_SE = 4
    }

    public enum Other_Details
    {
        UNKNOWN = 0
    }
}

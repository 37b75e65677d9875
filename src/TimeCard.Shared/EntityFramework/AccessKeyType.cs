namespace Brabenia.TimeCard.EntityFramework
{

    public enum AccessKeyType
    {
        /// <summary>
        /// Values start at 1, so the default of 0 is not a named member.
        /// </summary>
        RFID = 1,
        Bluetooth = 2,
        PIN = 3,
        Number = 4,
        Hash = 5,
        // The card that a ZET-BBa terminal reads (tblPERSON.GetPerson): the RFID card, which the
        // other card lookups take as eType 1.
        Wiegand = RFID,
    }
}

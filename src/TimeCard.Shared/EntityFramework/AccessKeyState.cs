namespace Brabenia.TimeCard.EntityFramework
{

    public enum AccessKeyState
    {
        /// <summary>
        /// Valid is 0, so an unset or default value reads as Valid.
        /// </summary>
        Valid = 0,
        Locked = 1, // Used used within our system
        Lost = 2, // Lost Chip
        OtherInValid = 3, // Non existent
    }
}

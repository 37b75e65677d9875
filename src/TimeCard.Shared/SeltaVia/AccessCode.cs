namespace SeltaVia
{
    /// <summary>
    ///     Ergebnis einer Zutrittskontrollprüfung
    /// </summary>
    public enum AccessCode
    {
        /// <summary>
        /// Value 4 is not defined; codes must stay as they are.
        /// </summary>
        OK = 0,
        BlockedAccessTime = 1,
        BlockedAccessKey = 2,
        UnknowAccessKey = 3,
        Denied = 5,
        DoubleClick = 6,
        // Names the callers use for these codes: access granted by the card, and granted with
        // office mode.
        PermittedByCard = OK,
        EnterInOfficeMode = DoubleClick,
        OfficeMode = DoubleClick
    }
}

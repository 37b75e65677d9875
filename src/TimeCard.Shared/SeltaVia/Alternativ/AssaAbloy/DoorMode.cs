namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    ///     Contains the supported door modes.
    /// </summary>
    public enum DoorMode
    {
        /// <summary>
        /// Explicit mode codes 0 to 6.
        /// </summary>
        Unknown = 0,
        FreeOpen = 1,
        FreeUnlocked = 2,
        InsideOutLocked = 3,
        InsideOutSecured = 4,
        RestrictedLocked = 5,
        RestrictedSecured = 6
    }
}

/*
 * Device connection states, explicitly valued 0 to 5, from Initialized to Communicate.
 */
namespace SeltaVia
{
    /// <summary>
    ///     Verbindungszustand eines Geräts
    /// </summary>
    public enum DeviceOnlineState
    {
        Initialized = 0,
        Connected = 1,
        Disconnected = 2,
        Error = 3,
        Warning = 4,
        Communicate = 5
    }
}

namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Implicit values, so the order defines the codes; Acknowledge is 18.
    /// </summary>
    public enum Indication
    {
        KeyPad,
        UseTag,
        Reserved1,
        Granted,
        Denied,
        Backlight,
        Armed,
        Disarmed,
        Appl1,
        Appl2,
        Appl3,
        DoorHeld,
        DoorForced,
        UserAttention,
        FireAlarm,
        BeaconSignal,
        BurglaryAlarm,
        PanicAlarm,
        Acknowledge,
        // The names the access decisions use for Granted and Denied.
        Success = Granted,
        Failure = Denied
    }
}

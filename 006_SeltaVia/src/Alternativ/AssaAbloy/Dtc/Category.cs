namespace SeltaVia.Alternativ.AssaAbloy.Dtc
{
    /// <summary>
    /// Values 0 to 11, then 14; 12 and 13 are unused.
    /// </summary>
    public enum Category
    {
        Generic,
        Electrical,
        User,
        Credential,
        Memory,
        Software,
        Environment,
        Mechanical,
        Communication,
        HMI,
        Security,
        InputOutput,
        ManufacturerSpecific = 14
    }
}

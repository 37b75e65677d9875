/*
 * Lists the fifteen categories, numbered 0 to 14, that a Dtc value can belong to.
 */
namespace SeltaVia.Alternativ.AssaAbloy.Dtc
{
    /// <summary>
    /// Values 0 to 14.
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
        /// <summary>
        /// Generic through InputOutput take the implicit values 0 to 11, so the explicit 12
        /// continues the sequence without a gap.
        /// </summary>
        Application = 12,
        Reserved = 13,
        ManufacturerSpecific = 14
    }
}

/*
 * Device parameter value types, numbered 0 to 5, with RESERVED at 4.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public enum DeviceParameterType
    {
        UINTVAR,
        BOOLEAN,
        STRING,
        SHORT,
        RESERVED,
        BYTE_ARRAY
    }
}

/*
 * Expiry kinds: by time (1) or by usage count (2); 0 reserved.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public enum ExpireType
    {
        Reserved,
        Time,
        UsageCount
    }
}

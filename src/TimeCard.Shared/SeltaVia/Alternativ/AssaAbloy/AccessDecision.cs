/*
 * Enumerates access decisions, numbered from zero by position, so Denied is 0.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public enum AccessDecision
    {
        Denied,
        Granted,
        Reserved,
        Reserved2,
        AnotherCredentialRequested,
        NotApplicable
    }
}

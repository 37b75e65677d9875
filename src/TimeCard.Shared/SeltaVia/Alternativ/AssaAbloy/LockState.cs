/*
 * Lock states from Unknown 0 to Jammed 5, numbered by position.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public enum LockState
    {
        Unknown,
        Unlocked,
        Locked,
        Secured,
        Indeterminate,
        Jammed
    }
}

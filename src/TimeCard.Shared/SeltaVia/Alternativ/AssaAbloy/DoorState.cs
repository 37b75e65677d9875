/*
 * Door states by position: Unknown 0, Open 1, Closed 2.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public enum DoorState
    {
        Unknown,
        Open,
        Closed
    }
}

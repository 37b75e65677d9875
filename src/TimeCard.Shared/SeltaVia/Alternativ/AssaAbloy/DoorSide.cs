/*
 * Door sides; Both is pinned to 3, after Inside 1 and Outside 2.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public enum DoorSide
    {
        Unknown,
        Inside,
        Outside,
        Both = 3
    }
}

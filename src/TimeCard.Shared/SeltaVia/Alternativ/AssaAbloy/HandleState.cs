/*
 * Handle usage states valued 0 to 4; unlike ActivatorState there is no unknown side.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public enum HandleState
    {
        Unknown,
        NotUsed,
        InsideUsed = 2,
        OutsideUsed = 3,
        BothUsed = 4
    }
}

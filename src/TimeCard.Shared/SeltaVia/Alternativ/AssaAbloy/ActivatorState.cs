/*
 * Activator usage states; InsideUsed through UnknownSideUsed are pinned to values 2 to 5.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public enum ActivatorState
    {
        Unknown,
        NotUsed,
        InsideUsed = 2,
        OutsideUsed = 3,
        BothUsed = 4,
        UnknownSideUsed = 5
    }
}

/*
 * Selection filters for DTC queries, explicitly valued 0 to 3.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public enum DTCSelection
    {
        All = 0,
        HasFailed = 1,
        NotCompleted = 2,
        IsFailing = 3
    }
}

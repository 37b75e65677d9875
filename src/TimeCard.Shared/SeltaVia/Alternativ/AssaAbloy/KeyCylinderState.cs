/*
 * Key cylinder states valued 0 to 5; three used positions follow plain Used.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public enum KeyCylinderState
    {
        Unknown,
        NotUsed,
        Used,
        UsedPos_0,
        UsedPos_1,
        UsedPos_2
    }
}

/*
 * Property names from LockVersions 0 to TamperState 5, by position.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public enum PropertyName
    {
        LockVersions,
        DoorState,
        LockState,
        KeyCylinderState,
        HandleState,
        TamperState
    }
}

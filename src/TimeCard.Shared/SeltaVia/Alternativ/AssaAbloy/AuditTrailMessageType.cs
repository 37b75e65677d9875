/*
 * Audit trail message types, numbered zero through five by their order here.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public enum AuditTrailMessageType
    {
        RESERVED,
        NACK,
        AUDIT_TRAIL_ITEM,
        AUDIT_TRAIL_IS_EMPTY,
        AUDIT_TRAIL_ITEMS_ADDED,
        AUDIT_TRAIL_ITEMS_OVERWRITTEN
    }
}

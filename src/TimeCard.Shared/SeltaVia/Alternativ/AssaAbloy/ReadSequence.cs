/*
 * Read sequence values: start new 1, continue 2; 0 reserved.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public enum ReadSequence
    {
        RESERVED,
        START_NEW_READ_SEQUENCE,
        CONTINUE_READ_SEQUENCE
    }
}

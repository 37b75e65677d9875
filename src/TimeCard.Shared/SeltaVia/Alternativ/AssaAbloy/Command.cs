namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Base of the commands the host sends to the hub: the constructor writes the PDU id and the
    /// fields into <c>bytes</c>. The hub answers with the matching result.
    /// </summary>
    public abstract class Command<T> : Telegram<T> where T : AAIpHub
    {
        protected Command(T device)
            : base(device)
        {
        }
    }
}

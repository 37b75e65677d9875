namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Base of the host's answers to a hub request: the constructor writes the PDU id and the
    /// fields into <c>bytes</c>.
    /// </summary>
    public abstract class Response<T> : Telegram<T> where T : AAIpHub
    {
        protected Response(T device)
            : base(device)
        {
        }
    }
}

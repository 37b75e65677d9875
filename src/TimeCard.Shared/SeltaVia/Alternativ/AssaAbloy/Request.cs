namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Base of the hub's requests (hello, status poll); the constructor decodes the received PDU
    /// through Parse, and every request is answered with the telegram CreateResponse builds.
    /// </summary>
    public abstract class Request<T> : Telegram<T> where T : AAIpHub
    {
        protected Request(T device, byte[] data)
            : base(device, data)
        {
        }

        internal abstract override Telegram<T> CreateResponse();
    }
}
